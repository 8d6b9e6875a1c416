/*
 * On Start, reads "123.assetbundle" from the asset path plus m_dragon_model_path, loads it as an
 * AssetBundle from memory and instantiates its "test" prefab. If the bundle cannot be loaded, it
 * logs the error and stops.
 */
using UnityEngine;

public class lua_assetbundle : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        byte[] bundle = Util.LoadAssetBundle( Util.GetAssetPath() + m_dragon_model_path , "123.assetbundle" );

        AssetBundle abobj = AssetBundle.LoadFromMemory( bundle );
        if( abobj == null )
        {
            Debuger.LogError( "asset null" );
            return;
        }
        GameObject abo = abobj.LoadAsset( "test" ) as GameObject;
        // If "test" is missing or is not a GameObject, abo is null and Instantiate throws.
        GameObject.Instantiate( abo );
    }

    /// <summary>
    /// A static field shared by all instances and read in Start, so it must be set before Start
    /// runs.
    /// </summary>
    public static string m_dragon_model_path = "/";

    // Update is called once per frame
    void Update () {
	
	}
}
