/*
 * Queues background downloads of asset bundles in response to game messages. Init registers four
 * handlers. Each handler decides from building levels or player age which scenes matter, reads
 * that scene's package-to-resource lists from a bundled config, and passes every resource to
 * AssetUpdateManager.IsAssetDownloaded with a fixed priority.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreAssetDownLoadModel
{
    /// <summary>
    /// Holds the parsed scene_resources config. It is null until GetSceneResource first runs and is
    /// kept after that.
    /// </summary>
    static JSONObject m_scene_resource_json;
    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_decoration_update"), action_decoration_pre_download);
        MsgManager.AddListener(MsgHelper.Action("system", "load_over"), check_predownload_resource);
        MsgManager.AddListener(MsgHelper.Action("system", "action_age_change_end"), CheckAndDownLoadBuild);

        // When troop training finishes, the world-map download starts directly, skipping the level
        // check used on load-over.
        MsgManager.AddListener(MsgHelper.Action("system", "train_troop_finish"), action_world_map_pre_download);
    }

    

    /// <summary>
    /// On load-over, the world map, the dragon scene and the free map are checked in that order,
    /// each under its own condition.
    /// </summary>
    static void check_predownload_resource(Hashtable map)
    {
        action_check_world_map_pre_download(map);
        action_check_dragon_pre_download(map);
        CheckAndDownLoadBuild(map);
    }

    static void check_dragon_trial_anim(Hashtable map)
    {
        if (BuildingModel.HasBuilding(63))
        {
            Dictionary<string, List<string>> poor_resource;
            poor_resource = new Dictionary<string, List<string>>();

            // All monster animation names go under the asset_bundle package and are queued at
            // priority 1.
            poor_resource.Add(m_pkg_name, DragonTrialModel.GetMonsterAnimNameList(DragonTrialModel.GetDragonTrialMonsterInfo()));
            
            pre_download_resource(poor_resource, 1);
        }
    }

    //建筑的壮记资源
    static string m_building_path ="prefab/scene/FreeMap/Prefab/";
    static string m_pkg_name = "asset_bundle";
    /// <summary>
    /// Queues each decoration's bundle at priority 5. Keys of decoration_list are parsed as
    /// building ids, so a non-numeric key makes int.Parse throw. Example: an m_icon_id of 12 gives
    /// prefab%scene%FreeMap%Prefab%12.assetbundle.
    /// </summary>
    static void action_decoration_pre_download(Hashtable map)
    {
        JSONObject decoration_json = UserData.GetDecorationJson();
        JSONObject decoration_list_json = decoration_json["decoration_list"];
        if(JSONObject.IsValid(decoration_list_json))
        {
            for (int i = 0; i < decoration_list_json.list_count; i++)
            {
                BuildingAttribute tmp_building = BuildingModel.GetBuildingAttribute(int.Parse(decoration_list_json.keys[i]));
                string dir_name = m_building_path + tmp_building.m_icon_id;
                //这里要把 "/" 转换成 "%"
                string assetbundle_name = dir_name.Replace("/", "%");
                AssetUpdateManager.IsAssetDownloaded(m_pkg_name, assetbundle_name + ".assetbundle", true, 5);
            }
        }
    }


    static void action_check_world_map_pre_download(Hashtable map)
    {
        int level = BuildingModel.GetMaxLevelByFunction((int)Defines.BuildingFunctionType.WORLD_MAP);
        // World-map resources need the highest world-map building above level 2, so levels 0 to 2
        // download nothing. The dragon check below only needs a level above 0.
        if (level > 2)
        {
            action_world_map_pre_download(map);
        }
    }

    static void action_check_dragon_pre_download(Hashtable map)
    {
        int level = BuildingModel.GetMaxLevelByFunction((int)Defines.BuildingFunctionType.DRAGON_SCENE);
        if (level > 0)
        {
            check_dragon_trial_anim(map);
            action_dragon_pre_download(map);
        }
    }

    static void action_dragon_pre_download(Hashtable map)
    {
        Dictionary<string, List<string>> poor_resource = GetSceneResource("DragonScene");
        pre_download_resource(poor_resource, 0);
        
    }

    static void action_world_map_pre_download(Hashtable map)
    {
        Dictionary<string, List<string>> poor_resource = GetSceneResource("WorldMap");
        // Priorities used in this class: 0 for the dragon scene, 1 for dragon trial animations, 3
        // for the world map, 4 for the free map and 5 for decorations.
        pre_download_resource(poor_resource, 3);
    }

    public static void CheckAndDownLoadBuild(Hashtable map)
    {


        int age = PlayerModel.Age();

        if (age > 0)
        {

            Dictionary<string, List<string>> poor_resource = GetSceneResource("FreeMap");

            pre_download_resource(poor_resource, 4);
        }
    }

    /// <summary>
    /// 获取某个场景的资源， 返回dic
    /// </summary>
    /// <param name="scene">   我要获取的场景    </param>
    public static Dictionary<string, List<string>> GetSceneResource(string scene)
    {
        // The config is loaded and parsed once, and the TextAsset is unloaded afterwards because
        // only the parsed JSON is kept. The empty object created first is replaced straight away.
        if (m_scene_resource_json == null)
        {
            m_scene_resource_json = new JSONObject(JSONObject.Type.OBJECT);
            TextAsset assetbundle_control_json = (TextAsset)Resources.Load("Config/scene_resources");
            m_scene_resource_json = new JSONObject(assetbundle_control_json.text);
            Resources.UnloadAsset(assetbundle_control_json);
        }

        Dictionary<string, List<string>> ret_resource = new Dictionary<string, List<string>>();
        // An unknown scene yields an empty dictionary, so pre_download_resource queues nothing.
        // The config maps a scene name to package names, and each package to an array of resource
        // name strings.
        if (m_scene_resource_json.HasField(scene))
        {
            JSONObject this_scene_resource = m_scene_resource_json[scene];
            for (int i = 0, max_i = this_scene_resource.keys_count; i < max_i; i ++)
            {
                string pkg = this_scene_resource.keys_at(i);
                JSONObject pkg_res_json = this_scene_resource[pkg];
                List<string> res_list = new List<string>();
                for (int j = 0, max_j = pkg_res_json.list_count; j < max_j; j++)
                {
                    string res = pkg_res_json[j].str;
                    res_list.Add(res);
                }
                ret_resource.Add(pkg, res_list);
            }
        }
        return ret_resource;
    }

    public static void pre_download_resource(Dictionary<string, List<string>> resource_dic, int priority)
    {
        foreach (KeyValuePair<string, List<string>> item in resource_dic)
        {
            string pkg = item.Key;
            List<string> res_list = item.Value;
            for (int i = 0; i < res_list.Count; i++)
            {
                AssetUpdateManager.IsAssetDownloaded(pkg, res_list[i], true, priority);
            }
        }
    }
}
