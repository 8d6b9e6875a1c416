/*
 * Keeps a mail store on disk for each user, server and mail type. A summary file holds the total
 * count, the unread count and the highest id seen. Each mail also has a small index file with its
 * id and read flag, plus a data file with its body. The constructor builds the folder path from
 * the current user and server ids and calls LoadIndex, which checks or rebuilds the summary,
 * rescans the per-mail index files, sorts them by id and maps each id to its list position. After
 * that, every write, delete and read change updates the in-memory list, the id table and the
 * matching files in the same call.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;


public class MailStream
{
    /// <summary>
    /// Mail type number; it is part of the folder path and the prefix of every file name, so stores
    /// of different types never share files.
    /// </summary>
    private int m_type;
    /// <summary>
    /// In-memory copy of the summary file, with the fields num, unread_num and read_max_id; it is
    /// saved back after every change to the counts.
    /// </summary>
    public JSONObject m_index_json_obj;
    /// <summary>
    /// Per-mail index objects in load order, sorted by id on load; new mails are appended at the
    /// end.
    /// </summary>
    public List<JSONObject> m_index_json_mail;
    /// <summary>
    /// Maps a mail id (boxed long) to its position in m_index_json_mail; every lookup by id goes
    /// through this table first.
    /// </summary>
    public Hashtable m_id_to_index;
    /// <summary>
    /// Folder for this store, ending in a slash, so file names can be appended directly.
    /// </summary>
    string m_data_path;
    public MailStream(int type)
    {
        // Only the shared UserData root is created here; the per-user, per-server, per-type folder
        // is created later by InitDir inside LoadIndex.
        string data_path = Util.GetPersistentDataPath() + "UserData/";
        if (!Directory.Exists(data_path))
        {
            CFileUtil.CreateDirectory(data_path);
        }

        // The table must exist before LoadIndex runs, because LoadIndex clears and fills it.
        m_id_to_index = new Hashtable();
        m_type = type;
        // The path depends on UserData holding the right user and server ids when the object is
        // built; for example, type 0 ends in UserData/<user id>/<server id>/0/.
        m_data_path = data_path + UserData.GetUserId() + "/" + UserData.GetServerId() + "/" + m_type + "/";
        LoadIndex();
    }

    /// <summary> 重新整理ID_TO_INDEX对照表 </summary>
    public void ReloadIdToIndex()
    {
        // Rebuilds the whole table from the list; with duplicate ids the later position replaces
        // the earlier one, so each id maps to exactly one position.
        m_id_to_index.Clear();
        for (int i = 0; i < m_index_json_mail.Count; i++)
        {
            JSONObject json_obj = m_index_json_mail[i];

            long id = json_obj["id"].l;
            if (m_id_to_index.ContainsKey(id))
            {
                m_id_to_index.Remove(id);
            }

            m_id_to_index.Add(id, i);
        }
    }

    /// <summary>
    /// The order matters. The folder must exist before CheckMailFileSystem looks at it, and the
    /// summary must be loaded before ReadIndexJsonMailList corrects its counts. Sorting must happen
    /// before ReloadIdToIndex, or the recorded positions would not match the final list. It always
    /// returns 0.
    /// </summary>
    int LoadIndex()
    {
        InitDir();
        CheckMailFileSystem();

        m_id_to_index.Clear();
        // After CheckMailFileSystem the summary file exists and holds at least num, unread_num and
        // read_max_id, so the later GetNum and GetUnreadNum calls find their fields.
        string index_data = CFileUtil.LoadFile(IndexFileName());
        m_index_json_obj = new JSONObject(index_data);
        m_index_json_mail = new List<JSONObject>();

        ReadIndexJsonMailList();
        // Ascending by id, so position 0 holds the lowest id after a load; Write relies on
        // position 0 when it trims the store.
        m_index_json_mail.Sort(SortById);

        ReloadIdToIndex();
        return 0;
    }

    /// <summary> 排序用 </summary>
    public static int SortById(JSONObject json1, JSONObject json2)
    {
        // Compares the numeric ids; for example, ids 7 and 12 give -1, so 7 sorts first.
        long v1 = json1["id"].l;
        long v2 = json2["id"].l;

        return v1.CompareTo(v2);
    }

    /// <summary> 保证本地数据的完整性 </summary>
    void CheckMailFileSystem(bool force_init = false)
    {
        // There are three outcomes. An existing, complete summary is kept as it is. An existing
        // but empty or incomplete summary is deleted and recreated with zero counts. A missing
        // summary, or force_init, removes the whole store folder with all mail files and starts
        // fresh.
        FileInfo myFile = new FileInfo(IndexFileName());

        // 没有...后续请求会自己创建
        // 容错 上述逻辑的主文件已经创建 迁移的时候数据已经处理过了 这里就是为了容错
        if (myFile.Exists && !force_init)
        {
            bool bError = false;
            string read_data = CFileUtil.LoadFile(IndexFileName());
            // An empty or whitespace-only file counts as broken, the same as a file missing any of
            // the three required fields.
            if (read_data == null || read_data.Trim() == string.Empty)
            {
                bError = true;
            }
            else
            {
                JSONObject read_json_obj = new JSONObject(read_data);

                // 为了兼容上个版本下载a0.25(V322)
                if (read_json_obj["num"] == null ||
                    read_json_obj["unread_num"] == null ||
                    read_json_obj["read_max_id"] == null)
                {
                    bError = true;
                }
            }

            if (bError)
            {
                // Only the summary is reset here; the per-mail files stay, and the later rescan in
                // ReadIndexJsonMailList recounts num and unread_num from them.
                File.Delete(IndexFileName());
                CreateIndex();
            }
        }
        else
        {
            DirectoryInfo diskView = new DirectoryInfo(DataPath());
            if (diskView.Exists)
            {
                // Deletes recursively, so any mail data and index files without a summary are
                // discarded along with it.
                diskView.Delete(true);
            }

            InitDir();
            CreateIndex();
        }
    }

    /// <summary>
    /// Removes a mail's index and data files together so no data file is left behind without an
    /// index; a file that does not exist is skipped.
    /// </summary>
    private void DeleteFileWhileIndexError(string indexPath, string mailPath)
    {
        FileInfo indexInfo = new FileInfo(indexPath);
        FileInfo mailInfo = new FileInfo(mailPath);

        if (indexInfo.Exists)
        {
            File.Delete(indexPath);
        }

        if (mailInfo.Exists)
        {
            File.Delete(mailPath);
        }
    }

    //获取邮件索引数据
    public void ReadIndexJsonMailList()
    {
        DirectoryInfo direction = new DirectoryInfo(DataPath());
        FileInfo[] files = direction.GetFiles();
        int pNum = 0;
        int uNum = 0;
        long max_id = 0;

        for (int j = 0; j < files.Length; j++)
        {
            // Matches only per-mail index files such as 0_index_42.json. The summary file
            // 0_index.json lacks the underscore after index, so it never matches.
            if (files[j].FullName.StartsWith(DataPath() + m_type + "_index_"))
            {
                string path_all = files[j].FullName;
                string indexData = CFileUtil.LoadFile(path_all);
                string fileName = files[j].Name;
                // The id comes from the file name, not the file content; for example, type 0 and
                // 0_index_42.json give 42. A name whose middle part is not a number makes
                // long.Parse throw.
                long itemID = long.Parse(fileName.Replace(m_type + "_index_", string.Empty).Replace(".json", string.Empty));
                string indexSubPath = IndexSubFileName(itemID);
                string mailPath = MailFileName(itemID);

                // An empty index file means the mail cannot be listed, so both its index and data
                // files are removed and the scan goes on.
                if (indexData == null || indexData.Trim() == string.Empty)
                {
                    DeleteFileWhileIndexError(indexSubPath, mailPath);
                    continue;
                }

                JSONObject json_obj = new JSONObject(indexData); ;
                // An index without id or has_read is treated the same way, because every other
                // method reads these two fields without checking.
                if (json_obj["id"] == null || json_obj["has_read"] == null)
                {
                    DeleteFileWhileIndexError(indexSubPath, mailPath);
                    continue;
                }

                bool hadRead = json_obj["has_read"].b;


                if (hadRead == false)
                {
                    uNum++;
                }

                pNum++;

                // Tracks the largest id found on disk; it is used below to raise read_max_id.
                max_id = max_id <= itemID ? itemID : max_id;
                m_index_json_mail.Add(json_obj);
            }
        }

        // 为了兼容上个版本下载a0.25(V322)
        // a0.34的时候发现num,unread_num比mail少导致邮件一致刷新
        if (GetNum() != pNum || GetUnreadNum() != uNum)
        {
            // The counts are rebuilt from the files actually found. For example, a summary saying
            // num 5 and unread 2 while the folder holds 4 valid entries, 1 unread, is rewritten to
            // 4 and 1.
            m_index_json_obj.SetField("num", new JSONObject(pNum));
            m_index_json_obj.SetField("unread_num", new JSONObject(uNum));
        }

        // A missing or null read_max_id takes the largest id on disk. An existing one is only
        // raised, never lowered: with a stored 50 and files up to 42 it stays 50.
        if (m_index_json_obj["read_max_id"] == null || m_index_json_obj["read_max_id"].type == JSONObject.Type.NULL)
        {
            m_index_json_obj.AddField("read_max_id", new JSONObject(max_id));
        }
        else
        {
            long exist_read_max_id = m_index_json_obj["read_max_id"].l;
            exist_read_max_id = exist_read_max_id <= max_id ? max_id : exist_read_max_id;
            m_index_json_obj.SetField("read_max_id", new JSONObject(exist_read_max_id));
        }

        // The corrected summary is written back at once, so the file and m_index_json_obj agree
        // after loading.
        CFileUtil.SaveFile(IndexFileName(), m_index_json_obj.ToString());
    }

    // 以下都基于index.json
    
    public int GetNum()
    {
        // Reads the number field and truncates it to int; the field is assumed present, which
        // CheckMailFileSystem ensures on load.
        return (int)m_index_json_obj["num"].n;
    }

    public int GetUnreadNum()
    {
        return (int)m_index_json_obj["unread_num"].n;
    }

    // 已读
    public bool HasRead(long id)
    {
        bool ret = false;

        // An unknown id gives false, the same answer as an unread mail.
        if (m_id_to_index.ContainsKey(id))
        {
            int val = (int)m_id_to_index[id];
            ret = m_index_json_mail[val]["has_read"].b;
        }

        return ret;
    }

    /// <summary> 邮件标记为已读 </summary>
    public int MarkAsRead(long id)
    {
        // Unknown or already-read ids do nothing, so repeated calls never lower unread_num twice
        // for the same mail.
        if (m_id_to_index.ContainsKey(id))
        {
            if (!HasRead(id))
            {
                int val = (int)m_id_to_index[id];
                // Changes the object in place; the same object is written to the mail's index file
                // below.
                m_index_json_mail[val].SetField("has_read", new JSONObject(true));
                // Lowers unread_num in the summary, with a floor of 0 in IncreaseUnreadNum.
                IncreaseUnreadNum(-1);

                // Both files are saved on every single mark, so a batch of n ids writes 2n files.
                CFileUtil.SaveFile(IndexFileName(), m_index_json_obj.ToString());

                JSONObject json_obj = m_index_json_mail[val];
                CFileUtil.SaveFile(IndexSubFileName(id), json_obj.ToString());
            }
        }

        return 0;
    }

    /// <summary> 批量标记为已读 </summary>
    public int MarkAsRead(List<long> id_list)
    {
        // Each id goes through the single-id overload, so unknown and already-read ids are skipped
        // one by one.
        for (int i = 0; i < id_list.Count; i++)
        {
            Debuger.Log("mark mail as readed,id=" + id_list[i]);
            MarkAsRead(id_list[i]);
        }

        return 0;
    }

    /// <summary> 全部标记为已读 </summary>
    public int MarkAllAsRead()
    {
        List<long> id_list = new List<long>();

        // The ids are copied into a list first, because MarkAsRead does not change m_id_to_index
        // while it runs.
        foreach (DictionaryEntry de in m_id_to_index)
        {
            // The keys are boxed longs, so this round-trip through text gives the same value back.
            long id = long.Parse(de.Key.ToString());
            id_list.Add(id);
        }

        MarkAsRead(id_list);

        return 0;
    }

    ///  删除所有邮件
    public int Clear()
    {
        // The previous read_max_id is read from disk before the folder is deleted, so it carries
        // into the new empty summary.
        int readedMaxId = GetReadMaxId();

		DirectoryInfo direction = new DirectoryInfo(DataPath());
        if (direction.Exists)
            Directory.Delete(DataPath(), true);

        // The in-memory list and table are emptied along with the files, which keeps all three in
        // agreement.
        m_index_json_mail.Clear();
        m_id_to_index.Clear();

        InitDir();
        // The new summary starts with num and unread_num at 0 but keeps the old read_max_id.
        CreateIndex(readedMaxId);
        return 0;
    }

    /// <summary>  删除邮件 同时需要删除index </summary>
    public int Delete(long id)
    {
        // An unknown id only logs a warning; the counts and files are left as they are.
        if (m_id_to_index.ContainsKey(id))
        {
            // The count is lowered before the entry is removed, because HasRead below still needs
            // the entry to decide whether unread_num drops too.
            IncreaseNum(-1);

            //未读
            if (!HasRead(id))
            {
                IncreaseUnreadNum(-1);
            }

            int val = (int)m_id_to_index[id];
            // Removing the list entry moves every later entry down one place; the Rebuild call
            // below brings the table back in line.
            m_index_json_mail.RemoveAt(val);

            // This is the same position as val, kept for Rebuild after the table entry for id is
            // removed.
            int deleteIndex = (int)m_id_to_index[id];
            m_id_to_index.Remove(id);
            
            string mailfile = MailFileName(id);
            FileInfo file = new FileInfo(mailfile);
            string indexfile = IndexSubFileName(id);
            FileInfo indexinfo = new FileInfo(indexfile);

            if (file.Exists)
            {
                File.Delete(MailFileName(id));
            }
                
            if (indexinfo.Exists)
            {
                File.Delete(IndexSubFileName(id));
            }
                
            // The summary is saved before the table is renumbered; the saved file holds only the
            // counts, so the order does not change it.
            CFileUtil.SaveFile(IndexFileName(), m_index_json_obj.ToString());
            Rebuild(deleteIndex);

        }
        else
        {
            Debuger.LogWarning("invalid mail id=" + id);
        }

        return 0;
    }

    /// <summary>
    /// Lowers by one every stored position greater than val. For example, ids 10, 20 and 30 at
    /// positions 0, 1 and 2: after deleting 20 at position 1, 30 moves from 2 to 1 and 10 stays at
    /// 0. The changes are gathered in a separate table first, because a Hashtable cannot be changed
    /// while it is being enumerated.
    /// </summary>
    void Rebuild(int val)
    {
        Hashtable tempHash = new Hashtable();

        foreach (DictionaryEntry de in m_id_to_index)
        {
            long id = (long)de.Key;
            int mailNum = (int)de.Value;
            if (mailNum > val)
            {
                mailNum = mailNum - 1;

                if (tempHash.ContainsKey(id))
                {
                    tempHash.Remove(id);
                }
                tempHash.Add(id, mailNum);
            }
        }

        foreach (DictionaryEntry de in tempHash)
        {
            long id = (long)de.Key;
            int mailNum = (int)de.Value;

            if (m_id_to_index.ContainsKey(id))
            {
                m_id_to_index.Remove(id);
            }
            m_id_to_index.Add(id, mailNum);

        }
    }


    /// <summary>  批量删除邮件 同时需要删除index </summary>
    public int Delete(List<long> id_list)
    {
        // Each id is deleted on its own, so positions are renumbered after every step; unknown ids
        // only log a warning.
        for (int i = 0; i < id_list.Count; i++)
        {
            Delete(id_list[i]);
        }

        return 0;
    }

    /// <summary> 按索引读取 </summary>
    public JSONObject ReadByIndex(int index)
    {
        // Returns null past the end of the list. A mail whose data file is missing, empty or fails
        // to parse is deleted from the store before null is returned. This shifts every later
        // position down by one, which matters to callers that loop over positions.
        if (index >= m_index_json_mail.Count)
        {
            return null;
        }

        long id = m_index_json_mail[index]["id"].l;

        JSONObject ret = null;
        try
        {
            // Any exception while reading or parsing is swallowed and ends up as null, which
            // triggers the delete below.
            ret = Read(id);
        }
        catch
        {

        }
        
        //遇到异常的时候，删除index+mail.json文件,重新请求
        if (ret == null)
        {
            Delete(id);
        }
        return ret;
    }

    /// <summary> 删除索引 </summary>
    public void DeleteByIndex(int index)
    {
        // The position is turned into an id first, because Delete works by id and renumbers the
        // table afterwards.
        long id = m_index_json_mail[index]["id"].l;
        Delete(id);
    }

    /// <summary> 按索引读取 </summary>
    public JSONObject ReadIndexFileByIndex(int index)
    {
        // Returns only the stored index object with id, has_read and any extra fields; the mail
        // body file is not opened.
        if (index >= m_index_json_mail.Count)
        {
            return null;
        }

        return m_index_json_mail[index];
    }

    /// <summary> 读取邮件 </summary>
    public JSONObject Read(long id)
    {
        JSONObject json_obj = null;

        // Returns null for an unknown id, a missing data file, or an empty or whitespace-only data
        // file.
        if (m_id_to_index.ContainsKey(id))
        {
            string mailfile = MailFileName(id);
            FileInfo file = new FileInfo(mailfile);
            if (file.Exists)
            {
                string read_data = CFileUtil.LoadFile(mailfile);
                if (read_data != null && read_data.Trim() != string.Empty)
                {
                    json_obj = new JSONObject(read_data);
                }
            }
                
        }
        else
        {
            Debuger.LogWarning("invalid mail id=" + id);
        }

        return json_obj;
    }

    /// <summary> 写入邮件 </summary>
    public int Write(long id, JSONObject json_obj, Hashtable map = null)
    {
        // An id already in the store is ignored and returns 0 without touching the counts or
        // files.
        if (m_id_to_index.ContainsKey(id))
        {
            return 0;
        }

        // Makes room before adding: while the store holds MAX_MAIL_NUM or more mails, the entry at
        // position 0 is deleted. After a load that entry has the lowest id.
        while (m_id_to_index.Count >= Const.MAX_MAIL_NUM)
        {
            Delete(m_index_json_mail[0]["id"].l);
        }

        IncreaseNum(1);

        // The new mail goes at the end of the list, so its position is the current count.
        int num = m_index_json_mail.Count;
        m_id_to_index.Add(id, num);

        JSONObject index_json_obj = new JSONObject(JSONObject.Type.OBJECT);
        index_json_obj.AddField("id", new JSONObject(id));
        bool has_read = false;
        // 如果拉战报 因为协议返回的把已读和未读放到一起了 所以无需做判断
        if (m_type == 1)
        {
            has_read = true;
        }
        else       // 读取是在客户端
        {
            IncreaseUnreadNum(1);
        }

        
        index_json_obj.AddField("has_read", new JSONObject(has_read));
        // Records the current client version in the index, formatted with one decimal place.
        index_json_obj.AddField("version", JSONObject.StringJson(Const.CLIENT_VERSION.ToString("0.0")));   // version : "0.0"

        // Extra key/value pairs are stored as strings in the mail's index object, next to id,
        // has_read and version.
        if (map != null)
        {
            foreach (DictionaryEntry de in map)
            {
                index_json_obj.AddField(de.Key.ToString(), JSONObject.StringJson(de.Value.ToString()));
            }
        }

        // After this step the files are saved in a fixed order: the mail's index, the summary, the
        // mail data, then UpdateReadMaxId. UpdateReadMaxId reloads the summary from disk and
        // replaces m_index_json_obj with it. For that reason the summary must be saved first, or
        // the new num and unread_num would be lost.
        m_index_json_mail.Add(index_json_obj);

        // 写 index
        CFileUtil.SaveFile(IndexSubFileName(id), index_json_obj.ToString());

        // 写 index.json
        CFileUtil.SaveFile(IndexFileName(), m_index_json_obj.ToString());

        // 写 data
        CFileUtil.SaveFile(MailFileName(id), json_obj.ToString());

        //update readed_max_id in index.json
        UpdateReadMaxId(id);

        return 0;
    }
    /// <summary> 根据索引获得ID </summary>
    public long IndexToId(int index)
    {
        // Returns -1 when the position is past the end of the list.
        long id = -1;

        if (m_index_json_mail.Count > index)
        { 
            id = m_index_json_mail[index]["id"].l;
        }

        return id;
    }

    private void IncreaseNum(int diff_value)
    {
        // Keeps num at zero or above. For example, num 0 with diff -1 stays 0, while num 3 with
        // diff -1 becomes 2.
        int num = (int)m_index_json_obj["num"].n;
        if (num + diff_value < 0)
        {
            num = 0;
        }
        else
        {
            num += diff_value;
        }


        m_index_json_obj.SetField("num", new JSONObject(num));
    }

    private void IncreaseUnreadNum(int diff_value)
    {
        // Has the same floor at zero as IncreaseNum, applied to unread_num.
        int un = (int)m_index_json_obj["unread_num"].n;
        if (un + diff_value < 0)
        {
            un = 0;
        }
        else
        {
            un += diff_value;
        }
        
        m_index_json_obj.SetField("unread_num", new JSONObject(un));
    }

    string IndexFileName()
    {
        // The summary file is named <type>_index.json, for example 0_index.json.
        string file_name = DataPath() + m_type + "_index.json";
        return file_name;
    }

    public string DataPath()
    {
        return m_data_path;
    }

    string IndexSubFileName(long id)
    {
        // The per-mail index file is named <type>_index_<id>.json, the pattern
        // ReadIndexJsonMailList scans for.
        string file_name = DataPath() + m_type + "_index_" + id + ".json";
        return file_name;
    }

    /// <summary> 创建目录 </summary>
    public void InitDir()
    {
        // Creates the store folder, along with any missing parent folders, if it is not already
        // there.
        DirectoryInfo direction = new DirectoryInfo(DataPath());
        if (!direction.Exists)
	    {
            direction.Create();
	    }
    }

    string MailFileName(long id)
    {
        // The mail body file is named <type>_<id>.json; it does not start with the index prefix,
        // so scans skip it.
        string file_name = DataPath() + m_type + "_" + id + ".json";
        return file_name;
    }

    /// <summary> 获得最大的文件编号 </summary>
    int GetMaxFileId()
    {
        // Scans the same index files as ReadIndexJsonMailList but parses the ids as int, returning
        // 0 when the folder is missing or has no index files.
        int max_id = 0;

        DirectoryInfo direction = new DirectoryInfo(DataPath());
        if (!direction.Exists)
        {
            return 0;
        }

        FileInfo[] files = direction.GetFiles();
        for (int j = 0; j < files.Length; j++)
        {
            if (files[j].FullName.StartsWith(DataPath() + m_type + "_index_"))
            {
                string fileName = files[j].Name;
                string itemIDText = fileName.Replace(m_type + "_index_", string.Empty).Replace(".json", string.Empty);
                int itemID = int.Parse(itemIDText);
                max_id = max_id >= itemID ? max_id : itemID;
            }
        }

        return max_id;
    }

    /// 创建邮件索引 index.json
    int CreateIndex(int max_id = 0)
    {
        // Replaces the in-memory summary and overwrites the file with zero counts; max_id becomes
        // the starting read_max_id.
        string file_name = IndexFileName();

        m_index_json_obj = new JSONObject(JSONObject.Type.OBJECT);
        m_index_json_obj.AddField("num", 0);
        m_index_json_obj.AddField("unread_num", 0);
        m_index_json_obj.AddField("read_max_id", max_id);

        CFileUtil.SaveFile(file_name, m_index_json_obj.ToString());

        return 0;
    }

    public int GetReadMaxId()
    {
        string file_name = IndexFileName();
        // Reads the value from disk rather than from memory; a missing file or a missing or null
        // field gives 0.
        if (!File.Exists(file_name))
        {
            return 0;
        }

        string text = CFileUtil.LoadFile(file_name);
        JSONObject json_obj = new JSONObject(text);
        if (json_obj["read_max_id"] == null || json_obj["read_max_id"].type == JSONObject.Type.NULL)
        {
            return 0;
        }

        // The number field is truncated to int.
        int max = (int)json_obj["read_max_id"].n;

        return max;
    }

    /// <summary>
    /// 循环队列将保证mail_id唯一，所以此处只能保存本次读取的最大id
    /// </summary>
    /// <param name="cur_max_id">Current max id.</param>
    void UpdateReadMaxId(long cur_max_id)
    {
        // Negative ids are ignored, as is a missing summary file.
        if (cur_max_id < 0)
        {
            return;
        }

        string file_name = IndexFileName();
        
        if (!File.Exists(file_name))
        {
            return;
        }

        string text = CFileUtil.LoadFile(file_name);
        // The summary is read fresh from disk, so it reflects whatever Write saved just before
        // this call.
        JSONObject json_obj = new JSONObject(text);

        if (json_obj["read_max_id"] == null || json_obj["read_max_id"].type == JSONObject.Type.NULL)
        {
            json_obj.AddField("read_max_id", new JSONObject(cur_max_id));
        }
        else
        {
            //判断并修正read_max_id
            long exist_read_max_id = json_obj["read_max_id"].l;
            // The value is only ever raised; for example, stored 50 with cur_max_id 42 stays 50,
            // while cur_max_id 60 gives 60.
            exist_read_max_id = exist_read_max_id <= cur_max_id ? cur_max_id : exist_read_max_id;
            json_obj.SetField("read_max_id", new JSONObject(exist_read_max_id));
        }
        // The object loaded from disk replaces the in-memory summary, so both hold the same
        // read_max_id.
        m_index_json_obj = json_obj;
        CFileUtil.SaveFile(file_name, json_obj.ToString());
    }
}
