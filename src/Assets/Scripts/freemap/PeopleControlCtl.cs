/*
 * Keeps a static roster of map people and their home buildings, and schedules spawns through a
 * waiting list. Building messages from MsgManager feed that list: a new building queues one or
 * five delayed spawns, and a removed person queues a replacement. action_add_people spawns a
 * person unless that kind's cap is reached; at the cap the spawn is requeued for 20 seconds later.
 * PeopleControlHelper polls the list every Helper.FRAME_INTERVAL_5 frames and broadcasts
 * action_add_people for each entry whose delay has passed. Collect icons are kept to one per
 * collect type and hidden when their end time passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PeopleControlCtl
{
    private static Transform m_people_parent;
    /// <summary>
    /// Cap on people of the shared food prefab, counted over all food buildings together.
    /// </summary>
    public static int RES_PEOPLE_MAX_LIMIT = 10;
    /// <summary>
    /// Cap on house people, counted by prefab name over all houses.
    /// </summary>
    public static int HOUSE_PEOPLE_MAX_LIMIT = 5;


    static string m_people_path = "animation/";
    static string m_prefab_path = "prefab/scene/FreeMap/Prefab/";

    /// <summary>
    /// Maps each spawned person to its home building. action_add_people adds entries,
    /// action_people_remove takes them out, and GetPeopleCount counts the keys by name to enforce
    /// the caps.
    /// </summary>
    static Dictionary<GameObject, GameObject> m_people_hash = new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// Buildings already handled by action_add_building, so a repeated add message for a building
    /// queues no extra spawns.
    /// </summary>
    static Dictionary<GameObject, bool> m_building_hash = new Dictionary<GameObject, bool>();
    /// <summary>
    /// Pending spawns; each one fires once m_add_interval real-time seconds have passed since
    /// m_time.
    /// </summary>
    public static BetterList<WaitAddPeople> m_add_people_list = new BetterList<WaitAddPeople>();

    /// <summary>
    /// Both the burst size for villa, recycle and forge buildings and the cap on each of their
    /// prefab names.
    /// </summary>
    static int CASTLE_PEOPLE_NUM = 5;
    static Dictionary<int, float> m_collect_lasttime_hash = new Dictionary<int, float>();
    /// <summary>
    /// One collect icon object per collect type. A null value means the icon was destroyed and may
    /// be made again.
    /// </summary>
    public static Dictionary<int, GameObject> m_collect_dic = new Dictionary<int, GameObject>();
    /// <summary>
    /// Icon end time per collect type. The helper compares it with TimerManager.GameTime and drops
    /// expired types from both dictionaries.
    /// </summary>
    public static Dictionary<int, long> m_collect_etime_dic = new Dictionary<int, long>();

    /// <summary>
    /// Resets all shared state and registers the building message handlers. It also adds the
    /// PeopleControlHelper that drives timed spawns and icon expiry.
    /// </summary>
    public static void Init()
    {
        m_people_hash.Clear();
        m_add_people_list.Clear();
        m_collect_lasttime_hash.Clear();
        m_collect_dic.Clear();
        m_collect_etime_dic.Clear();
        m_building_hash.Clear();

        MsgManager.AddListener(MsgHelper.Action("building", "action_add_building"),
            new Callback<System.Collections.Hashtable>(action_add_building));

        MsgManager.AddListener(MsgHelper.Action("building", "action_refresh_building"),
            new Callback<System.Collections.Hashtable>(action_refresh_building));

        MsgManager.AddListener(MsgHelper.Action("building", "action_people_remove"),
            new Callback<System.Collections.Hashtable>(action_people_remove));

        MsgManager.AddListener(MsgHelper.Action("building", "action_add_people"),
            new Callback<System.Collections.Hashtable>(action_add_people));

        Manager.GetManagerObj().AddComponent<PeopleControlHelper>();
    }

    public static void Clear()
    {
        if (m_people_parent != null)
        {
            // DestroyImmediate detaches the child at once, so childCount drops on each pass and
            // the loop ends.
            while (m_people_parent.childCount != 0)
            {
                GameObject.DestroyImmediate(m_people_parent.GetChild(0).gameObject);
            }
        }
        // Seen buildings and collect icon state are left as they are; only Init resets them.
        m_people_hash.Clear();
        m_add_people_list.Clear();
    }

    public static void SetParent(Transform people_parent)
    {
        m_people_parent = people_parent;
    }
    
    /// <summary>
    /// 当建筑地形发生改变时，需要处理人的问题
    /// </summary>
    /// <param name="hash_param"></param>
    static void action_refresh_building(System.Collections.Hashtable hash_param)
    {
        GameObject building = (GameObject)hash_param["building"];
        FreeObjHandle temp_freeobj = building.GetComponent<FreeObjHandle>();
        // Only buildings with a FreeObjHandle, whose function type maps to a people prefab, are
        // handled.
        if(temp_freeobj == null)
        {
            return;
        }
        SpaceInfo info_alter = temp_freeobj.m_obj_info;
        bool match = false;
        string people_name = string.Empty;
        match = TryGetPeopleNameByBuildingFunctionType(info_alter.m_function_type, out people_name);
        if (match)
        {
            UpdateBuildingPeople(building, people_name);
        }
    }

    /// <summary>
    /// Rebuilds both collections. A person whose name equals people_name and whose building is gone
    /// is moved to this building, and so is each waiting spawn whose building is gone. Entries
    /// whose person has been destroyed are dropped.
    /// </summary>
    static void UpdateBuildingPeople(GameObject building, string people_name)
    {
        // A new dictionary is filled, because changing values while enumerating m_people_hash
        // would throw.
        Dictionary<GameObject, GameObject> temp_hash = new Dictionary<GameObject, GameObject>();
        foreach (var pair in m_people_hash)
        {
            // Unity's overloaded null check is true for destroyed objects, so people who were
            // removed vanish from the rebuilt map.
            if (pair.Key == null)
            {
                continue;
            }
            if (pair.Key.name != people_name)
            {
                temp_hash.Add(pair.Key, pair.Value);
            }
            else
            {
                if (pair.Value != null)
                {
                    temp_hash.Add(pair.Key, pair.Value);
                }
                else
                {
                    temp_hash.Add(pair.Key, building);
                }
            }
        }

        m_people_hash = temp_hash;

        BetterList<WaitAddPeople> temp_adding_list = new BetterList<WaitAddPeople>();
        foreach (var people in m_add_people_list)
        {
            if (people.m_gameoject == null)
            {
                // WaitAddPeople is a struct, so the loop variable is a copy; the changed copy must
                // be added to the new list.
                WaitAddPeople people_temp = people;
                people_temp.m_gameoject = building;
                temp_adding_list.Add(people_temp);
            }
            else
            {
                temp_adding_list.Add(people);
            }
        }

        m_add_people_list = temp_adding_list;
    }

    /// <summary>
    /// 当建筑添加进来时，通知我需要添加一个动态的人物进去
    /// </summary>
    /// <param name="hash_param"></param>
    static void action_add_building(System.Collections.Hashtable hash_param)
    {
        GameObject building = (GameObject)hash_param["building"];
        if (m_building_hash.ContainsKey(building))
        {
            return;
        }
        // The building is marked as seen before the FreeObjHandle check, so a building without one
        // is also ignored on later messages.
        m_building_hash.Add(building, true);
        FreeObjHandle temp_freeobj = building.GetComponent<FreeObjHandle>();
        if (temp_freeobj == null)
        {
            return;
        }
        SpaceInfo info = temp_freeobj.m_obj_info;

        if (info.m_function_type == Helper.TYPE_BUILDING_VILLA ||
            info.m_function_type == Helper.TYPE_BUILDING_RECYLE ||
            info.m_function_type == Helper.TYPE_BUILDING_FORGE)
        {                   
            // Each interval adds the running total, and all are measured from the same m_time, so
            // the gaps grow. Example with draws 3, 2, 4, 2, 3: the intervals are 3, 5, 12, 22 and
            // 45 seconds.
            float temp_total_time = 0f;

            for (int i = 0; i < CASTLE_PEOPLE_NUM; i++)
            {
                WaitAddPeople wap;
                wap.m_gameoject = building;
                wap.m_time = Time.realtimeSinceStartup;
                wap.m_add_interval = temp_total_time + Random.Range(2, 5);
                temp_total_time += wap.m_add_interval;
                m_add_people_list.Add(wap);
            }
        }
        else
        {
            WaitAddPeople wap;
            wap.m_gameoject = building;
            wap.m_time = Time.realtimeSinceStartup;
            // Other buildings queue a single spawn 2 to 4 seconds out.
            wap.m_add_interval = Random.Range(2, 5);
            m_add_people_list.Add(wap);
        }
    }

    /// <summary>
    /// 发放我的任务
    /// </summary>
    /// <param name="hash_param"></param>
    static void action_add_people(System.Collections.Hashtable hash_param)
    {
        GameObject building = (GameObject)hash_param["building"];
        FreeObjHandle temp_freeobj = building.GetComponent<FreeObjHandle>();
        if (temp_freeobj == null)
        {
            return;
        }
        SpaceInfo info = temp_freeobj.m_obj_info;

        bool is_same_limit = false;
        bool match = false; string people_name = string.Empty;
        match = TryGetPeopleNameByBuildingFunctionType(info.m_function_type, out people_name);
        // The caps count people by prefab name across every building of that kind. All four food
        // types share one prefab name, so their people count together.
        switch (info.m_function_type)
        {
            case Helper.TYPE_BUILDING_VILLA:
            case Helper.TYPE_BUILDING_FORGE:
            case Helper.TYPE_BUILDING_RECYLE:
                if (GetPeopleCount(people_name) >= CASTLE_PEOPLE_NUM)
                {
                    is_same_limit = true;
                }
                break;
            case Helper.TYPE_BUILDING_HOUSE:
                if (GetPeopleCount(people_name) >= HOUSE_PEOPLE_MAX_LIMIT)
                {
                    is_same_limit = true;
                }
                break;         
            case Helper.TYPE_BUILDING_FOOD_403:
            case Helper.TYPE_BUILDING_FOOD_404:
            case Helper.TYPE_BUILDING_FOOD_405:
            case Helper.TYPE_BUILDING_FOOD_406:
                if (GetPeopleCount(people_name) >= RES_PEOPLE_MAX_LIMIT)
                {
                    is_same_limit = true;
                }
                break;
        }

        // At the cap the request is requeued 20 seconds out rather than dropped, so it keeps
        // retrying until the count falls below the cap.
        if(is_same_limit)
        {
            WaitAddPeople wap;
            wap.m_gameoject = building;
            wap.m_time = Time.realtimeSinceStartup;
            wap.m_add_interval = 20;
            m_add_people_list.Add(wap);
            return;
        }

        // A type with no prefab name hits neither the cap nor this branch, so it spawns nothing.
        if (match)
        {
            Vector3 born_pos = FreeMapCreate.GetBornPos(info.m_id, info.m_size);
            GameObject people = AddPeople(people_name, born_pos, info);
            AddCollectIcon(people, info.m_function_type);
            // The person is keyed to its building so that action_people_remove can queue a
            // replacement for the same building.
            m_people_hash.Add(people, temp_freeobj.gameObject);
        }
    }

    static void action_people_remove(System.Collections.Hashtable map)
    {
        GameObject people = (GameObject)map["people"];
        // The value must be a boxed int, or the unboxing cast throws.
        int interval = (int)map["interval"];
        if (people == null)
            return;

        GameObject building;
        // Only people in m_people_hash are requeued. The delay sent by the person sets when its
        // replacement spawns.
        if (m_people_hash.ContainsKey(people))
        {
            building = m_people_hash[people];
            m_people_hash.Remove(people);
        }
        else
        {
            return;
        }

        WaitAddPeople wap;
        wap.m_gameoject = building;
        wap.m_time = Time.realtimeSinceStartup;
        wap.m_add_interval = interval;
        m_add_people_list.Add(wap);
    }
    static void action_remove_building(Hashtable hash_param)
    {
    }

    static void action_move_building(Hashtable hash_param)
    {
    }

    /// <summary>
    /// Maps building function types to collect icon types 0 to 5. Any other type gives -1, which
    /// AddCollectIcon treats as "no icon".
    /// </summary>
    static int BuildingFuncToCollectType(int function_type)
    {
        int id = -1;
        switch(function_type)
        {
            case Helper.TYPE_BUILDING_HOUSE:
                id = 0;
                break;
            case Helper.TYPE_BUILDING_FOOD_405:
                id = 2;
                break;
            case Helper.TYPE_BUILDING_FOOD_403:
                id = 1;
                break;
            case Helper.TYPE_BUILDING_FOOD_404:
                id = 3;
                break;
            case Helper.TYPE_BUILDING_FOOD_406:
                id = 4;
                break;
            case 0:
                id = 5;
                break;
        }

        return id;
    }

    static int GetPeopleCount(string name)
    {
        int number = 0;
        foreach(var people_pair in m_people_hash)
        {
            if (people_pair.Key == null)
                continue;

            // Contains matches any living person whose object name includes the prefab name, even
            // if the instance name has extra text.
            if(people_pair.Key.name.Contains(name))
            {
                number++;
            }
        }

        return number;
    }

    static int GetPeopleCount(int function_type)
    {
        int count = 0;
        string people_name = string.Empty;
        if(TryGetPeopleNameByBuildingFunctionType(function_type, out people_name))
        {
            count = GetPeopleCount(people_name);
        }
        return count;
    }

    /// <summary>
    /// Villa, recycle, forge and house each have their own prefab, named p_ plus the type plus _1.
    /// All food types share the TYPE_BUILDING_FOOD_403 prefab.
    /// </summary>
    static bool TryGetPeopleNameByBuildingFunctionType(int function_type, out string people_name)
    {
        switch (function_type)
        {
            case Helper.TYPE_BUILDING_VILLA:
            case Helper.TYPE_BUILDING_RECYLE:
            case Helper.TYPE_BUILDING_FORGE:
            case Helper.TYPE_BUILDING_HOUSE:
                people_name = "p_" + function_type + "_1";
                return true;
            case Helper.TYPE_BUILDING_FOOD_403:
            case Helper.TYPE_BUILDING_FOOD_404:
            case Helper.TYPE_BUILDING_FOOD_405:
            case Helper.TYPE_BUILDING_FOOD_406:
                people_name = "p_" + Helper.TYPE_BUILDING_FOOD_403 + "_1";
                return true;
        }

        people_name = string.Empty;
        return false;
    }

    /// <summary>
    /// Keeps at most one live icon per collect type and attaches it to the given person. Nothing is
    /// added when the type has no icon, the collect entry's m_resource_id is -1, or a live icon of
    /// the type already exists.
    /// </summary>
    public static void AddCollectIcon(GameObject people, int function_type)
    {
        bool is_add = false;
        
        int collect_type = BuildingFuncToCollectType(function_type);
        if (collect_type != -1)
        {
            FreeMapCollect fmc = CityModel.GetFreeMapCollect(collect_type);
            if (fmc.m_resource_id != -1)
            {
                if (m_collect_dic.ContainsKey(collect_type))
                {
                    // A destroyed icon frees the slot for a new one, and the end time recorded
                    // earlier is kept.
                    if(m_collect_dic[collect_type] == null)
                    {
                        m_collect_dic.Remove(collect_type);
                        is_add = true;
                    }
                    else
                    {
                        is_add = false;
                    }
                }
                else
                {
                    is_add = true;
                    // The end time is recorded only when the type first appears. Icons made again
                    // for it later expire at that same time, until the helper drops the type.
                    m_collect_etime_dic.Add(collect_type, fmc.m_end_time);
                }
            }
        }

        if (!is_add)
            return;

        GameObject gameobj = ResourceManager.LoadInstantiate(m_prefab_path + "collect_icon_" + collect_type);
        gameobj.name = collect_type.AddParam() + "collect_icon";
        m_collect_dic.Add(collect_type, gameobj);
        if (gameobj != null)
        {
            PeoplePathBase pb = people.transform.GetOneWidget<PeoplePathBase>();
            // PeoplePathBase.Update keeps this renderer's sortingOrder one above the person's
            // sprite.
            pb.m_collect_cion = gameobj.transform.GetOneWidget<SpriteRenderer>();
            gameobj.transform.SetParent(people.transform);
            gameobj.transform.localPosition = new Vector3(15, 70, -1000);
            gameobj.transform.localScale = Vector3.one;
            gameobj.SetLayer(people.layer);
        }
    }

    /// <summary>
    /// 在froot下添加人
    /// </summary>
    /// <param name="people_name"></param>
    /// <param name="pos"></param>
    /// <param name="info"></param>
    static GameObject AddPeople(string people_name, Vector3 pos, SpaceInfo info)
    {
        // Loads the prefab from animation/ plus the name and parents it under m_people_parent, so
        // SetParent must have been called first. Returns null if the prefab fails to load.
        GameObject gameobj = ResourceManager.LoadInstantiate(m_people_path + people_name);
        if(gameobj == null)
        {
            Debuger.LogError("[AddPeople error. no people]: " + (m_people_path + people_name));
            return null;
        }
        gameobj.transform.parent = m_people_parent;
        gameobj.transform.localScale = Vector3.one;
        gameobj.transform.localPosition = pos;
        gameobj.SetLayer(m_people_parent.gameObject.layer);

        //具体的行为操作
        PeoplePathBase temp_path = gameobj.GetComponent<PeoplePathBase>();
        if(temp_path != null)
        {
            // m_space_info must be set before Init, because subclasses such as WorkerPath read it
            // there.
            temp_path.m_space_info = info;            
            temp_path.Init(people_name);
        }
        return gameobj;
    }
}

/// <summary>
/// Per-frame driver for PeopleControlCtl's timers. It does its work only on frames divisible by
/// Helper.FRAME_INTERVAL_5.
/// </summary>
public class PeopleControlHelper : MonoBehaviour
{
    void Update()
    {
        if(Time.frameCount % Helper.FRAME_INTERVAL_5 == 0)
        {
            // The loop runs backwards so that RemoveAt does not shift entries still to be visited.
            // Example: with m_time 100 and interval 5, the entry fires on the first checked frame
            // after real time 105.
            for (int i = PeopleControlCtl.m_add_people_list.size - 1; i >= 0; i--)
            {
                WaitAddPeople people = PeopleControlCtl.m_add_people_list[i];
                if(people.m_gameoject == null)
                {
                    Debug.LogError("people.m_gameoject == null");
                    PeopleControlCtl.m_add_people_list.RemoveAt(i);
                    //删除数据
                }
                else
                {
                    if (Time.realtimeSinceStartup - people.m_time > people.m_add_interval)
                    {
                        System.Collections.Hashtable map = new System.Collections.Hashtable();
                        map.Add("building", people.m_gameoject);
                        MsgManager.Broadcast(MsgHelper.Action("building", "action_add_people"), map);
                        PeopleControlCtl.m_add_people_list.RemoveAt(i);
                    }
                }
            }

            long temp_time = TimerManager.GameTime();
            List<int> remove_list = new List<int>();
            // Expired types are collected first and removed after the loop, since removing from a
            // dictionary while enumerating it throws.
            foreach(var pair in PeopleControlCtl.m_collect_etime_dic)
            {
                if (pair.Value < temp_time)
                {
                    // The null check skips icons already destroyed. Both dictionaries then drop
                    // the type, so a new icon can be made with a fresh end time.
                    if((PeopleControlCtl.m_collect_dic[pair.Key]) != null)
                        PeopleControlCtl.m_collect_dic[pair.Key].SetActive(false);
                    remove_list.Add(pair.Key);
                }
            }

            for(int i = 0; i < remove_list.Count; i++)
            {
                PeopleControlCtl.m_collect_dic.Remove(remove_list[i]);
                PeopleControlCtl.m_collect_etime_dic.Remove(remove_list[i]);
            }
        }
    }
}
