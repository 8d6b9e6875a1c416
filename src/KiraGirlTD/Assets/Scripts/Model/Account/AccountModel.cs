/*
 * Keeps static account flags and builds the network requests for account actions. Login status and
 * rid are read from tables that DataManager holds under fixed names. Each Request method only
 * packages an MdNetParam against Const.s_account_url with the action name. The values are placed
 * in positional slots key0 to key4, so the slot a value goes in matters. Every builder except
 * RequestAutoLogin hashes a passed-in password with AccountUtil.GetPasswordMD5 before adding it as
 * key1.
 */
using System.Collections.Generic;

public class AccountModel
{
  private static bool m_is_new_game = false;
  private static bool is_relaod;

  /// <summary>
  /// Counted in seconds, so 24 * 3600 gives 86400. The shown code only reads it, through
  /// AccountRegistOverdueTime.
  /// </summary>
  private static long m_regist_overdue_time = 24 * 3600;//初始化24小时

  public static int AccountLoginStatus
  {
    // Parsed again from the op_account_status table on every read, not cached.
    get { return ParseAccountLoginStatus(); }
  }

  public static long AccountRegistOverdueTime { get { return m_regist_overdue_time; } }

  public static bool AccountNewGame
  {
    get { return m_is_new_game; }
    set { m_is_new_game = value; }
  }

  public static bool AccountReload
  {
    get { return is_relaod; }
    set { is_relaod = value; }
  }


  /// <summary>
  /// Resets the new-game flag to false and sets the reload flag to true.
  /// </summary>
  public static void Init()
  {
    AccountNewGame = false;
    AccountReload = true;
  }

  /// <summary>
  /// Looks entries up by keys 0 to Count-1, so it expects the dictionary keys to run without gaps
  /// from 0. For example, three accounts give ids 0, 1, 2 with display numbers 1, 2, 3, each
  /// described by its account name.
  /// </summary>
  public static List<MultiDeviceBrief> GetMultiDeviceBriefList()
  {
    Dictionary<int, DocmBaseData.Account> account_dict = DocmData.GetAccountDict();
    List<MultiDeviceBrief> brief_list = new List<MultiDeviceBrief>();
    for (int i = 0; i < account_dict.Count; i++)
    {
      MultiDeviceBrief brief = default(MultiDeviceBrief);
      brief.m_id = i;
      brief.m_num = i + 1;
      brief.m_num_icon = string.Empty;
      brief.desc = account_dict[i].name;
      brief_list.Add(brief);
    }
    return brief_list;
  }

  public static AccountInfo GetAccountInfo()
  {
    AccountInfo account_info = default(AccountInfo);
    PlayerDetail player_detail = PlayerModel.GetSelfPlayerDetail();
    account_info.m_player_name = player_detail.m_user_name;
    account_info.m_player_level = player_detail.m_level;
    account_info.m_player_mail = AccountUtil.AccountMail;

    return account_info;
  }



  /// <summary>
  /// Returns an empty string when the account_user_node table or its data is absent; otherwise
  /// returns the rid field's string.
  /// </summary>
  public static string ParseAccountRid()
  {
    DataTable table = DataManager.GetTable("account_user_node");
    if (table != null && table.m_data != null)
    {
      JSONObject data = table.m_data;
      return data["rid"].str;
    }

    return string.Empty;
  }


  /// <summary>
  /// Falls back to 0 when the table, its data or the status field is missing; otherwise the stored
  /// long is cast to int.
  /// </summary>
  static int ParseAccountLoginStatus()
  {
    DataTable table = DataManager.GetTable("op_account_status");
    if (table != null && table.m_data != null)
    {
      JSONObject data = table.m_data;
      if (data.HasField("status"))
      {
        return (int)data["status"].l;
      }

    }

    return 0;
  }


  /// <summary>
  /// Sends the stored mail and password as they are; RequestLogin, by contrast, hashes a given
  /// password first.
  /// </summary>
  public static MdNetParam RequestAutoLogin()
  {
    MdNetParam DataParam = new MdNetParam(Const.s_account_url, "login", 24, false, false, false, false, false);
    string email = AccountUtil.AccountMail;
    string password = AccountUtil.AccountPassword;
    DataParam.AddParam("key0", email);
    DataParam.AddParam("key1", password);
    DataParam.AddParam("key2", string.Empty);
    DataParam.AddParam("key3", Const.ACCOUNT_LOGIN_PLATFROM);
    return DataParam;
  }

  public static MdNetParam RequestLogin(string email, string password)
  {
    MdNetParam DataParam = new MdNetParam(Const.s_account_url, "login", 24, false, false, false, false, false);
    // The hash replaces the argument, so key1 carries the digest rather than the typed text.
    password = AccountUtil.GetPasswordMD5(password);

    DataParam.AddParam("key0", email);
    DataParam.AddParam("key1", password);
    DataParam.AddParam("key2", string.Empty);
    DataParam.AddParam("key3", Const.ACCOUNT_LOGIN_PLATFROM);
    return DataParam;
  }

  public static MdNetParam RequestRegist(string email, string password)
  {
    MdNetParam DataParam = new MdNetParam(Const.s_account_url, "register", 24, false, false, false, false, false);
    password = AccountUtil.GetPasswordMD5(password);

    DataParam.AddParam("key0", email);
    DataParam.AddParam("key1", password);
    DataParam.AddParam("key2", string.Empty);
    // Registration puts the account type in key3, which moves the platform to key4 instead of key3
    // as in login.
    DataParam.AddParam("key3", Const.ACCOUNT_TYPE);
    DataParam.AddParam("key4", Const.ACCOUNT_LOGIN_PLATFROM);
    return DataParam;
  }

  public static MdNetParam RequestForgetPassword(string email)
  {
    MdNetParam DataParam = new MdNetParam(Const.s_account_url, "forget_passwd", 24, false, false, false, false, false);
    DataParam.AddParam("key0", email);
    return DataParam;
  }

  public static MdNetParam RequestChangePassword()
  {
    // Only the stored mail is sent; no new password is included in this request.
    MdNetParam DataParam = new MdNetParam(Const.s_account_url, "change_passwd", 24, false, false, false, false, false);
    string email = AccountUtil.AccountMail;
    DataParam.AddParam("key0", email);

    return DataParam;
  }

  public static MdNetParam RequestAccountStatus()
  {
    // Carries no keys; only the action name identifies the request.
    MdNetParam DataParam = new MdNetParam(Const.s_account_url, "check_account_status", 24, false, false, false, false, false);
    return DataParam;
  }

  public static MdNetParam RequestBindingProductCheck(string email,string password)
  {
      // Uses the same key layout as RequestBindingProduct; only the action name differs.
      MdNetParam DataParam = new MdNetParam(Const.s_account_url, "binding_product_check", 24, false, false, false, false, false);
      password = AccountUtil.GetPasswordMD5(password);
      DataParam.AddParam("key0", email);
      DataParam.AddParam("key1", password);
      DataParam.AddParam("key2", string.Empty);
      return DataParam;
  }

  public static MdNetParam RequestBindingProduct(string email, string password)
  {
      MdNetParam DataParam = new MdNetParam(Const.s_account_url, "binding_product", 24, false, false, false, false, false);
      password = AccountUtil.GetPasswordMD5(password);
      DataParam.AddParam("key0", email);
      DataParam.AddParam("key1", password);
      DataParam.AddParam("key2", string.Empty);
      return DataParam;
  }
}
