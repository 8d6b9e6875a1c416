/*
 * Runs AssetUpdateManager's four asset-processing passes once per frame, always in this same
 * order, from a Unity component's Update.
 */
using UnityEngine;

using LuaInterface;
using Pathfinding.Ionic.Zip;


public class AssetUpdateHelper : MonoBehaviour
{
    void Update()
    {
        AssetUpdateManager.ProcessAssetsWait2Downloading();
        AssetUpdateManager.ProcessAssetsDownloadingStatus();
        AssetUpdateManager.ProcessAssetsFileInfoUpdate();
        AssetUpdateManager.ProcessAssetsWaitReDownload();
    }
}
