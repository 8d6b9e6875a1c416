// ==================================
// JSONObject : 游戏的json数据对象（服务器数据表、静态数据表、配置文件）
//
// 文本格式 : 标准json文本（UTF-8）。new JSONObject(string) / new JSONObject(bytes, false)
//
// 二进制格式 : new JSONObject(bytes, true)、Merge(bytes)（TableDomData.dom_type == 0 的表和合并数据）
//   一个值 = 1字节类型 + 内容，整数都是小端（little-endian）:
//     0 NULL    : 无内容
//     1 STRING  : 7bit变长长度 + UTF-8字节（即 .NET BinaryWriter.Write(string) 的格式）
//     2 NUMBER  : 8字节 int64（整数）
//     3 NUMBER  : 8字节 IEEE double（小数）
//     4 OBJECT  : 4字节 int32 个数，然后每项 = key（同 STRING 内容：7bit变长长度 + UTF-8）+ 一个值
//     5 ARRAY   : 4字节 int32 个数，然后每项 = 一个值
//     6 BOOL    : false
//     7 BOOL    : true
//   第一个字节是 '{' 或 '[' 的数据按文本json处理。
//
// Merge : 把一个OBJECT按key合并到当前数据中，OBJECT递归合并，NULL值表示删除该key，其他值替换。
// ==================================
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// One JSON value whose active kind is type. OBJECT keeps key i in m_keys and its value at
/// m_list[i], so order is insertion order. ARRAY uses m_list alone, and scalars use the m_str,
/// m_long/m_double or m_bool fields.
/// </summary>
public class JSONObject
{
    /// <summary>
    /// Not the binary tag numbers: binary tags 2 and 3 both become NUMBER, and tags 6 and 7 both
    /// become BOOL.
    /// </summary>
    public enum Type
    {
        NULL = 0,
        STRING = 1,
        NUMBER = 2,
        OBJECT = 3,
        ARRAY = 4,
        BOOL = 5,
    }

    // 旧接口中的类型名
    public static class JSONObjectType
    {
        public const Type NULL = Type.NULL;
    }

    /// <summary>
    /// The index is built once the count is greater than this, so from the ninth key on; smaller
    /// objects are searched linearly.
    /// </summary>
    private const int INDEX_MIN_KEYS = 8;      // key数量超过该值时建立key索引

    public Type type = Type.NULL;

    private BetterList<string> m_keys;
    private List<JSONObject> m_list;
    /// <summary>
    /// Maps a key to its position in m_keys/m_list. It is null while there are 8 or fewer keys, and
    /// is rebuilt whenever positions shift.
    /// </summary>
    private Dictionary<string, int> m_key_index;

    private string m_str;
    private double m_double;
    private long m_long;
    /// <summary>
    /// Numbers keep both a long and a double in sync; m_is_integer says which one was set. Example:
    /// SetDouble(2.7) stores 2.7 and 2, with m_is_integer false.
    /// </summary>
    private bool m_is_integer;
    private bool m_bool;

