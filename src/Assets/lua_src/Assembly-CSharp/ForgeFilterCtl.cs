/*
 * Controller for the forge filter popup. It keeps its own copy of the filter item list, toggles
 * single items or all items, and sends each change to the view as "fi_list" with a re_pos flag.
 * Confirming broadcasts the list to the action name the opener supplied and closes the popup. The
 * view reports back whether every item is selected, so the select-all toggle starts from the state
 * on screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForgeFilterCtl : WindowBaseCtl
{
    int m_buff_func_attr = 0;
    string m_callback_func = string.Empty;

    List<FilterItem> m_fc_list = new List<FilterItem>();

    bool m_is_select_all = true;

    IEnumerator action_init( Hashtable hash_param )
    {
        yield return StartCoroutine( base.action_init( hash_param ) );
    }

    public override IEnumerator action_open( Hashtable hash_param )
    {
        yield return StartCoroutine( base.action_open( hash_param ) );

        // The items are copied into the controller's own list, so the index writes below change
        // m_fc_list rather than the list object the opener passed.
        List<FilterItem> tmp_list = (List<FilterItem>)hash_param[ "fi_list" ];
        m_fc_list.Clear();
        m_fc_list.AddRange(tmp_list);
        base.AddParam(hash_param, "fi_list", m_fc_list);
        m_callback_func = (string)hash_param[ "call_back_action" ];

        // True only if every item is selected; an empty list leaves it true.
        m_is_select_all = true;
        for(int i = 0; i < m_fc_list.Count; ++i)
        {
            if(!m_fc_list[i].m_selected)
            {
                m_is_select_all = false;
                break;
            }
        }

        RenderView( hash_param );
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine( base.action_close( hash_param ) );
 
        RenderView( hash_param );
    }


    public IEnumerator action_close_btn( Hashtable hash_param )
    {
        MsgManager.Broadcast( MsgHelper.Action( m_cur_plugin, "action_close" ), new Hashtable() );
        yield break;
    }

    public IEnumerator action_filter_page(Hashtable hash_param)
    {
        base.AddParam(hash_param, "fi_list", m_fc_list);

        bool re_pos = hash_param.ContainsKey("re_pos") == false || (bool)hash_param["re_pos"];
        base.AddParam(hash_param, "re_pos", re_pos);

        RenderView( hash_param );
        yield break;
    }

    public IEnumerator action__d_filter_list_item( Hashtable hash_param )
    {
        Transform tran = (Transform)hash_param["button"];
        // The row name is built by the view from the row index, so the first parameter is the list
        // index.
        List<string> param_list = Util.GetParamList( tran.name );

        int idx = 0;
        if( !int.TryParse( param_list[ 0 ], out idx ) ) 
        {
            Debug.LogError( "param error" );
            yield break;
        }

        FilterItem fi = m_fc_list[idx];
        // The item is read, changed and written back so the list holds the new value whether
        // FilterItem is copied by value or not.
        fi.m_selected = !fi.m_selected;

        m_fc_list[idx] = fi;

        base.AddParam(hash_param, "fi_list", m_fc_list);
        // Keeps the scroll position so toggling a row does not jump the list.
        base.AddParam(hash_param, "re_pos", false);

        RenderView( hash_param );

        yield break;
    }

    public IEnumerator action_select_all_btn( Hashtable hash_param )
    {
        // Flips from the last known state and applies it to every item. For example, with three
        // items of which two are selected, the view has reported false, so the click selects all
        // three.
        m_is_select_all = !m_is_select_all;

        for(int i = 0; i < m_fc_list.Count; ++i)
        {
            FilterItem fi = m_fc_list[i];
            fi.m_selected = m_is_select_all;
            m_fc_list[i] = fi;
        }

        if(hash_param.ContainsKey("re_pos"))
        {
            hash_param.Remove("re_pos");
        }
        hash_param.Add("re_pos", false);

        MsgManager.Broadcast( MsgHelper.Action( m_cur_plugin, "action_filter_page" ), hash_param );

        yield break;
    }

    public IEnumerator action_filter_btn( Hashtable hash_param )
    {
        Hashtable param = new Hashtable();
        param.Add( "fi_list", m_fc_list );
        param.Add( "title_desc", DocmData.GetLabel( 49365 ) );
        param.Add("is_filter", true);

        TipModel.AddTips( null );

        // Sends the edited list to the opener's callback action before the popup closes.
        MsgManager.Broadcast( m_callback_func, param );

        MsgManager.Broadcast( MsgHelper.Action( m_cur_plugin, "action_close" ), new Hashtable() );

        RenderView( hash_param );

        yield break;
    }

    public IEnumerator action_has_select_all( Hashtable hash_param )
    {
        bool has_select_all = (bool)hash_param[ "has_select_all" ];

        // Called by the view after each render so the select-all toggle matches what is on screen.
        m_is_select_all = has_select_all;

        yield break;
    }
}
