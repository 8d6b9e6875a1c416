/*
 * Loads Lua packages into the shared game Lua VM: the base package first, then every other package
 * that AssetUpdateManager lists. Each package's main.lua is run and must leave a global table
 * named after the package, and that table's EventRegister function is then called. LoadAllPkg
 * resets the VM and reloads base when a reload is flagged or base never loaded. It loads no other
 * package unless base succeeded.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

public class MainLua
{
    public static bool init_base_package = false;

    /// <summary>
    /// 加载base包
    /// </summary>
    public static void LoadBasePkg()
    {
        Debug.LogWarning("[LoadbasePkg]");
        // Cleared up front so that any early return below leaves base marked as not loaded, which
        // makes the next LoadAllPkg call reset the VM and try again.
        init_base_package = false;

        string pkg_name = "base";
        //初始化base包
        string lue_string = Load.ForceLoadLua(pkg_name, "main.lua");
        if (string.IsNullOrEmpty(lue_string) || lue_string == string.Empty)
        {
            Debug.LogError("load the base package error");
            return;
        }

        Manager.GameLua.DoString(lue_string, "chunkname");
        LuaTable pkg_table = Manager.GameLua.GetLuaTable(pkg_name);
        if (pkg_table == null)
        {
            Debug.LogError(pkg_name + " EMPTY!!!");
            return;
        }

        LuaFunction package_register = (LuaFunction)pkg_table["EventRegister"];
        if (package_register == null)
        {
            Debug.LogError("pkg main format wrong.");
            return;
        }
        package_register.Call();

        // Runs only after EventRegister succeeded, and the flag is set last, so it is true only
        // when every step passed.
        LuaWaitSeconds.Init(Manager.GameLua);
        init_base_package = true;
        Debug.LogWarning("init base success");
    }

    public static void LoadAllPkg()
    {
        if (AssetUpdateManager.NeedReloadBase || !init_base_package)
        {
            //重置lua虚拟机
            Debug.Log("reload lua and base.");
            Manager.ResetLua();

            LoadBasePkg();
            // Cleared even when the base load failed; the retry then comes from init_base_package
            // staying false.
            AssetUpdateManager.NeedReloadBase = false;
        }

        List<string> pkgList = AssetUpdateManager.GetAllPackageName();
        Debug.LogWarning("[LoadAllPkg]: " + pkgList.Count);
        for (int i = 0; i < pkgList.Count; i++)
        {
            string pkg = pkgList[i];
            // Example: for the list base, city, war, base is skipped here and city then war load
            // in list order; if city fails, it is logged and war still loads.
            if (init_base_package == true && pkg != "base")
            {
                Debug.LogWarning("--load package----" + pkg);
                //加载包

                Load loader = new Load(pkg, "main.lua");
                if (loader.error != null)
                {
                    Debug.LogError(loader.error);
                    continue;
                }

                Manager.GameLua.DoString(loader.text, "chunkname");
                LuaTable pkg_table = Manager.GameLua.GetLuaTable(pkg);
                if (pkg_table == null)
                {
                    Debug.LogError(pkg + " EMPTY!!!");
                    continue;
                }

                LuaFunction package_register = (LuaFunction)pkg_table["EventRegister"];
                if (package_register == null)
                {
                    Debug.LogError("pkg main format wrong.");
                    continue;
                }
                package_register.Call();

                if (pkg == "base")
                {
                    LuaWaitSeconds.Init(Manager.GameLua);
                    init_base_package = true;
                }
            }
        }
    }
}
