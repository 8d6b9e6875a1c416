/*
 * Wraps a native encryption and compression library behind static methods that call into it only
 * when Const.WITH_ENCRYPT is set, or when a caller passes force. Otherwise each method copies its
 * input straight to its output and returns 0. Native results land either in buffers the caller
 * owns or, for URLs and the string helpers, in static buffers that every call shares, so a result
 * must be read before the next call of the same kind. Return codes from the native side are passed
 * through unchanged.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

public class ExternalLib
{
    const string DLL = "crypt_compress";
    /// <summary>
    /// Unmanaged buffers are allocated once for the life of the class and never freed here. Each is
    /// 4 * Const.GET_PARAM_LENGTH bytes, the same figure passed as both maximum lengths to
    /// encrypt_url.
    /// </summary>
    private static IntPtr s_out_url = Marshal.AllocHGlobal(4 * Const.GET_PARAM_LENGTH);
    private static IntPtr s_out_url_temp = Marshal.AllocHGlobal(4 * Const.GET_PARAM_LENGTH);
    /// <summary>
    /// Output and scratch builders are shared by EncryptString and DecryptString, and each call
    /// overwrites them.
    /// </summary>
    private static StringBuilder m_sb_out = new StringBuilder(Const.GET_PARAM_LENGTH);
    private static StringBuilder m_sb_tmp = new StringBuilder(Const.GET_PARAM_LENGTH);

    [DllImport(DLL)]
    static extern int tool_init();

    [DllImport(DLL)]
    static extern int encrypt_file(string pszInfile, string pszOutfile);
    [DllImport(DLL)]
    static extern int decrypt_file(string pszInfile, string pszOutfile);

    [DllImport(DLL)]
    static extern int encrypt_url(string pszIn, IntPtr pszOut, int dwMaxOutLen, IntPtr pszOut2, int dwMaxOutLen2);
    [DllImport(DLL)]
    static extern int decrypt_url(string pszIn, StringBuilder pszOut, int dwMaxOutLen);

    [DllImport(DLL)]
    static extern int encrypt_content(string pszIn, int udwInLen, StringBuilder pszOut, int udwMaxOutLen, StringBuilder ptmp, int dwTmpLen);
    /// <summary>
    /// Byte-array overload for raw data, chosen by DecryptContent(byte[]...); the string overload
    /// below marshals text through StringBuilders instead.
    /// </summary>
    [DllImport(DLL)]
    static extern int decrypt_content(byte[] pszIn, int udwInLen, byte[] pszOut, int udwMaxOutLen, byte[] ptmp, int dwTmpLen);

    [DllImport(DLL)]
    static extern int decrypt_content(string pszIn, int udwInLen, StringBuilder pszOut, int udwMaxOutLen, StringBuilder ptmp, int dwTmpLen);

    [DllImport(DLL)]
    static extern int unzip_content(byte[] pszIn, int udwInLen, byte[] pszOut, int udwMaxOutLen);

    [DllImport(DLL)]
    static extern int zip_content(string pszIn, int udwInLen, StringBuilder pszOut, int udwMaxOutLen);

    /// <summary>
    /// Returns the native init result, or 0 without touching the library when encryption is off.
    /// </summary>
    public static int EncryptInit()
    {
        if (Const.WITH_ENCRYPT)
        {
            return tool_init();
        }

        return 0;
    }

    public static int EncryptFile(string in_file, string out_file)
    {
        if (Const.WITH_ENCRYPT)
        {
            return encrypt_file(in_file, out_file);
        }

        return 0;
    }

    public static int DecryptFile(string in_file, string out_file)
    {
        if (Const.WITH_ENCRYPT)
        {
            return decrypt_file(in_file, out_file);
        }

        return 0;
    }

    public static int EncryptUrl(string in_url, ref string out_url)
    {
        int r = 0;
        if (Const.WITH_ENCRYPT)
        {
            r = encrypt_url(in_url, s_out_url, 4 * Const.GET_PARAM_LENGTH, s_out_url_temp, 4 * Const.GET_PARAM_LENGTH);
            // Only the first native output buffer is read back, as a null-terminated string. The
            // second buffer is handed to the native call but not read here.
            out_url = Marshal.PtrToStringAuto(s_out_url);
        }
        else
        {
            out_url = in_url;
        }
        return r;
    }

    public static int DecryptUrl(string in_url, StringBuilder out_url, int max_out_len)
    {
        if (Const.WITH_ENCRYPT)
        {
            return decrypt_url(in_url, out_url, max_out_len);
        }
        else
        {
            // Clearing first makes the fallback replace earlier contents instead of appending to
            // them.
            out_url.Length = 0;
            out_url.Append(in_url);
        }

        return 0;
    }

    public static int EncryptContent(string in_str, int in_len, StringBuilder out_str, int max_out_len, StringBuilder in_temp, int max_temp_len)
    {
        if (Const.WITH_ENCRYPT)
        {
            // Both builders are emptied before the native call so no text from an earlier call
            // remains in them.
            out_str.Length = 0;
            in_temp.Length = 0;
            return encrypt_content(in_str, in_len, out_str, max_out_len, in_temp, max_temp_len);
        }
        else
        {
            out_str.Length = 0;
            out_str.Append(in_str);
        }

        return 0;
    }

    public static int DecryptContent(byte[] in_str, int in_len, byte[] out_str, int max_out_len, byte[] in_temp, int max_temp_len, bool force = false)
    {
        if (Const.WITH_ENCRYPT || force)
        {
            return decrypt_content(in_str, in_len, out_str, max_out_len, in_temp, max_temp_len);
        }
        else
        {
            // The fallback copies in_len bytes and writes a 0 terminator at index in_len, so
            // out_str must hold at least in_len + 1 bytes; for example, 10 input bytes need an
            // 11-byte array. in_temp and max_out_len are ignored here.
            Array.Copy(in_str, out_str, in_len);
            out_str[in_len] = 0;
        }

        return 0;
    }

    public static int DecryptContent(string in_str, int in_len, StringBuilder out_str, int max_out_len, StringBuilder in_temp, int max_temp_len, bool force = false)
    {
        if (Const.WITH_ENCRYPT || force)
        {
            out_str.Length = 0;
            in_temp.Length = 0;
            return decrypt_content(in_str, in_len, out_str, max_out_len, in_temp, max_temp_len);
        }
        else
        {
            out_str.Length = 0;
            out_str.Append(in_str);
        }

        return 0;
    }

    public static int UnzipContent(byte[] in_str, int in_len, byte[] out_str, int max_out_len, bool force = false)
    {
        if (Const.WITH_ENCRYPT || force)
        {
            return unzip_content(in_str, in_len, out_str, max_out_len);
        }
        else
        {
            // Same rule as the decrypt fallback: out_str needs room for in_len bytes plus the
            // terminator.
            Array.Copy(in_str, out_str, in_len);
            out_str[in_len] = 0;
        }

        return 0;
    }

    public static int ZipContent(string in_str, int in_len, StringBuilder out_str, int max_out_len, bool force = false)
    {
        if (Const.WITH_ENCRYPT || force)
        {
            out_str.Length = 0;
            return zip_content(in_str, in_len, out_str, max_out_len);
        }
        else
        {
            out_str.Length = 0;
            out_str.Append(in_str);
        }

        return 0;
    }

    public static string EncryptString(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }

        StringBuilder str_tmp = new StringBuilder(str);
        // Raising Length pads each builder with null characters up to GET_PARAM_LENGTH, so the
        // buffers are that size before the native call writes into them.
        m_sb_out.Length = Const.GET_PARAM_LENGTH;
        m_sb_tmp.Length = Const.GET_PARAM_LENGTH;

        // The length passed is the UTF-16 character count of the input. The text returned is
        // whatever the native call left in the shared m_sb_out.
        int r = encrypt_content(str_tmp.ToString(), str_tmp.Length, m_sb_out, Const.GET_PARAM_LENGTH, m_sb_tmp, Const.GET_PARAM_LENGTH);
        UnityEngine.Debug.LogError(r);
        return m_sb_out.ToString();
    }

    public static string DecryptString(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }

        m_sb_out.Length = Const.GET_PARAM_LENGTH;
        m_sb_tmp.Length = Const.GET_PARAM_LENGTH;

        // str.Length is the character count handed to the native side, and the result is read from
        // the shared m_sb_out.
        int r = decrypt_content(str, str.Length, m_sb_out, Const.GET_PARAM_LENGTH, m_sb_tmp, Const.GET_PARAM_LENGTH);

        return m_sb_out.ToString();
    }
}
