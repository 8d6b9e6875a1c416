/*
 * Request parameters for the game's network protocols. The constructor chooses a service type and
 * whether the request goes over the socket, based on the target host, then hands everything to
 * Init. ToUrl builds the final address: the host, route segments when the host has the route
 * marker, then prefix= followed by the common parameters and the request's own key/value pairs.
 * That last part is either encrypted or appended as plain text. AddBasesParam is static, so any
 * caller can append the device, session and client fields without an instance.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;
/// @file MdNetParam.cs
/// @brief
/// 1.增加NetParam中请求包和返回包的参数结构
/// - 请求包的header信息格式
///  - cmd:      以路由表上的游戏逻辑/cmd=<游戏cmd>为准
///  - lrct:     1表示登录消息，其他状态都不影响串号过滤
///  - lg:       1表示已登录，其他表示未登录
///  - reqno:    串号, 客户端随机填数，客户端不处理，透传回去
///  - sn:       表示请求的序列号,4字节整数，每次请求这个数都要增加1
/// - 返回包的header信息格式
///  - rt          标记该条返回协议是否请求重新登录。这个标记+txt是配合工作的，如果是1，则txt为genServletAccount返回的对象
///  - reqcost     通常是客户端机器时间到svr反包
///  - svrcost     通常是请求串号->开始请求到收到svr回包的时间,毫秒
///  - quecost     通常是skynet服务框架里的，客户端请求到达svr时间->frontend包装到skynet集群
///  - totalcost   通常是,客户端请求到达goldsvr时间->goldsvr回包到达运营中心时间
///  - time        通常是，skynet集群->游戏逻辑的处理时间
///  - cmd         游戏逻辑/cmd，比如点兵动作，就是为letstroops
///  - version     返回包的结构版本，int64结构，高4位是主版本，中间24位是次版本，低36位是修订版本
/// 2.请求包和返回包的内部参数
/// 协议参数类实现，对于所有protocol都适用
public class MdNetParam : NetParam
{
    // 请求参数名
    public const string KEY0 = "key0";
    /// <summary>
    /// Parameter names, meant to be used with AddParam in the same way RequestMapSeeds uses the
    /// literal strings key0 and key1.
    /// </summary>
    public const string KEY1 = "key1";
    public const string KEY2 = "key2";
    public const string KEY3 = "key3";
    public const string KEY4 = "key4";
    public const string KEY5 = "key5";

    // 请求队列类型：否/是
    public enum NY
    {
        No = 0,
        Yes = 1,
    }

    /// <summary>
    /// Sent as rtype in every request built through AddBaseParam.
    /// </summary>
    public int refresh_type; //refresh button in mail pannel,you should put your code in your own SvrObj' new_mail code

    //目前所有协议都加密
    bool m_need_encryp = true;
    /// <summary>
    /// Written before the parameter string as &lt;prefix&gt;=; an empty or null prefix leaves that
    /// part out.
    /// </summary>
    string m_encryp_prefix = "request";

    #region Params

    /// <summary>
    /// Every branch except the last sets is_socket to true, whatever the caller passed; other hosts
    /// keep the caller's value and the default service type. Certain commands to the game server
    /// use a fixed service type, and login_get and operate_log do so only while the user id is 0.
    /// </summary>
    public MdNetParam(string host, string command = "", int request_type = 0
        , bool can_abandon = false
        , bool abandon_other = false
        , bool is_socket = false
        , bool abandon_other_by_command = false
        , bool local_data = false)
    {
        //router的协议分类 用于socket的解析路由
        if (host == Const.s_server_url)   // the game server
        {
            is_socket = true;
            if (command == "guide_finish")
            {
                m_service_type = 2009;  // 新手引导过程  明确是msg协议
            }
            else if (UserData.GetUserId() == 0 && command == "login_get")
            {
                //服务器数据要主动走USG，确保路由正确
                m_service_type = 2009;
            }
            else if (UserData.GetUserId() == 0 && command == "operate_log")
            {
                //服务器数据要主动走USG，确保路由正确
                m_service_type = 2009;
            }
        }
        else if (host == Const.m_rank_url)  //排行榜国家页面
        {
            is_socket = true;
            m_service_type = 2012;//排行榜
        }
        else if (host == Const.s_chat_url)
        {
            is_socket = true;
            m_service_type = 2010; //聊天
        }
        else if (host == Const.s_static_url)
        {
            // Static-data replies are marked as protobuf data as well as being routed to their
            // service type.
            m_is_pb_data = true;
            m_service_type = 2005; //查看静态数据led2.lua
            is_socket = true;
        }
        else if (host == Const.s_iap_url)
        {
            is_socket = true;
        }



        // All values, including the adjusted is_socket, reach the base class only here.
        Init(host, command, request_type, can_abandon, abandon_other, is_socket, abandon_other_by_command, local_data);
    }
    #endregion

    #region UrlReady
    //循环利用StringBuilder，提高速度
    private static StringBuilder m_url_builder = new StringBuilder(Const.GET_PARAM_LENGTH);
    /// <summary>
    /// This builder and the URL builder above are static and shared by every instance; each ToUrl
    /// call empties them by setting Length to 0, so calls must not run at the same time.
    /// </summary>
    private static StringBuilder m_encry_builder = new StringBuilder(Const.GET_PARAM_LENGTH);

    /// <summary>
    /// An empty host logs an error and returns an empty string. For an ordinary host the result
    /// looks like host?request=&lt;data&gt;, where &lt;data&gt; is the encrypted or plain parameter
    /// string.
    /// </summary>
    public override string ToUrl()
    {
        if (m_host == String.Empty)
        {
            Debuger.LogError("[MdNetParam error]: host empty.");
            return String.Empty;
        }

        //1 port
        m_url_builder.Length = 0;
        m_url_builder.Append(m_host);

        // 路由
        if (m_host.Contains(Const.s_route_flag))
        {
            // Route segments are added only when the host contains the route flag.
            AddRouterParam(m_url_builder);
        }

        // After route segments the last character is the command text, so a '?' is always added. A
        // host that already ends in '?' does not get a second one.
        if (m_url_builder[m_url_builder.Length - 1] != '?')
        {
            m_url_builder.Append('?');
        }

        if (!string.IsNullOrEmpty(m_encryp_prefix))
        {
            m_url_builder.Append(m_encryp_prefix);

            m_url_builder.Append('=');
        }



        //2 公共参数
        m_encry_builder.Length = 0;
        // The common parameters always come first and begin without '&'. Each request parameter
        // then adds its own '&'; values are URL-escaped but keys are not.
        AddBaseParam(m_encry_builder);

        //3 地址参数
        foreach (DictionaryEntry de in m_params)
        {
            m_encry_builder.Append('&');
            m_encry_builder.Append(de.Key);
            m_encry_builder.Append('=');
            m_encry_builder.Append(WWW.EscapeURL(de.Value.ToString()));
        }

        //4 签名
        if (Const.WITH_ENCRYPT && m_need_encryp)
        {
            // The plain parameter string is logged as a warning before encryption; only the
            // encrypted output is appended to the address.
            string encry_str = m_encry_builder.ToString();
            Debuger.LogWarning("[MdNetParam ToUrl]: \n" + encry_str);

            string encry_data = string.Empty;
            ExternalLib.EncryptUrl(encry_str, ref encry_data);

            m_url_builder.Append(encry_data);
        }
        else
        {
            // Without encryption the plain string is appended after the prefix, for example
            // lrct=10&reqno=...&key0=....
            m_url_builder.Append(m_encry_builder);
        }

        string full_url = m_url_builder.ToString();


        return full_url;
    }

    public void SetNeedEncryp(bool need_encryp)
    {
        m_need_encryp = need_encryp;
    }

    public void SetEncrypPrefix(string prefix)
    {
        m_encryp_prefix = prefix;
    }

    /// <summary>
    /// Adds route segments split by '/'. The sid segment falls back to MaintainModel.m_cur_sid
    /// while the server id is -1, matching AddBasesParam.
    /// </summary>
    public void AddRouterParam(StringBuilder builder)
    {
        builder.Append("platform=");
        builder.Append(Util.GetPlatform());
        builder.Append("/vs=");
        builder.Append(Const.CLIENT_VERSION.ToString("0.0"));
        builder.Append("/sid=");
        if (UserData.GetServerId() == -1)   // 注册建角/选服不走sid分区
        {
            builder.Append(MaintainModel.m_cur_sid);
        }
        else
        {
            builder.Append(UserData.GetServerId());
        }
        builder.Append("/cmd=");
        builder.Append(m_command);
    }

    /// <summary>
    /// reqno and sn both carry m_seq_num, and lrct is always sent as 10. pg and pp carry the
    /// current page and the fixed mail page size.
    /// </summary>
    public void AddBaseParam(StringBuilder builder)
    {
        builder.Append("lrct=");
        builder.Append("10");
        builder.Append("&reqno=");
        builder.Append(m_seq_num);
        builder.Append("&lg=");
        builder.Append(m_is_login);
        builder.Append("&sn=");
        builder.Append(m_seq_num);
        builder.Append("&pg=");
        builder.Append(m_cur_page);
        builder.Append("&pp=");
        builder.Append(Const.MAIL_NUM_PER_PAGE);
        builder.Append("&rtype=");
        builder.Append(refresh_type);
        AddBasesParam(builder);
        builder.Append("&command=");
        builder.Append(m_command);
    }

    /// <summary>
    /// Appends the device, client and session fields, each starting with '&amp;', so it can follow
    /// any earlier text.
    /// </summary>
    public static void AddBasesParam(StringBuilder builder)
    {
        builder.Append("&time=");
        // client time : 攻防时间 如手杖.游戏时间
        builder.Append(TimerManager.GameTime().ToString());
        builder.Append("&vs=");
        builder.Append(Const.CLIENT_VERSION.ToString("0.0"));
        builder.Append("&sy=");
        builder.Append(Util.GetOS());
        builder.Append("&dt=");
        builder.Append(Util.GetDevice());
        builder.Append("&did=");
        builder.Append(Util.GetDeviceId());
        builder.Append("&pid=");
        builder.Append(Const.APP_ID);
        builder.Append("&idfa=");
        builder.Append(Util.GetAdvertiseId());
        builder.Append("&sid=");
        // sid uses the current maintenance server while the user's server id is -1, otherwise the
        // user's own server id.
        if (UserData.GetServerId() == -1)   // 注册建角/选服不走sid分区
        {
            builder.Append(MaintainModel.m_cur_sid);
        }
        else
        {
            builder.Append(UserData.GetServerId());
        }
        builder.Append("&ksid=");
        builder.Append(UserData.GetKindomId());
        builder.Append("&uid=");
        builder.Append(UserData.GetUserId());

        // gid is sent only when game center support is switched on.
        if (Const.WITH_GAME_CENTER)
        {
            builder.Append("&gid=");
            builder.Append(CGameCenter.GetLocalUser());
        }
        builder.Append("&rid=");
        builder.Append(AccountUtil.AccountRid);
        builder.Append("&cidx=");
        builder.Append("0");
        builder.Append("&aid=");
        builder.Append(UserData.GetAllianceId());
        builder.Append("&lang=");
        builder.Append(ConfigUtil.GetIntField(ConfigType.LANGUAGE).ToString());
        builder.Append("&npc=");
        builder.Append("0");
        builder.Append("&sbox=");
        builder.Append(0);
        builder.Append("&reqcost=");
        builder.Append(NetProtoBase.GetLastNetCost());
        builder.Append("&platform=");
        builder.Append(Util.GetPlatform());
        builder.Append("&loadtime=" + StatModel.GetLoadTotalTime());
        //添加系统语言SystemLanguage
        builder.Append("&syslang=" + Application.systemLanguage.ToString());
        builder.Append("&ad_version=" + Const.CLIENT_AD_VERSION);

        // The Android hardware summary is appended on every platform, since nothing here checks
        // the platform.
        AddAndroidParam(builder);
    }
    //定制安卓需求
    private static void AddAndroidParam(StringBuilder builder)
    {
        // The format is <height>x<width>_<graphics memory>_<cpu count>_<system memory>_<cpu
        // frequency>, for example 1080x1920_2048_8_4096_2400.
        builder.Append("&android_params=");
        builder.Append(Screen.currentResolution.height + "");
        builder.Append("x" + Screen.currentResolution.width);
        builder.Append("_" + SystemInfo.graphicsMemorySize);//显存
        builder.Append("_" + SystemInfo.processorCount);//CPU核数
        builder.Append("_" + SystemInfo.systemMemorySize);//本机RAM容量
        builder.Append("_" + SystemInfo.processorFrequency);//CPU频率
    }
    #endregion
}
