/// <summary>
/// Shows a single Matter handed in by the opening broadcast. On open it chooses a layout from the
/// matter's type. The close button and a tap on the dark background both close the window by
/// broadcasting action_close to its own plugin.
/// </summary>
public class ForgeMatterDetailsCtl : WindowBaseCtl
{
    private Matter m_cur_mat = new Matter();
    public ForgeMatterDetailsCtl(){}
    // Use this for initialization
    private System.Collections.IEnumerator action_init(System.Collections.Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override System.Collections.IEnumerator action_open(System.Collections.Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        // The "matter" key is required. MATERIAL matter gets page_state 0, and every other type
        // gets 1, which chooses the view's layout.
        m_cur_mat = (Matter)hash_param["matter"];
        if (m_cur_mat.m_matter_type == (int)MatterType.MATERIAL)
        {
            AddParam(hash_param, "page_state", 0 );
        }
        else
        {
            AddParam(hash_param, "page_state", 1 );
        }
        AddParam(hash_param, "cur_mat", m_cur_mat);
        RenderView(hash_param);
    }

    public override System.Collections.IEnumerator action_close(System.Collections.Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    public System.Collections.IEnumerator action_close_btn(System.Collections.Hashtable hash_param)
    {
        // Closes through a broadcast to this plugin.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new System.Collections.Hashtable());
        RenderView(hash_param);
        yield break;
    }

    public System.Collections.IEnumerator action_black_bg(System.Collections.Hashtable hash_param)
    {
        // A tap on the dark background closes the window the same way the close button does.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new System.Collections.Hashtable());
        RenderView(hash_param);
        yield break;
    }
}
