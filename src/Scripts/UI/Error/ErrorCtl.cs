/*
 * Shows the game's error dialog and routes what the player does with it. Static listeners
 * registered by Init turn system events into parameter tables: failed sync requests, full disk and
 * unreadable files. They then broadcast "Error:action_open". action_open checks and normalises
 * that table and stores the button callback names on the instance. It then hands the parameters to
 * the view through RenderView. Each button handler closes the dialog, then broadcasts the callback
 * stored for that button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ErrorCtl : WindowBaseCtl {
    /// <summary>
    /// Message action names, not delegates: each is broadcast with a new empty Hashtable when its
    /// button is pressed. A null value means the button only closes the dialog.
    /// </summary>
    private string m_ok_callback;
    private string m_left_call_back;
    private string m_right_call_back;
    private string m_cancel_callback;
    private string m_mail_us_callback;
    private string m_retry_callback;

    /// <summary>
    /// Error code of the dialog now open, or 0 when none was given; action_center_btn uses it to
    /// re-run CloseWindow.
    /// </summary>
    private int m_err_code;


    /********************************************
	 * 				消息API
	 ********************************************/
    public static void Init() {
        // 同步请求最终失败时的错误处理
        MsgManager.AddListener(MsgHelper.Action("system", "action_sync_request_err"), action_handle_net_error);
        // The disk-full and unauthorized-file handlers take no table. The disk-full dialog's OK
        // button targets the "action_disk_full_call_back" listener registered next.
        MsgManager.AddListener(MsgHelper.Action("system", "action_disk_full"), action_handle_disk_full);
        MsgManager.AddListener(MsgHelper.Action("system", "file_unauthorized_error"), action_file_unauthorized_error);
        MsgManager.AddListener(MsgHelper.Action("system", "action_disk_full_call_back"), action_disk_full_call_back);
    }

    /********************************************
	 * 				消息回调
	 ********************************************/
    //同步请求错误消息处理
    static void action_handle_net_error(Hashtable map) {
        if(DataManager.LoginOver == false) {
            //登录完成前不弹出错误提示
            return;
        }

        // The code is read before Clear because the incoming table is reused as the dialog's
        // parameter table.
        int err_code = (int)map["err_code"];
        map.Clear();
        // The range and case 20012 below never overlap, so Hashtable.Add cannot throw on a
        // duplicate "ok_callback". For example, 50001 gets the reload callback, while 20012 gets
        // the account quit callback.
        if(50000 <= err_code && err_code < 60000) {
            map.Add("ok_callback", MsgHelper.Action("Error", "action_err_reload"));
        }

        string content;
        //错误处理
        switch(err_code) {
            // This code opens the purchase window and returns early, so no error dialog is shown.
            case 20009:
            //打开充值界面
            MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"), new Hashtable());
                return;
            // These four codes drop the cached map, request a fresh map and still fall through to
            // show the dialog.
            case 20000:
            case 20001:
            case 20002:
            case 20003:
            //清除缓存地图数据
            MapModel.ClearCache();
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
                break;
            case 20012:
            map.Add("ok_callback", MsgHelper.Action("Account", "action_err_quit_callback"));
                break;
        }


        content = DocmData.GetErrorDesc(err_code);

        map.Add("content", content);
        map.Add("err_code", err_code);

        // Runs before the open broadcast, so a 3xxxx code closes every other window first and the
        // new dialog is not closed with them. For example, 30005 closes all windows, while 20000
        // leaves them open.
        CloseWindow(err_code);
        // 弹出提示框
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), map);
    }

    /// <summary>
    /// 出现错误时关闭对话框
    /// </summary>
    /// <param name="err_code"></param>
    static void CloseWindow(int err_code) {
        // Only codes from 30000 to 39999 close windows. MdUtil.CloseAllWindow receives an empty
        // string.
        if(30000 <= err_code && err_code < 40000) {
            MdUtil.CloseAllWindow(string.Empty);
        }
    }
    /// <summary>
    /// 磁盘空间不足
    /// </summary>
    static void action_handle_disk_full() {
        // The disk-full flag is set on the asset updater before the dialog is shown. Its OK
        // callback then quits the app through action_disk_full_call_back.
        AssetUpdateManager.SetDiskFull();
        int err_code = 10096;
        string content = LoginModel.GetAccountErrLabel(err_code);

        Hashtable map = new Hashtable();
        map.Add("content", content);
        map.Add("ok_callback", MsgHelper.Action("system", "action_disk_full_call_back"));
		
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), map);
    }
    /// <summary>
    /// 磁盘空间不足时点击确定退出
    /// </summary>
    /// <param name="map"></param>
    static void action_disk_full_call_back(Hashtable map) {
		AccountUtil.Quit();        
	}
    /// <summary>
    /// 文件无权限读取错误
    /// </summary>
    static void action_file_unauthorized_error() {
        int err_code = 10243;
        string content = LoginModel.GetAccountErrLabel(10243);

		// No OK callback is set, so the OK button only closes the dialog.
		Hashtable map = new Hashtable();
        map.Add("content", content);
		MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), map);
    }
    /// <summary>
    /// Reached as the OK callback of errors 50000 to 59999; it broadcasts a system reload with a
    /// null table.
    /// </summary>
    public IEnumerator action_err_reload(Hashtable hash_param) {
        MsgManager.Broadcast(MsgHelper.Action("system", "reload"), null);
        yield break;
    }
    /********************************************
	 * 				事件回调
	 ********************************************/
    public override IEnumerator action_open(Hashtable hash_param) {
        //打开新界面的时候保持窗口顶置
        yield return StartCoroutine(base.action_open(hash_param));

        ClearParam(hash_param);
        // The dialog's GameObject is re-enabled if a previous close left it inactive.
        if(!this.gameObject.activeSelf) {
            this.gameObject.SetActive(true);
        }

        // The code is reset on every open, so a dialog opened without "err_code" never reuses the
        // previous one.
        m_err_code = 0;
        if(hash_param.ContainsKey("err_code")) {
            m_err_code = (int)hash_param["err_code"];
        }

        int status = 0;

        //由服务器提供的status标识对话框类型
        if(!hash_param.ContainsKey("status")) {
            status = 0;
            AddParam(hash_param, "status", status);
        }
        else {
            status = (int)hash_param["status"];
            // Only 0 to 3 are valid, matching ErrorView.ERROR_TYPE. For example, a missing status
            // or a status of 5 both become 0, the normal dialog.
            if(status < 0 || status > 3) {
                status = 0;
            }
            AddParam(hash_param, "status", status);
        }

        //一般信息
        if(status == 0) {
            // A missing key yields null from the Hashtable indexer. The view skips null or empty
            // labels, so those buttons keep their existing text.
            string left_lb = (string)hash_param["left_btn_lb"];
            string right_lb = (string)hash_param["right_btn_lb"];
            string center_lb = (string)hash_param["center_btn_lb"];
            if(hash_param.Contains("left_btn_sp")) {
                AddParam(hash_param, "left_btn_sp", (string)hash_param["left_btn_sp"]);
            }
            if(hash_param.Contains("right_btn_sp")) {
                AddParam(hash_param, "right_btn_sp", (string)hash_param["right_btn_sp"]);
            }
            AddParam(hash_param, "left_lb", left_lb);
            AddParam(hash_param, "right_lb", right_lb);
            AddParam(hash_param, "center_lb", center_lb);
            // Defaults to one button. Any other value later makes the view show the two-button
            // layout.
            int button_num = 1;
            if(hash_param.Contains("button_num")) {
                button_num = (int)hash_param["button_num"];
            }
            AddParam(hash_param, "button_num", button_num);
        }
            //推荐更新
        else if(status == 1) {
            //GM等会发ok_btn_desc
            if(hash_param.ContainsKey("ok_btn_desc")) {
                AddParam(hash_param, "ok_btn_desc", (string)hash_param["ok_btn_desc"]);                
            }
            else {
                // Recommended-update dialogs always get an OK label: either the one supplied or
                // DocmData label 41001.
                AddParam(hash_param, "ok_btn_desc", DocmData.GetLabel(41001));
            }
        }

        if(hash_param.ContainsKey("world_map_tile_rally_war")) {
            AddParam(hash_param, "world_map_tile_rally_war", hash_param["world_map_tile_rally_war"]);
        }

        // A missing "content" becomes an empty string, so the view always receives an "err_desc"
        // string.
        string content = !hash_param.ContainsKey("content") ? string.Empty : (string)hash_param["content"];
        AddParam(hash_param, "err_desc", content);
        if(hash_param.ContainsKey("err_title")) {
            string err_title = (string)hash_param["err_title"];
            AddParam(hash_param, "err_title", err_title);
        }

        // Missing keys read as null. The alternative keys below are checked only when the main key
        // gave null. For OK the order is "ok_callback", then "commit", then "confirm".
        m_ok_callback = (string)hash_param["ok_callback"];
        m_left_call_back = (string)hash_param["left_callback"];
        m_right_call_back = (string)hash_param["right_callback"];
        m_cancel_callback = (string)hash_param["cancel_callback"];
        m_mail_us_callback = (string)hash_param["mail_us_callback"];
        m_retry_callback = (string)hash_param["retry_callback"];

        if(m_ok_callback == null) {
            m_ok_callback = (string)hash_param["commit"];
        }
        if(m_ok_callback == null) {
            m_ok_callback = (string)hash_param["confirm"];
        }
        if(m_cancel_callback == null) {
            m_cancel_callback = (string)hash_param["cancel"];
        }
        if(m_mail_us_callback == null) {
            m_mail_us_callback = (string)hash_param["mail"];
        }
        if(m_retry_callback == null) {
            m_retry_callback = (string)hash_param["retry"];
        }


        RenderView(hash_param);
        yield return null;
    }

    public override IEnumerator action_close(Hashtable hash_param) {
        // Closing renders with the cleared parameters, which runs the view's close path.
        ClearParam(hash_param);
        RenderView(hash_param);
        yield return null;
    }

    private IEnumerator action_ok_btn(Hashtable param) {
        ClearParam(param);
        // Every button handler first broadcasts "Error:action_close" with a new table, then its
        // own callback.
        Hashtable map = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_close"), map);

        if(m_ok_callback != null) {
            MsgManager.Broadcast(m_ok_callback, new Hashtable());
        }
        yield break;
    }

    private IEnumerator action_center_btn(Hashtable param) {
        ClearParam(param);
        Hashtable map = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_close"), map);

        // With no OK callback, the center button re-applies CloseWindow for the stored code. So a
        // 3xxxx dialog without a callback closes all windows again when dismissed.
        if(m_ok_callback != null) {
            MsgManager.Broadcast(m_ok_callback, new Hashtable());
        }
        else if(m_err_code != 0) {
            CloseWindow(m_err_code);
        }

        yield break;
    }

    private IEnumerator action_left_btn(Hashtable param) {
        ClearParam(param);
        Hashtable map = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_close"), map);

        if(m_left_call_back != null) {
            MsgManager.Broadcast(m_left_call_back, new Hashtable());
        }
        yield break;
    }

    private IEnumerator action_right_btn(Hashtable param) {
        ClearParam(param);
        Hashtable map = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_close"), map);

        if(m_right_call_back != null) {
            MsgManager.Broadcast(m_right_call_back, new Hashtable());
        }
        yield break;
    }

    private IEnumerator action_cancel_btn(Hashtable param) {
        ClearParam(param);
        Hashtable map = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_close"), map);

        if(m_cancel_callback != null) {
            MsgManager.Broadcast(m_cancel_callback, new Hashtable());
        }
        yield break;
    }

    private IEnumerator action_mail_us_btn(Hashtable param) {
        ClearParam(param);
        Hashtable map = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_close"), map);

        if(m_mail_us_callback != null) {
            MsgManager.Broadcast(m_mail_us_callback, new Hashtable());
        }
        yield break;
    }

    private IEnumerator action_retry_btn(Hashtable param) {
        ClearParam(param);
        Hashtable map = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_close"), map);

        if(m_retry_callback != null) {
            MsgManager.Broadcast(m_retry_callback, new Hashtable());
        }
        yield break;
    }
}
