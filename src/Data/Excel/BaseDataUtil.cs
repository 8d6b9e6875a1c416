// ==================================
// 基础数据（GameBaseData / DocmBaseData / EquipData）与json之间的转换
// ==================================
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Converts between JSONObject and BaseData objects, lists and keyed dictionaries. Every parse
/// passes through ParseValue, which picks the conversion from the target type.
/// </summary>
public static class BaseDataUtil
{
    #region parse

    /// <summary>
    /// Returns false, with data left at its default, when ParseValue gives null. That happens for a
    /// null json, an unsupported type, or a BaseData whose own TryParse fails.
    /// </summary>
    public static bool TryParse<T>(JSONObject json, out T data) where T : BaseData
    {
        object value = ParseValue(typeof(T), json);
        if (value == null)
        {
            data = default(T);
            return false;
        }
        data = (T)value;
        return true;
    }

    public static bool TryParse<T>(JSONObject json, out List<T> list)
    {
        list = new List<T>();
        // A missing or JSON-null value counts as success and yields an empty list. Callers can
        // therefore treat an absent field like an empty one.
        if (json == null || json.type == JSONObject.Type.NULL)
        {
            return true;
        }
        // Objects are accepted as well as arrays. Their values are read by position and their keys
        // are ignored.
        if (json.type != JSONObject.Type.ARRAY && json.type != JSONObject.Type.OBJECT)
        {
            return false;
        }
        for (int i = 0; i < json.list_count; ++i)
        {
            // A bad element is logged and skipped rather than failing the whole list. For example,
            // three BaseData entries where the second fails give a list of two and still return
            // true.
            object value = ParseValue(typeof(T), json[i]);
            if (value == null)
            {
                Debug.LogWarning("[BaseDataUtil] parse " + typeof(T).Name + " failed, index: " + i);
                continue;
            }
            list.Add((T)value);
        }
        return true;
    }

    /// <summary>
    /// The three dictionary overloads differ only in how a key string is turned into the key type.
    /// </summary>
    public static bool TryParse<T>(JSONObject json, out Dictionary<int, T> dict)
    {
        dict = new Dictionary<int, T>();
        return ParseDict(json, dict, ParseIntKey);
    }

    public static bool TryParse<T>(JSONObject json, out Dictionary<long, T> dict)
    {
        dict = new Dictionary<long, T>();
        return ParseDict(json, dict, ParseLongKey);
    }

    public static bool TryParse<T>(JSONObject json, out Dictionary<string, T> dict)
    {
        dict = new Dictionary<string, T>();
        return ParseDict(json, dict, ParseStringKey);
    }

    /// <summary>
    /// Returns a boxed int, or null when the text is not a number, so ParseDict can treat null as a
    /// bad key. For example "12" gives 12 and "a" gives null.
    /// </summary>
    private static object ParseIntKey(string key)
    {
        int v;
        if (int.TryParse(key, out v))
        {
            return v;
        }
        return null;
    }

    private static object ParseLongKey(string key)
    {
        long v;
        if (long.TryParse(key, out v))
        {
            return v;
        }
        return null;
    }

    private static object ParseStringKey(string key)
    {
        return key;
    }

    private static bool ParseDict<K, T>(JSONObject json, Dictionary<K, T> dict, Func<string, object> parse_key)
    {
        if (json == null || json.type == JSONObject.Type.NULL)
        {
            return true;
        }
        if (json.type != JSONObject.Type.ARRAY && json.type != JSONObject.Type.OBJECT)
        {
            return false;
        }
        // A table uses its own keys. An array uses each index as the key text, so ["a","b"] read
        // into Dictionary<int,string> gives {0:"a", 1:"b"}.
        bool is_table = json.IsTable();
        for (int i = 0; i < json.list_count; ++i)
        {
            string key_str = is_table ? json.keys[i] : i.ToString();
            object key = parse_key(key_str);
            object value = ParseValue(typeof(T), json[i]);
            // An entry is dropped with a warning if either its key or its value fails. The other
            // entries are still kept.
            if (key == null || value == null)
            {
                Debug.LogWarning("[BaseDataUtil] parse " + typeof(T).Name + " failed, key: " + key_str);
                continue;
            }
            // Assigning through the indexer means a repeated key keeps the last value instead of
            // throwing.
            dict[(K)key] = (T)value;
        }
        return true;
    }

    // 解析一个值，失败返回null
    private static object ParseValue(Type value_type, JSONObject json)
    {
        if (json == null)
        {
            return null;
        }
        // Primitive targets are read through the JSONObject accessors. A JSONObject target is
        // returned as it is, without conversion.
        if (value_type == typeof(int))
        {
            return json.AsInt();
        }
        if (value_type == typeof(long))
        {
            return json.AsLong();
        }
        if (value_type == typeof(float))
        {
            return json.AsFloat();
        }
        if (value_type == typeof(double))
        {
            return json.Double;
        }
        if (value_type == typeof(bool))
        {
            return json.b;
        }
        if (value_type == typeof(string))
        {
            return json.AsString();
        }
        if (value_type == typeof(JSONObject))
        {
            return json;
        }
        if (typeof(BaseData).IsAssignableFrom(value_type))
        {
            // The BaseData type needs a parameterless constructor for Activator.CreateInstance;
            // the new object then fills itself from the json.
            BaseData data = (BaseData)Activator.CreateInstance(value_type);
            if (!data.TryParse(json))
            {
                return null;
            }
            return data;
        }
        Debug.LogError("[BaseDataUtil] unknown data type: " + value_type.Name);
        return null;
    }

    #endregion

    #region to json

    /// <summary>
    /// A null list is written as an empty JSON array, so the result is never null.
    /// </summary>
    public static JSONObject ToJson<T>(List<T> list)
    {
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        if (list != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                json.Add(ValueToJson(list[i]));
            }
        }
        return json;
    }

    public static JSONObject ToJson<T>(Dictionary<int, T> dict)
    {
        return DictToJson(dict);
    }

    public static JSONObject ToJson<T>(Dictionary<long, T> dict)
    {
        return DictToJson(dict);
    }

    public static JSONObject ToJson<T>(Dictionary<string, T> dict)
    {
        return DictToJson(dict);
    }

    public static JSONObject ToJson<T>(T data) where T : BaseData
    {
        return ValueToJson(data);
    }

    /// <summary>
    /// A null dictionary gives an empty object. Keys are written with ToString, so the int key 5
    /// becomes "5", which ParseIntKey reads back as 5.
    /// </summary>
    private static JSONObject DictToJson<K, T>(Dictionary<K, T> dict)
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        if (dict != null)
        {
            foreach (KeyValuePair<K, T> kv in dict)
            {
                json.AddField(kv.Key.ToString(), ValueToJson(kv.Value));
            }
        }
        return json;
    }

    /// <summary>
    /// A null value becomes a new JSONObject(). Any type not matched below is converted through its
    /// ToString text.
    /// </summary>
    private static JSONObject ValueToJson(object value)
    {
        if (value == null)
        {
            return new JSONObject();
        }
        if (value is int)
        {
            return new JSONObject((int)value);
        }
        if (value is long)
        {
            return new JSONObject((long)value);
        }
        if (value is float)
        {
            return new JSONObject((float)value);
        }
        if (value is double)
        {
            return new JSONObject((double)value);
        }
        if (value is bool)
        {
            return new JSONObject((bool)value);
        }
        if (value is string)
        {
            return JSONObject.StringJson((string)value);
        }
        if (value is JSONObject)
        {
            return (JSONObject)value;
        }
        // BaseData 的 ToString 为json文本
        return new JSONObject(value.ToString());
    }

    #endregion
}
