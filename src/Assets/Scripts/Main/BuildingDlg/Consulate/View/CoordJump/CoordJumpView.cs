/*
 * Renders a window with two pages: one takes world-map x, y and server k, and the other takes only
 * a server k. view_init wires each input with a submit callback, a change callback and a select
 * handler. view_open loads the allowed server range and shows the page chosen by status. Each
 * callback parses its field, clamps it, writes it back and refreshes the jump button, which shows
 * the cant-jump state while any needed field is empty. Pages are prefilled from CoordJumpModel,
 * where -1 means nothing is stored.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CoordJumpView : WindowBaseView {
    #region 私有变量
    /// <summary>
    /// Widget names registered with m_ui_container in view_init.
    /// </summary>
    private static string[] needAddWidgetObj = { "kindom_map_page", "server_map_page", 
            "kindom_x_input", "kindom_y_input", "kindom_k_input", "server_k_input" };

    /// <summary>
    /// Server id range for k inputs, loaded in every view_open. Until then both are 0, so
    /// CheckInvalidKValue would clamp any k to 0.
    /// </summary>
    private int m_server_max;
    private int m_server_min;

    UIPlayTween m_play_tween;
    TabGroup m_coord_jump_tab_group = new TabGroup();
    #endregion

    #region 公共接口
    public override void view_init(Hashtable hash_param) {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        //将不同的大地图分页加入tabgroup
        m_coord_jump_tab_group.AddTab(m_ui_container["kindom_map_page"].transform);
        m_coord_jump_tab_group.AddTab(m_ui_container["server_map_page"].transform);

        //xyk输入框添加回调函数
        m_ui_container["kindom_x_input"].inputCallBack = KindomInputXCallBack;
        m_ui_container["kindom_x_input"].inputChange = KindomInputXChangeCallBack;
        m_ui_container["kindom_x_input"].touchCallBack = TouchKindomXCallBack;

        m_ui_container["kindom_y_input"].inputCallBack = KindomInputYCallBack;
        m_ui_container["kindom_y_input"].inputChange = KindomInputYChangeCallBack;
        m_ui_container["kindom_y_input"].touchCallBack = TouchKindomYCallBack;

        m_ui_container["kindom_k_input"].inputCallBack = KindomInputKCallBack;
        m_ui_container["kindom_k_input"].inputChange = KindomInputKChangeCallBack;
        m_ui_container["kindom_k_input"].touchCallBack = TouchKindomKCallBack;

        m_ui_container["server_k_input"].inputCallBack = ServerInputKCallBack;
        m_ui_container["server_k_input"].inputChange = ServerInputKChangeCallBack;
        m_ui_container["server_k_input"].touchCallBack = TouchServerKCallBack;

        //input 获取焦点时清空文本
        EventDelegate.Set(m_ui_container["kindom_x_input"].input.onSelect, delegate() {
            m_ui_container["kindom_x_input"].input.value = string.Empty;
            m_ui_container["kindom_x_input"].input.defaultText = string.Empty;
            m_ui_container["kindom_x_input"].input.label.text = string.Empty;
            KindomGoBtnCallBack();
        });
        EventDelegate.Set(m_ui_container["kindom_y_input"].input.onSelect, delegate() {
            m_ui_container["kindom_y_input"].input.value = string.Empty;
            m_ui_container["kindom_y_input"].input.defaultText = string.Empty;
            m_ui_container["kindom_y_input"].input.label.text = string.Empty;
            KindomGoBtnCallBack();
        });
        EventDelegate.Set(m_ui_container["kindom_k_input"].input.onSelect, delegate() {
            m_ui_container["kindom_k_input"].input.value = string.Empty;
            m_ui_container["kindom_k_input"].input.defaultText = string.Empty;
            m_ui_container["kindom_k_input"].input.label.text = string.Empty;
            KindomGoBtnCallBack();
        });
        EventDelegate.Set(m_ui_container["server_k_input"].input.onSelect, delegate() {
            m_ui_container["server_k_input"].input.value = string.Empty;
            m_ui_container["server_k_input"].input.defaultText = string.Empty;
            m_ui_container["server_k_input"].input.label.text = string.Empty;
            ServerGoBtnCallBack();
        });
    }

    //点击inputXY或K触发函数
    void TouchKindomXCallBack() { }
    void TouchKindomYCallBack() { }
    void TouchKindomKCallBack() { }
    void TouchServerKCallBack() { }

    public override IEnumerator view_open(Hashtable hash_param) {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        // The interval's m_x is taken as the maximum and m_y as the minimum.
        Coord coord = ServerModel.GetServerIdnterval();
        m_server_max = coord.m_x;
        m_server_min = coord.m_y;

        //取得打开状态
        int page_state = (int)hash_param["status"];
        // Any status other than 0 or 1 leaves the tab group as it was.
        switch (page_state) {
            case 0:     //开启世界地图跳转分页
                SetKindomMapPage(hash_param);
                break;
            case 1:     //开启服务器地图跳转分页
                SetServerMapPage(hash_param);
                break;
            default:
                break;
        }

        yield break;
    }
    public override IEnumerator view_close(Hashtable hash_param) {
        if (m_play_tween != null) {
            m_play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }
    #endregion

    #region 分页设置函数
    void SetKindomMapPage(Hashtable hash_param) {
        m_coord_jump_tab_group.SetTab("kindom_map_page");
        Coord cur_city_pos = (Coord)hash_param["cur_coord"];

        // -1 in CoordJumpModel means no remembered value, so each field falls back to the city's
        // coordinate or the player's server id. For example, a stored x of 120 with no stored y
        // shows 120 and the city's y.
        string x_str = CoordJumpModel.m_kindom_x != -1 ? CoordJumpModel.m_kindom_x.ToString() : cur_city_pos.m_x.ToString();
        string y_str = CoordJumpModel.m_kindom_y != -1 ? CoordJumpModel.m_kindom_y.ToString() : cur_city_pos.m_y.ToString();
        string k_str = CoordJumpModel.m_kindom_k != -1 ? CoordJumpModel.m_kindom_k.ToString() : UserData.GetServerId().ToString();

        m_ui_container["kindom_jump_btn"].SetTab();
		// Each value goes into the input and into its *_desc label, whose name matches the key
		// that action_kindom_jump_btn reads from its parameters.
		m_ui_container["kindom_x_input"].input.value = x_str;
		m_ui_container["kindom_x_input"]["kindom_x_desc"].text = x_str;
		m_ui_container["kindom_y_input"].input.value = y_str;
		m_ui_container["kindom_y_input"]["kindom_y_desc"].text = y_str;
		m_ui_container["kindom_k_input"].input.value = k_str;
		m_ui_container["kindom_k_input"]["kindom_k_desc"].text = k_str;
        KindomGoBtnCallBack();
    }
    void SetServerMapPage(Hashtable hash_param) {
        m_coord_jump_tab_group.SetTab("server_map_page");

        string k_str = CoordJumpModel.m_server_k != -1 ? CoordJumpModel.m_server_k.ToString() : UserData.GetServerId().ToString();

        m_ui_container["server_jump_btn"].SetTab();
		m_ui_container["server_k_input"].input.value = k_str;
		m_ui_container["server_k_input"]["server_k_desc"].text =  k_str;
    }
    #endregion

    #region inputXYK改变时的回调函数
    /// <summary>
    /// Submit handler: unlike the change handler, it also takes an empty field, which parses to 0
    /// and is then clamped up to m_server_min.
    /// </summary>
    void ServerInputKCallBack() {
        //抓取input value 并 clamp 确保正确
        string key_str = m_ui_container["server_k_input"].input.value;
        int key_int = 0;
        int.TryParse(key_str, out key_int);
        CheckInvalidKValue(ref key_int);
        m_ui_container["server_k_input"].input.value = key_int.ToString();
        ServerGoBtnCallBack();
    }

    /// <summary>
    /// Change handler: an empty field is left empty so the user can clear and retype, and the
    /// button then shows cant-jump.
    /// </summary>
    void ServerInputKChangeCallBack() {
        string key_str = m_ui_container["server_k_input"].input.value;
        if (!string.IsNullOrEmpty(key_str)) {
            int key_int = 0;
            int.TryParse(key_str, out key_int);
            CheckInvalidKValue(ref key_int);
            m_ui_container["server_k_input"].input.value = key_int.ToString();
        }
        ServerGoBtnCallBack();
    }

    /// <summary>
    /// Non-numeric or empty text becomes 0, which clamps to 1; for example, "900" is rewritten as
    /// "500".
    /// </summary>
    void KindomInputXCallBack() {
        //抓取input value 并 clamp 确保正确
        string key_str = m_ui_container["kindom_x_input"].input.value;
        int key_int = 0;
        int.TryParse(key_str, out key_int);
        CheckInvalidXYValueX(ref key_int);
        m_ui_container["kindom_x_input"].input.value = key_int.ToString();
        KindomGoBtnCallBack();
    }

    void KindomInputXChangeCallBack() {
        string key_str = m_ui_container["kindom_x_input"].input.value;
        if (!string.IsNullOrEmpty(key_str)) {
            int key_int = 0;
            int.TryParse(key_str, out key_int);
            CheckInvalidXYValueX(ref key_int);
            m_ui_container["kindom_x_input"].input.value = key_int.ToString();
        }
        KindomGoBtnCallBack();
    }

    /// <summary>
    /// Same as X, but Y is clamped to 1..1200; for example, "0" becomes "1".
    /// </summary>
    void KindomInputYCallBack() {
        //抓取input value 并 clamp 确保正确
        string key_str = m_ui_container["kindom_y_input"].input.value;
        int key_int = 0;
        int.TryParse(key_str, out key_int);
        CheckInvalidXYValueY(ref key_int);
        m_ui_container["kindom_y_input"].input.value = key_int.ToString();
        KindomGoBtnCallBack();
    }

    void KindomInputYChangeCallBack() {
        string key_str = m_ui_container["kindom_y_input"].input.value;
        if (!string.IsNullOrEmpty(key_str)) {
            int key_int = 0;
            int.TryParse(key_str, out key_int);
            CheckInvalidXYValueY(ref key_int);
            m_ui_container["kindom_y_input"].input.value = key_int.ToString();
        }
        KindomGoBtnCallBack();
    }

    /// <summary>
    /// k on the world-map page is clamped to the same server range as on the server page.
    /// </summary>
    void KindomInputKCallBack() {
        //抓取input value 并 clamp 确保正确
        string key_str = m_ui_container["kindom_k_input"].input.value;
        int key_int = 0;
        int.TryParse(key_str, out key_int);
        CheckInvalidKValue(ref key_int);
        m_ui_container["kindom_k_input"].input.value = key_int.ToString();
        KindomGoBtnCallBack();
    }

    void KindomInputKChangeCallBack() {
        string key_str = m_ui_container["kindom_k_input"].input.value;
        if (!string.IsNullOrEmpty(key_str)) {
            int key_int = 0;
            int.TryParse(key_str, out key_int);
            CheckInvalidKValue(ref key_int);
            m_ui_container["kindom_k_input"].input.value = key_int.ToString();
        }
        KindomGoBtnCallBack();
    }
    #endregion

    #region cant_jump按钮,jump按钮切换
    /// <summary>
    /// All three fields must be non-empty to show the jump button. The values are not checked here
    /// because the input callbacks already clamp them.
    /// </summary>
    void KindomGoBtnCallBack() {
        string x_str = m_ui_container["kindom_x_input"].input.value;
        string y_str = m_ui_container["kindom_y_input"].input.value;
        string k_str = m_ui_container["kindom_k_input"].input.value;
        if (string.IsNullOrEmpty(x_str) || string.IsNullOrEmpty(y_str) || string.IsNullOrEmpty(k_str)) {
            m_ui_container["kindom_cant_jump_btn"].SetTab();
        } else {
            m_ui_container["kindom_jump_btn"].SetTab();
        }
    }

    void ServerGoBtnCallBack() {
        string key_str = m_ui_container["server_k_input"].input.value;
        if (string.IsNullOrEmpty(key_str)) {
			m_ui_container["server_cant_jump_btn"].SetTab();
        } else {
			m_ui_container["server_jump_btn"].SetTab();
        }
    }
    #endregion

    #region 检查是否为合法数据
    /// <summary>
    /// Works through ref so the caller writes the clamped int straight back into the field.
    /// </summary>
    void CheckInvalidXYValueX(ref int key) {
        key = Mathf.Clamp(key, 1, 500);
    }

    void CheckInvalidXYValueY(ref int key) {
        key = Mathf.Clamp(key, 1, 1200);
    }

    void CheckInvalidKValue(ref int key) {
        key = Mathf.Clamp(key, m_server_min, m_server_max);
    }
    #endregion
}
