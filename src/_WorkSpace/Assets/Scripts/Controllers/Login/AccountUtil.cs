/*
 * Keeps the account's mail, password hash, rid and registration time as one encrypted string in
 * the ACCOUNT config field, and caches each decoded part in a static field. ModifyAccountField
 * joins the four parts in a fixed order with Util.AddParam, encrypts them with
 * ExternalLib.EncryptString and stores the result. The private getters decrypt that string, split
 * it with Util.GetParamList and pick fields 0 to 3 by position. The public properties fill their
 * cache lazily from those getters. ClearAccount empties both the caches and the stored fields, so
 * the next read decodes afresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// 账号相关的操作,用于存储账号所有的数据
/// </summary>
public class AccountUtil {
    /// <summary>
    /// The properties below fill these caches; an empty string or 0 counts as not loaded, so while
    /// no account is stored, every access re-reads and decrypts the config.
    /// </summary>
    private static string m_account_mail;
    private static string m_account_password;
    private static string m_rid;
    private static long m_regist_time;

    public static bool IsAccountReplace {
        get {
            return GetAccountReplace();
        }
    }

    public static string AccountMail {
        get {
            if( string.IsNullOrEmpty( m_account_mail ) ) {
                m_account_mail = GetAccountMail();
            }
            return m_account_mail;
        }
    }

    public static string AccountPassword {
        get {
            if( string.IsNullOrEmpty( m_account_password ) ) {
                m_account_password = GetAccountPassword();
            }
            return m_account_password;
        }
    }

    public static string AccountRid {
        get {
            if( string.IsNullOrEmpty( m_rid ) ) {
                m_rid = GetAccountRid();
            }
            return m_rid;
        }
    }

    public static long AccointRegistTime {
        get {
            if( m_regist_time <= 0 ) {
                m_regist_time = GetAccountRegistTime();
            }
            return m_regist_time;
        }
    }

    /// <summary>
    /// The Bugly exception handler is unregistered before ExportFunction.SafeExit runs, so it is
    /// already off during the exit.
    /// </summary>
    public static void Quit() {
        Debug.LogError( "Quit Game!" );
        // 关闭Bugly接口
        BuglyAgent._UnregisterExceptionHandler();
        ExportFunction.SafeExit();
    }

    /// <summary>
    /// 是否有账号的存在
    /// </summary>
    /// <returns></returns>
    public static bool HaveAccount() {
        // True only when the stored encrypted string is non-empty; ClearAccount writes an empty
        // string, so this is false after it.
        string secret_account = ConfigUtil.GetStringField( ConfigType.ACCOUNT );
        return !string.IsNullOrEmpty( secret_account );
    }

    #region 账号缓存操作
    // 删除account文件里的data内容
    public static void ClearAccount() {
        // The caches are reset first; otherwise the properties would keep returning the old
        // account's values after the stored field is emptied.
        m_account_mail = string.Empty;
        m_account_password = string.Empty;
        m_rid = string.Empty;
        m_regist_time = 0;
        ConfigUtil.ModifyField( ConfigType.ACCOUNT , new JSONObject( string.Empty ) );
        ConfigUtil.ModifyField( ConfigType.IS_ACCOUNT_REPLACE , new JSONObject( false ) );
    }

    public static void ReplaceAccount() {
        // Order matters: ClearAccount sets the replace flag to false, so it is set to true only
        // afterwards. ModifyAccountField also calls ClearAccount, so saving an account resets the
        // flag.
        ClearAccount();

        ModifyAccountReplaceField( true );
    }

    /// <summary>
    /// 修改account文件里内容
    /// </summary>
    /// <param name="mail"></param>
    /// <param name="password"></param>
    public static void ModifyAccountField( string mail , string password ) {
        ClearAccount();

        // Only the MD5 hex of the password is stored, so AccountPassword later returns this hash,
        // not the typed text.
        password = GetPasswordMD5( password );

        // The field order (mail, password hash, rid, game time) must match the indices 0 to 3 that
        // the private getters read; the registration time is stamped from TimerManager.GameTime()
        // when the account is saved.
        string temp = Util.AddParam( mail ) + Util.AddParam( password ) 
            + Util.AddParam( AccountModel.ParseAccountRid() ) + Util.AddParam( TimerManager.GameTime() );
        string secret_account = ExternalLib.EncryptString( temp );

        ConfigUtil.ModifyField( ConfigType.ACCOUNT , new JSONObject( secret_account ) );
    }

    public static string GetPasswordMD5(string password) {
        // The 16-byte hash becomes uppercase hex pairs joined by dashes through
        // BitConverter.ToString, like "AB-CD-..."; removing the dashes leaves 32 characters.
        byte[] temp_bytes = System.Text.Encoding.Default.GetBytes( password + "<PASSWORD_SALT>" );
        MD5 md5 = MD5.Create();
        byte[] result = md5.ComputeHash( temp_bytes );
        return BitConverter.ToString( result ).Replace( "-" , string.Empty );
    }

    private static void ModifyAccountReplaceField(bool is_account_change) {
        ConfigUtil.ModifyField( ConfigType.IS_ACCOUNT_REPLACE , new JSONObject( is_account_change ) );
    }

    private static bool GetAccountReplace() {
        return ConfigUtil.GetBoolField( ConfigType.IS_ACCOUNT_REPLACE );
    }

    private static string GetAccountMail() {
        string secret_account = ConfigUtil.GetStringField( ConfigType.ACCOUNT );
        string account = ExternalLib.DecryptString( secret_account );

        string mail = string.Empty;
        // Field 0 is the mail; a record with no fields, or a null field, gives string.Empty.
        List<string> temp_list = Util.GetParamList( account );
        if( temp_list.Count > 0 ) {
            mail = temp_list[0];
        }

        if( string.IsNullOrEmpty( mail ) ) {
            return string.Empty;
        }
        return mail;
    }

    private static string GetAccountPassword() {
        string secret_account = ConfigUtil.GetStringField( ConfigType.ACCOUNT );
        string account = ExternalLib.DecryptString( secret_account );

        string password = string.Empty;
        List<string> temp_list = Util.GetParamList( account );
        if( temp_list.Count > 1 ) {
            password = temp_list[1];
        }

        if( string.IsNullOrEmpty( password ) ) {
            return string.Empty;
        }
        return password;
    }

    private static string GetAccountRid() {
        string secret_account = ConfigUtil.GetStringField( ConfigType.ACCOUNT );
        string account = ExternalLib.DecryptString( secret_account );

        string rid = string.Empty;
        List<string> temp_list = Util.GetParamList( account );
        if( temp_list.Count > 2 ) {
            rid = temp_list[2];
        }

        if( string.IsNullOrEmpty( rid ) ) {
            return string.Empty;
        }
        return rid;
    }

    private static long GetAccountRegistTime() {
        string secret_account = ConfigUtil.GetStringField( ConfigType.ACCOUNT );
        string account = ExternalLib.DecryptString( secret_account );

        long regist_time = 0;
        List<string> temp_list = Util.GetParamList( account );
        if( temp_list.Count > 3 ) {
            // Field 3 is the game time at save. long.Parse throws FormatException if this field is
            // not an integer. A record with three or fewer fields gives 0, which the property
            // treats as not loaded.
            regist_time = long.Parse( temp_list[3] );
        }

        return regist_time;
    }
    #endregion
}