    #region construct

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        // OBJECT and ARRAY values start empty; their lists are created lazily on first use.
        type = t;
    }

    public JSONObject(bool b)
    {
        type = Type.BOOL;
        m_bool = b;
    }

    public JSONObject(int v)
    {
        SetLong(v);
    }

    public JSONObject(long v)
    {
        SetLong(v);
    }

    public JSONObject(float v)
    {
        SetDouble(v);
    }

    public JSONObject(double v)
    {
        SetDouble(v);
    }

    // 解析json文本；不是json的文本（不以 { [ 开头，也不是一个完整的json值）作为字符串值
    public JSONObject(string text)
    {
        // Null, empty or all-whitespace text leaves the value as NULL.
        if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
        {
            return;
        }
        TextParser parser = new TextParser(text);
        // If parsing fails, the whole original text becomes a STRING. Example: "abc" gives STRING
        // "abc", and "12 34" fails on the trailing content and gives STRING "12 34".
        if (!parser.ParseRoot(this))
        {
            // a text that is not JSON (an account field "[mail][password]..." too) is kept as a string
            Reset();
            type = Type.STRING;
            m_str = text;
        }
    }

    // is_binary : false 为json文本，true 为二进制格式
    public JSONObject(byte[] data, bool is_binary)
    {
        // FromBytes returns null for empty input or unreadable binary data, and then this object
        // stays NULL.
        JSONObject json = FromBytes(data, is_binary);
        if (json != null)
        {
            CopyFrom(json);
        }
    }

    public static JSONObject StringJson(string s)
    {
        JSONObject json = new JSONObject(Type.STRING);
        // A null string is stored as empty, so str on a STRING built here is never null.
        json.m_str = s == null ? string.Empty : s;
        return json;
    }

    private static JSONObject FromBytes(byte[] data, bool is_binary)
    {
        if (data == null || data.Length == 0)
        {
            return null;
        }
        int first = 0;
        // Skips leading whitespace bytes so the check below sees the first significant byte;
        // binary tags 0 to 7 are never one of these bytes.
        while (first < data.Length && (data[first] == ' ' || data[first] == '\t' || data[first] == '\r' || data[first] == '\n'))
        {
            ++first;
        }
        // Text is used when is_binary is false or when the data starts with '{' or '['. This lets
        // a caller asking for binary also accept text JSON.
        if (!is_binary || (first < data.Length && (data[first] == '{' || data[first] == '[')))
        {
            int len = data.Length;
            // Trailing zero bytes are cut off before UTF-8 decoding, so they don't become content
            // after the value and make the parse fail.
            while (len > 0 && data[len - 1] == 0)
            {
                --len;
            }
            return new JSONObject(Encoding.UTF8.GetString(data, 0, len));
        }
        // Truncated data, an unknown tag or any other read error makes the whole result null
        // rather than a partial value.
        try
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                return ReadBinary(reader);
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static JSONObject ReadBinary(BinaryReader reader)
    {
        byte tag = reader.ReadByte();
        switch (tag)
        {
            case 0:
                return new JSONObject();
            case 1:
                return StringJson(reader.ReadString());
            case 2:
                return new JSONObject(reader.ReadInt64());
            case 3:
                return new JSONObject(reader.ReadDouble());
            case 4:
                {
                    int count = reader.ReadInt32();
                    JSONObject json = new JSONObject(Type.OBJECT);
                    for (int i = 0; i < count; ++i)
                    {
                        // Keys use the same length-prefixed string format as tag 1. A repeated key
                        // replaces the earlier value and keeps its first position.
                        string key = reader.ReadString();
                        json.SetField(key, ReadBinary(reader));
                    }
                    return json;
                }
            case 5:
                {
                    int count = reader.ReadInt32();
                    JSONObject json = new JSONObject(Type.ARRAY);
                    for (int i = 0; i < count; ++i)
                    {
                        json.Add(ReadBinary(reader));
                    }
                    return json;
                }
            case 6:
                return new JSONObject(false);
            case 7:
                return new JSONObject(true);
            default:
                // Caught in FromBytes, which turns the whole read into null.
                throw new InvalidDataException("json binary tag " + tag);
        }
    }

    /// <summary>
    /// Clears every field so a change of type leaves no old containers or scalars behind.
    /// </summary>
    private void Reset()
    {
        type = Type.NULL;
        m_keys = null;
        m_list = null;
        m_key_index = null;
        m_str = null;
        m_double = 0;
        m_long = 0;
        m_is_integer = false;
        m_bool = false;
    }

    /// <summary>
    /// Takes the other object's lists and index by reference, not by copy, so both objects share
    /// the same containers afterwards.
    /// </summary>
    private void CopyFrom(JSONObject json)
    {
        type = json.type;
        m_keys = json.m_keys;
        m_list = json.m_list;
        m_key_index = json.m_key_index;
        m_str = json.m_str;
        m_double = json.m_double;
        m_long = json.m_long;
        m_is_integer = json.m_is_integer;
        m_bool = json.m_bool;
    }

    private void SetLong(long v)
    {
        type = Type.NUMBER;
        m_long = v;
        m_double = v;
        m_is_integer = true;
    }

    /// <summary>
    /// m_long truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
    /// </summary>
    private void SetDouble(double v)
    {
        type = Type.NUMBER;
        m_double = v;
        m_long = (long)v;
        m_is_integer = false;
    }

    #endregion

    #region value

    public static bool IsValid(JSONObject json)
    {
        return json != null && json.type != Type.NULL;
    }

    public static bool IsObject(JSONObject json)
    {
        return json != null && json.type == Type.OBJECT;
    }

    public bool IsTable()
    {
        return type == Type.OBJECT;
    }

    public bool IsObject()
    {
        return type == Type.OBJECT;
    }

    public bool IsArray()
    {
        return type == Type.ARRAY;
    }

    /// <summary>
    /// Reading keys allocates an empty list even on a non-object; keys_count and keys_at read
    /// without allocating.
    /// </summary>
    public BetterList<string> keys
    {
        get
        {
            if (m_keys == null)
            {
                m_keys = new BetterList<string>();
            }
            return m_keys;
        }
    }

    public List<JSONObject> list
    {
        get
        {
            if (m_list == null)
            {
                m_list = new List<JSONObject>();
            }
            return m_list;
        }
    }

    public int keys_count
    {
        get { return m_keys == null ? 0 : m_keys.size; }
    }

    public int list_count
    {
        get { return m_list == null ? 0 : m_list.Count; }
    }

    /// <summary>
    /// An out-of-range index or missing key list gives an empty string instead of throwing.
    /// </summary>
    public string keys_at(int index)
    {
        if (m_keys == null || index < 0 || index >= m_keys.size)
        {
            return string.Empty;
        }
        return m_keys[index];
    }

    public JSONObject list_at(int index)
    {
        return this[index];
    }

    /// <summary>
    /// NULL, OBJECT and ARRAY read as an empty string, and numbers are formatted by NumberText.
    /// </summary>
    public string str
    {
        get
        {
            switch (type)
            {
                case Type.STRING:
                    return m_str;
                case Type.NUMBER:
                    return NumberText();
                case Type.BOOL:
                    return m_bool ? "true" : "false";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Goes through double and then float, so large integers lose precision: 16777217 reads as
    /// 16777216.
    /// </summary>
    public float n
    {
        get { return (float)AsDouble(); }
    }

    /// <summary>
    /// A fractional number truncates. A STRING first tries an integer parse and then falls back to
    /// AsDouble: "42" gives 42, "3.9" gives 3, and "abc" gives 0.
    /// </summary>
    public long l
    {
        get
        {
            switch (type)
            {
                case Type.NUMBER:
                    return m_is_integer ? m_long : (long)m_double;
                case Type.STRING:
                    {
                        long v;
                        if (long.TryParse(m_str, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                        {
                            return v;
                        }
                        return (long)AsDouble();
                    }
                case Type.BOOL:
                    return m_bool ? 1 : 0;
                default:
                    return 0;
            }
        }
    }

    public int n1
    {
        // The int cast wraps values outside the int range in unchecked code: 4294967297 gives 1.
        get { return (int)l; }
    }

    public int I
    {
        get { return (int)l; }
    }

    public double Double
    {
        get { return AsDouble(); }
    }

    /// <summary>
    /// A NUMBER is true when nonzero. A STRING is true only for exactly "true" or "1", so "True" is
    /// false.
    /// </summary>
    public bool b
    {
        get
        {
            switch (type)
            {
                case Type.BOOL:
                    return m_bool;
                case Type.NUMBER:
                    return m_double != 0;
                case Type.STRING:
                    return m_str == "true" || m_str == "1";
                default:
                    return false;
            }
        }
    }

    public int AsInt()
    {
        return (int)l;
    }

    public long AsLong()
    {
        return l;
    }

    public float AsFloat()
    {
        return n;
    }

    public string AsString()
    {
        return str;
    }

    private double AsDouble()
    {
        switch (type)
        {
            case Type.NUMBER:
                return m_double;
            case Type.STRING:
                {
                    double v;
                    // Parsing uses the invariant culture, so "1.5" reads the same whatever the
                    // device locale is.
                    if (double.TryParse(m_str, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                    {
                        return v;
                    }
                    return 0;
                }
            case Type.BOOL:
                return m_bool ? 1 : 0;
            default:
                return 0;
        }
    }

    #endregion

    #region field

    /// <summary>
    /// Returns -1 when there are no keys or the key is null. With an index it is a dictionary
    /// lookup; otherwise it scans m_keys in order.
    /// </summary>
    private int IndexOfKey(string key)
    {
        if (m_keys == null || key == null)
        {
            return -1;
        }
        if (m_key_index != null)
        {
            int idx;
            return m_key_index.TryGetValue(key, out idx) ? idx : -1;
        }
        for (int i = 0; i < m_keys.size; ++i)
        {
            if (m_keys[i] == key)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Must follow any removal, because later positions shift down by one. The index is dropped
    /// back to null when 8 or fewer keys remain.
    /// </summary>
    private void RebuildKeyIndex()
    {
        m_key_index = null;
        if (m_keys != null && m_keys.size > INDEX_MIN_KEYS)
        {
            m_key_index = new Dictionary<string, int>(m_keys.size);
            for (int i = 0; i < m_keys.size; ++i)
            {
                m_key_index[m_keys[i]] = i;
            }
        }
    }

    public bool HasField(string key)
    {
        return type == Type.OBJECT && IndexOfKey(key) != -1;
    }

    // 不存在的key或下标返回NULL类型的对象
    public JSONObject this[string key]
    {
        // A missing key, or a value that is not an OBJECT, gives a fresh NULL object that is not
        // attached to this one, so writing into it leaves this object unchanged.
        get
        {
            int idx = type == Type.OBJECT ? IndexOfKey(key) : -1;
            if (idx == -1)
            {
                return new JSONObject();
            }
            return m_list[idx];
        }
    }

    public JSONObject this[int index]
    {
        get
        {
            // Also works on an OBJECT, where it returns the value at that position in key order.
            if (m_list == null || index < 0 || index >= m_list.Count || (type != Type.OBJECT && type != Type.ARRAY))
            {
                return new JSONObject();
            }
            return m_list[index];
        }
    }

    /// <summary>
    /// A value that is not an OBJECT is reset and becomes an empty OBJECT, so any previous content
    /// is dropped. An existing key is replaced in place and keeps its position.
    /// </summary>
    public void AddField(string key, JSONObject value)
    {
        if (type != Type.OBJECT)
        {
            Reset();
            type = Type.OBJECT;
        }
        if (value == null)
        {
            value = new JSONObject();
        }
        int idx = IndexOfKey(key);
        if (idx != -1)
        {
            m_list[idx] = value;
            return;
        }
        keys.Add(key);
        list.Add(value);
        // A live index only needs the new entry. Otherwise the index is built once the size passes
        // 8; the ninth key gives size 9 and triggers RebuildKeyIndex.
        if (m_key_index != null)
        {
            m_key_index[key] = m_list.Count - 1;
        }
        else if (m_keys.size > INDEX_MIN_KEYS)
        {
            RebuildKeyIndex();
        }
    }

    public void AddField(string key, string value)
    {
        AddField(key, StringJson(value));
    }

    public void AddField(string key, int value)
    {
        AddField(key, new JSONObject(value));
    }

    public void AddField(string key, float value)
    {
        AddField(key, new JSONObject(value));
    }

    // 数组添加元素
    public void AddField(JSONObject value)
    {
        Add(value);
    }

    public void AddField(int value)
    {
        Add(new JSONObject(value));
    }

    public void AddField(long value)
    {
        Add(new JSONObject(value));
    }

    public void SetField(string key, JSONObject value)
    {
        AddField(key, value);
    }

    public void SetField(string key, string value)
    {
        AddField(key, StringJson(value));
    }

    public void SetField(string key, int value)
    {
        AddField(key, new JSONObject(value));
    }

    // 按下标设置，数组不足时用NULL补齐
    public void SetField(int index, JSONObject value)
    {
        if (value == null)
        {
            value = new JSONObject();
        }
        if (type == Type.OBJECT)
        {
            if (index >= 0 && index < m_list.Count)
            {
                m_list[index] = value;
            }
            return;
        }
        if (type != Type.ARRAY)
        {
            Reset();
            type = Type.ARRAY;
        }
        if (index < 0)
        {
            return;
        }
        while (list.Count <= index)
        {
            m_list.Add(new JSONObject());
        }
        m_list[index] = value;
    }

    /// <summary>
    /// A value that is not an ARRAY is reset and becomes one, so an OBJECT's keys and values are
    /// dropped. A null element is stored as a NULL object.
    /// </summary>
    public void Add(JSONObject value)
    {
        if (type != Type.ARRAY)
        {
            Reset();
            type = Type.ARRAY;
        }
        list.Add(value == null ? new JSONObject() : value);
    }

    public void Add(string value)
    {
        Add(StringJson(value));
    }

    public void Add(int value)
    {
        Add(new JSONObject(value));
    }

    /// <summary>
    /// Removes the same position from both parallel lists, then rebuilds the index because the
    /// later positions moved.
    /// </summary>
    private void RemoveField(string key)
    {
        int idx = IndexOfKey(key);
        if (idx == -1)
        {
            return;
        }
        m_keys.RemoveAt(idx);
        m_list.RemoveAt(idx);
        RebuildKeyIndex();
    }

    /// <summary>
    /// Empties the containers but keeps type and the scalar fields.
    /// </summary>
    public void Clear()
    {
        if (m_keys != null)
        {
            m_keys.Clear();
        }
        if (m_list != null)
        {
            m_list.Clear();
        }
        m_key_index = null;
    }

    // 将other中当前没有的字段加入（两边都是OBJECT的字段递归加入）
    public void AddTotalField(JSONObject other)
    {
        if (!IsValid(other))
        {
            return;
        }
        if (other.type == Type.OBJECT)
        {
            // A NULL this becomes an OBJECT through AddField on the first missing key; any other
            // non-object type is left alone.
            if (type != Type.OBJECT && type != Type.NULL)
            {
                return;
            }
            for (int i = 0; i < other.keys_count; ++i)
            {
                string key = other.m_keys[i];
                JSONObject value = other.m_list[i];
                int idx = IndexOfKey(key);
                if (idx == -1)
                {
                    AddField(key, value);
                }
                else if (m_list[idx].type == Type.OBJECT && value.type == Type.OBJECT)
                {
                    m_list[idx].AddTotalField(value);
                }
            }
        }
        else if (other.type == Type.ARRAY && (type == Type.ARRAY || type == Type.NULL))
        {
            // For arrays, only the elements past the current length are appended: [1] with [5,6,7]
            // gives [1,6,7].
            for (int i = list_count; i < other.list_count; ++i)
            {
                SetField(i, other.m_list[i]);
            }
        }
    }

    // 合并增量数据（文本或二进制格式）
    public bool Merge(byte[] data)
    {
        // is_binary is true, so both binary and text patches are accepted. The method returns
        // false only when the patch can't be read.
        JSONObject patch = FromBytes(data, true);
        if (patch == null)
        {
            return false;
        }
        Merge(patch);
        return true;
    }

    /// <summary>
    /// If either side is not an OBJECT, the patch replaces this value entirely and shares its
    /// containers. Example: {a:{x:1,y:2},b:3} patched with {a:{y:5},b:null,c:4} gives
    /// {a:{x:1,y:5},c:4}.
    /// </summary>
    private void Merge(JSONObject patch)
    {
        if (patch.type != Type.OBJECT || type != Type.OBJECT)
        {
            CopyFrom(patch);
            return;
        }
        for (int i = 0; i < patch.keys_count; ++i)
        {
            string key = patch.m_keys[i];
            JSONObject value = patch.m_list[i];
            int idx = IndexOfKey(key);
            if (value.type == Type.NULL)
            {
                // A NULL value deletes the key; deleting a key that is absent does nothing.
                RemoveField(key);
            }
            else if (idx != -1 && m_list[idx].type == Type.OBJECT && value.type == Type.OBJECT)
            {
                m_list[idx].Merge(value);
            }
            else
            {
                AddField(key, value);
            }
        }
    }

    #endregion

    #region text

    public override string ToString()
    {
        return ToString(false);
    }

    public string ToString(bool pretty)
    {
        StringBuilder builder = new StringBuilder();
        WriteText(builder, pretty, 0);
        return builder.ToString();
    }

    /// <summary>
    /// Integers are written as plain digits. Doubles use the round-trip "R" format in the invariant
    /// culture, and NaN and infinities, which JSON can't express, are written as 0.
    /// </summary>
    private string NumberText()
    {
        if (m_is_integer)
        {
            return m_long.ToString(CultureInfo.InvariantCulture);
        }
        if (double.IsNaN(m_double) || double.IsInfinity(m_double))
        {
            return "0";
        }
        return m_double.ToString("R", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Adds nothing in compact mode. In pretty mode it starts a new line indented with one tab per
    /// depth level.
    /// </summary>
    private static void WriteIndent(StringBuilder builder, bool pretty, int depth)
    {
        if (pretty)
        {
            builder.Append('\n');
            builder.Append('\t', depth);
        }
    }

    /// <summary>
    /// A comma goes before every item after the first. The closing bracket gets its own indented
    /// line only when the container has items, so empty ones print as {} and [].
    /// </summary>
    private void WriteText(StringBuilder builder, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.STRING:
                WriteString(builder, m_str);
                break;
            case Type.NUMBER:
                builder.Append(NumberText());
                break;
            case Type.BOOL:
                builder.Append(m_bool ? "true" : "false");
                break;
            case Type.OBJECT:
                builder.Append('{');
                for (int i = 0; i < keys_count; ++i)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    WriteIndent(builder, pretty, depth + 1);
                    WriteString(builder, m_keys[i]);
                    builder.Append(':');
                    m_list[i].WriteText(builder, pretty, depth + 1);
                }
                if (keys_count > 0)
                {
                    WriteIndent(builder, pretty, depth);
                }
                builder.Append('}');
                break;
            case Type.ARRAY:
                builder.Append('[');
                for (int i = 0; i < list_count; ++i)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    WriteIndent(builder, pretty, depth + 1);
                    m_list[i].WriteText(builder, pretty, depth + 1);
                }
                if (list_count > 0)
                {
                    WriteIndent(builder, pretty, depth);
                }
                builder.Append(']');
                break;
            default:
                builder.Append("null");
                break;
        }
    }

    private static void WriteString(StringBuilder builder, string s)
    {
        builder.Append('"');
        if (s != null)
        {
            for (int i = 0; i < s.Length; ++i)
            {
                char c = s[i];
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            builder.Append("\\u");
                            builder.Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
        }
        builder.Append('"');
    }

    // json文本解析
    private class TextParser
    {
        private string m_text;
        private int m_pos;

        public TextParser(string text)
        {
            m_text = text;
            m_pos = 0;
        }

        public bool ParseRoot(JSONObject root)
        {
            try
            {
                SkipStart();
                JSONObject value = ParseValue();
                if (value == null)
                {
                    return false;
                }
                SkipSpace();
                // Content left after the first complete value makes the whole text invalid.
                if (m_pos < m_text.Length)
                {
                    return false;   // 值后面还有内容
                }
                root.CopyFrom(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void SkipStart()
        {
            SkipSpace();
            // A byte-order mark is skipped only at the start, after any leading whitespace.
            if (m_pos < m_text.Length && m_text[m_pos] == '\uFEFF')
            {
                ++m_pos;
                SkipSpace();
            }
        }

        private void SkipSpace()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
            {
                ++m_pos;
            }
        }

        private JSONObject ParseValue()
        {
            SkipSpace();
            if (m_pos >= m_text.Length)
            {
                return null;
            }
            char c = m_text[m_pos];
            if (c == '{')
            {
                ++m_pos;
                JSONObject json = new JSONObject(Type.OBJECT);
                SkipSpace();
                if (Peek() == '}')
                {
                    ++m_pos;
                    return json;
                }
                while (true)
                {
                    SkipSpace();
                    // Keys must be quoted strings; anything else, including the '}' after a
                    // trailing comma as in {"a":1,}, fails.
                    if (Peek() != '"')
                    {
                        return null;
                    }
                    string key = ParseString();
                    SkipSpace();
                    if (Peek() != ':')
                    {
                        return null;
                    }
                    ++m_pos;
                    JSONObject value = ParseValue();
                    if (value == null)
                    {
                        return null;
                    }
                    json.AddField(key, value);
                    SkipSpace();
                    char next = Peek();
                    // Peek gives '\0' at the end of the text, so an unclosed object fails the
                    // separator check below instead of reading past the end.
                    ++m_pos;
                    if (next == '}')
                    {
                        return json;
                    }
                    if (next != ',')
                    {
                        return null;
                    }
                }
            }
            if (c == '[')
            {
                ++m_pos;
                JSONObject json = new JSONObject(Type.ARRAY);
                SkipSpace();
                if (Peek() == ']')
                {
                    ++m_pos;
                    return json;
                }
                while (true)
                {
                    // After a trailing comma, as in [1,], the ']' reaches ParseNumber, which reads
                    // nothing and returns null, so the array fails.
                    JSONObject value = ParseValue();
                    if (value == null)
                    {
                        return null;
                    }
                    json.Add(value);
                    SkipSpace();
                    char next = Peek();
                    ++m_pos;
                    if (next == ']')
                    {
                        return json;
                    }
                    if (next != ',')
                    {
                        return null;
                    }
                }
            }
            if (c == '"')
            {
                return StringJson(ParseString());
            }
            // Literals are matched as prefixes. Text such as "truex" matches true, and then fails
            // on the separator or trailing-content check.
            if (Match("true"))
            {
                return new JSONObject(true);
            }
            if (Match("false"))
            {
                return new JSONObject(false);
            }
            if (Match("null"))
            {
                return new JSONObject(Type.NULL);
            }
            // Anything not recognised above is tried as a number; ParseNumber returns null when no
            // number character is found.
            return ParseNumber();
        }

        private char Peek()
        {
            return m_pos < m_text.Length ? m_text[m_pos] : '\0';
        }

        private bool Match(string word)
        {
            // When fewer characters remain than the word has, the comparison is unequal, so
            // matching never runs past the end.
            if (string.CompareOrdinal(m_text, m_pos, word, 0, word.Length) == 0)
            {
                m_pos += word.Length;
                return true;
            }
            return false;
        }

        private string ParseString()
        {
            // The caller has already checked that the current character is the opening quote.
            ++m_pos;    // "
            // The builder is created only when an escape appears; a string without escapes is one
            // Substring.
            StringBuilder builder = null;
            int start = m_pos;
            while (m_pos < m_text.Length)
            {
                char c = m_text[m_pos];
                if (c == '"')
                {
                    string s = builder == null ? m_text.Substring(start, m_pos - start) : builder.Append(m_text, start, m_pos - start).ToString();
                    ++m_pos;
                    return s;
                }
                if (c == '\\')
                {
                    if (builder == null)
                    {
                        builder = new StringBuilder();
                    }
                    builder.Append(m_text, start, m_pos - start);
                    // Reading the escaped character throws when the backslash is the last
                    // character of the text; ParseRoot turns that into false.
                    char e = m_text[m_pos + 1];
                    m_pos += 2;
                    switch (e)
                    {
                        case 'n': builder.Append('\n'); break;
                        case 'r': builder.Append('\r'); break;
                        case 't': builder.Append('\t'); break;
                        case 'b': builder.Append('\b'); break;
                        case 'f': builder.Append('\f'); break;
                        case 'u':
                            builder.Append((char)int.Parse(m_text.Substring(m_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            m_pos += 4;
                            break;
                        // Any other escaped character is taken as itself, which covers \", \\ and
                        // \/.
                        default: builder.Append(e); break;
                    }
                    start = m_pos;
                    continue;
                }
                ++m_pos;
            }
            throw new FormatException("json string not closed");
        }

        /// <summary>
        /// Collects a loose run of digits, signs, dots and e/E. An integer-looking run parses as a
        /// long; a long overflow or a fractional run goes to double.Parse. Example: "12" gives long
        /// 12, "1.5e3" gives 1500.0, and "99999999999999999999" gives 1E+20. A malformed run such
        /// as "1-2" makes double.Parse throw.
        /// </summary>
        private JSONObject ParseNumber()
        {
            int start = m_pos;
            bool is_integer = true;
            while (m_pos < m_text.Length)
            {
                char c = m_text[m_pos];
                if (c >= '0' && c <= '9' || c == '-' || c == '+')
                {
                    ++m_pos;
                }
                else if (c == '.' || c == 'e' || c == 'E')
                {
                    is_integer = false;
                    ++m_pos;
                }
                else
                {
                    break;
                }
            }
            if (m_pos == start)
            {
                return null;
            }
            string s = m_text.Substring(start, m_pos - start);
            long l;
            if (is_integer && long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
            {
                return new JSONObject(l);
            }
            return new JSONObject(double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture));
        }
    }

    #endregion
}
