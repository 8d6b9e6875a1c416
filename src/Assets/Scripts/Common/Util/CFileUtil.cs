/*
 * Wraps System.IO reads, writes, deletes and directory creation for local files, catching every
 * exception, logging it through Debug.LogError and returning an empty string, null or false, so
 * callers never see a throw. Writers first create a missing parent folder through
 * CreateParentDirectory. The Decrypt/Encrypt loaders and the saver do no transformation and pass
 * straight to the plain text methods. UnCompressBytes reads the first file entry of an in-memory
 * zip with SharpZipLib.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// Note : 文件读写
/// 本地资源文件（meta、lua、文本）都以明文保存，LoadDecryptString / LoadEncryptString 直接读取文本
/// </summary>
public class CFileUtil
{
    // 读取文本文件，文件不存在返回空串
    public static string LoadFile(string path)
    {
        try
        {
            // A missing file returns an empty string, the same as a failed read, so callers cannot
            // tell the two apart.
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            return File.ReadAllText(path, Encoding.UTF8);
        }
        catch (Exception e)
        {
            Debug.LogError("[CFileUtil] load file error: " + path + ", " + e.Message);
            return string.Empty;
        }
    }

    // 读取二进制文件，文件不存在返回null
    public static byte[] LoadFileBytes(string path)
    {
        try
        {
            if (!File.Exists(path))
            {
                return null;
            }
            return File.ReadAllBytes(path);
        }
        catch (Exception e)
        {
            Debug.LogError("[CFileUtil] load bytes error: " + path + ", " + e.Message);
            return null;
        }
    }

    public static byte[] LoadObject(string path)
    {
        return LoadFileBytes(path);
    }

    // 资源文本（明文）
    public static string LoadDecryptString(string path)
    {
        return LoadFile(path);
    }

    public static string LoadEncryptString(string path)
    {
        return LoadFile(path);
    }

    public static bool SaveDecryptString(string content, string path)
    {
        return SaveFile(path, content);
    }

    public static bool SaveFile(string path, string content)
    {
        try
        {
            CreateParentDirectory(path);
            // A null content writes an empty file; UTF8Encoding(false) writes no byte order mark,
            // and LoadFile reads UTF-8 with or without one.
            File.WriteAllText(path, content == null ? string.Empty : content, new UTF8Encoding(false));
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("[CFileUtil] save file error: " + path + ", " + e.Message);
            return false;
        }
    }

    public static bool SaveObject(byte[] data, string path)
    {
        // A null array goes on with size 0, which still creates or empties the file.
        return SaveObject(data, data == null ? 0 : data.Length, path);
    }

    public static bool SaveObject(byte[] data, int size, string path)
    {
        try
        {
            CreateParentDirectory(path);
            // FileMode.Create truncates an existing file before writing; a size larger than
            // data.Length makes Write throw after the file is already emptied, and false is
            // returned.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                if (data != null && size > 0)
                {
                    fs.Write(data, 0, size);
                }
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("[CFileUtil] save object error: " + path + ", " + e.Message);
            return false;
        }
    }

    public static bool DeleteFile(string path)
    {
        try
        {
            // A path that does not exist counts as success.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("[CFileUtil] delete file error: " + path + ", " + e.Message);
            return false;
        }
    }

    public static bool CreateDirectory(string path)
    {
        try
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("[CFileUtil] create directory error: " + path + ", " + e.Message);
            return false;
        }
    }

    // 解压zip数据（取第一个文件）
    public static bool UnCompressBytes(byte[] bytes, ref byte[] out_bytes)
    {
        try
        {
            using (ZipInputStream zip = new ZipInputStream(new MemoryStream(bytes)))
            {
                ZipEntry entry = zip.GetNextEntry();
                // Directory entries are skipped; only the first file entry is read and any later
                // entries are ignored.
                while (entry != null && entry.IsDirectory)
                {
                    entry = zip.GetNextEntry();
                }
                // out_bytes keeps its old value when the archive has no file entry or when
                // decoding throws.
                if (entry == null)
                {
                    return false;
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    // After GetNextEntry, reading the ZipInputStream yields only the current
                    // entry's uncompressed bytes, so the copy ends at that entry.
                    zip.CopyTo(ms);
                    out_bytes = ms.ToArray();
                }
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("[CFileUtil] uncompress error: " + e.Message);
            return false;
        }
    }

    private static void CreateParentDirectory(string path)
    {
        // A bare file name has no directory part, so nothing is created and the file lands in the
        // working directory.
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
    }
}
