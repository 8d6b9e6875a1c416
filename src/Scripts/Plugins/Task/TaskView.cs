/*
 * Renders the task list window. The first task in the list is shown in a separate, larger
 * recommended row, and the rest fill a pooled vertical scroll list. Opening plays the window tween
 * and broadcasts to the Task action_task_list_page. view_task_list_page receives the list in its
 * params and stores both the list and the recent task id, which SetTaskItemValue reads to decide
 * which row animates its progress. Each row's status tab and clickability come from the first
 * condition of its task.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TaskView: WindowBaseView
{
	UIPlayTween m_play_tween = null;
	TabGroup m_page_tabs = new TabGroup();

	InstantianObjList m_task_list_obj = new InstantianObjList();
	TaskList m_task_list;
	int m_recent_task_id;

	public TaskView()
	{
	}

	public override void view_init( Hashtable map )
	{
		base.view_init( map );
		m_ui_container.Prepare( 
             "task_list_page",
             "help_btn",
             "task_list_panel",
             "task_list_root",
             "recommend_task_list_item",
             "hearer_decration_icon"
		);
		
        m_play_tween = m_trans.GetComponent<UIPlayTween>();

        m_page_tabs.AddTab( m_ui_container[ "task_list_page" ].transform );

		 m_task_list_obj.Init( 
             m_ui_container[ "task_list_panel" ].transform, 
             m_ui_container[ "task_list_root" ].transform, 
             null, 65.0f + 72.0f, 0f, 1, InstantianObjList.ScrollDirection.Vertical );
	}

	public override IEnumerator view_open( Hashtable map )
	{
		m_ui_container[ m_trans ].active = true;
		
		m_play_tween.Play( true );

        Hashtable hash = new Hashtable();
        hash.Add( "re_pos", true );
        // recent_task_id is taken from the task_id open parameter, and view_task_list_page unboxes
        // it as an int.
        hash.Add ("recent_task_id", map[ "task_id" ]);

        MsgManager.Broadcast( MsgHelper.Action( "Task", "action_task_list_page" ), hash );

        yield break;

	}

	public override IEnumerator view_close( Hashtable map )
	{
		m_play_tween.Play( false );

		yield break;
	}

	void SetTaskItemValue( Transform cur_trans, TaskDetail task, bool is_recommend )
	{
        // An invalid task only gets a name label showing its id; the reward, progress and status
        // are left as the row already had them.
        if( !task.m_vaild )
        {
			m_ui_container[ cur_trans ][ "name_desc" ].text = "invaild task id : " + task.m_id;
            return;
        }
        
        Condition cd = new Condition();

        // Only the first condition drives the row. With no conditions, a default Condition marked
        // finished is used, so the row shows the finished tab.
        if( task.m_condition_list.Count > 0 )
        {
            cd = task.m_condition_list[ 0 ];
        }
        else
        {
            cd.m_has_finished = true;
            Debug.LogError( "Error task.m_condition_list.Count == 0!" );
        }

		m_ui_container[ cur_trans ][ "reward_icon" ].icon = cd.m_icon_name;
		// The recommended row allows a larger reward icon: 150 against 110.
		float max_tex_size = ( is_recommend ) ? 150f : 110f;
		m_ui_container[ cur_trans ][ "reward_icon" ].limit_tex_size = max_tex_size;

		// Progress text is hidden for single-step conditions, where the total is 0 or 1.
		if( cd.m_total_progress <= 1 )
		{
			m_ui_container[ cur_trans ][ "progress_desc" ].active = false;
		}
		else
		{
            // Kills any running tweens on the label without completing them, so a leftover
            // animation does not overwrite the scale reset below.
            DG.Tweening.ShortcutExtensions.DOKill( m_ui_container[ cur_trans ][ "progress_desc" ].transform, false );
			m_ui_container[ cur_trans ][ "progress_desc" ].transform.localScale = Vector3.one;
			m_ui_container[ cur_trans ][ "progress_desc" ].active = true;
			UILabel progress_desc = m_ui_container[ cur_trans ][ "progress_desc" ].transform.GetComponent<UILabel>();
			// Only the row of the most recently advanced task, with some progress, animates. For
			// current 5 of total 20 it shows 4/20, then steps to 5/20 in green.
			if( m_recent_task_id == task.m_id
					&& cd.m_cur_progress > 0 )
			{
				UiUtil.SetLabelStyle( m_ui_container[ cur_trans ][ "progress_desc" ].transform, LabelStyle.Green24N );
				MyFontAnimation font_anim = progress_desc.gameObject.GetComponent< MyFontAnimation >();
				if( font_anim == null )
				{
					font_anim = progress_desc.gameObject.AddComponent< MyFontAnimation >();
				}
				string str_suffix = "/" + Util.LongValueToCommaString( cd.m_total_progress );
				List<string> anim_list = new List<string>();

				// firstly show the latest progress
				anim_list.Add( ( cd.m_cur_progress - 1 ).ToString() + str_suffix );
				// slow go to the recent progress
				anim_list.Add( cd.m_cur_progress.ToString() + str_suffix );

				// show the latest progress at first
				if( anim_list.Count > 0 )
				{
					m_ui_container[ cur_trans ][ "progress_desc" ].text = anim_list[ 0 ];
				}

				font_anim.Init( progress_desc, progress_desc.fontSize, 36
					, 0.4f, anim_list, 0.5f );
				font_anim.Play();
			}
			else
			{
				UiUtil.SetLabelStyle( m_ui_container[ cur_trans ][ "progress_desc" ].transform, LabelStyle.Brown22N );
				m_ui_container[ cur_trans ][ "progress_desc" ].transform.localScale = Vector3.one;

				m_ui_container[ cur_trans ][ "progress_desc" ].text = Util.LongValueToCommaString( cd.m_cur_progress ) + "/" + Util.LongValueToCommaString( cd.m_total_progress );
			}
		}
		// The order of the checks matters: finished wins, then a condition without a quest guide,
		// then one that can be finished. Only that last case is clickable, and anything else shows
		// the warning tab.
		if( cd.m_has_finished )
		{
			m_ui_container[ cur_trans ].self_clickable = false;

			m_ui_container[ cur_trans ][ "finish_status" ].SetTab();
		}
		else if( !QuestGuideModel.HasTaskGuide( cd.m_id ) )
		{
			//没有引导就不能做了
			m_ui_container[ cur_trans ].self_clickable = false;

			m_ui_container[ cur_trans ][ "default_status" ].SetTab();
		}
		else if( cd.m_can_finish )
		{
			m_ui_container[ cur_trans ].self_clickable = true;

			m_ui_container[ cur_trans ][ "guide_status" ].SetTab();
		}
		else
		{
			m_ui_container[ cur_trans ].self_clickable = false;

			m_ui_container[ cur_trans ][ "warning_status" ].SetTab();
		}
		
		m_ui_container[ cur_trans ][ "name_desc" ].text = task.m_name;
		m_ui_container[ cur_trans ][ "brief_desc" ].text = task.m_title_desc;
	}



	void SetTaskItemInfo( Transform cur_trans, int idx )
	{
		// Index 0 of the task list is the recommended row, so pooled row idx shows task idx + 1.
		TaskDetail task = m_task_list.m_task_list[ idx + 1 ];

		//task id decribe the order of task
		cur_trans.name = Util.AddParam( task.m_id )+cur_trans.name;
		
		SetTaskItemValue( cur_trans, task, false );

		m_ui_container[ cur_trans ][ "bg" ].depth = m_ui_container[ cur_trans ][ "bg" ].depth - 10000;
	}

	void view_task_list_page( Hashtable map )
	{
		m_page_tabs.SetTab( "task_list_page" );

		m_task_list = ( TaskList )map["task_list"];
        m_recent_task_id = (int)map[ "recent_task_id" ];

        // re_pos, task_list and recent_task_id are unboxed without checks, so all three must be in
        // the params.
        bool re_pos = (bool)map[ "re_pos" ];

		m_ui_container[ "hearer_decration_icon" ].icon = DataUtil.GetIconName( ICON_TYPE.ICON_MISSING, 57 );
		IconCtrl.LoadIcon(m_ui_container[ "hearer_top_bg" ].transform, DataUtil.GetIconName( ICON_TYPE.ICON_SMALL_TEXTURE, 42 ), false);
		IconCtrl.LoadIcon(m_ui_container[ "hearer_decration_bg" ].transform, DataUtil.GetIconName( ICON_TYPE.ICON_SMALL_TEXTURE, 46 ), false);

		// Without repositioning, the recent id is reset to -1, so no row plays the progress
		// animation.
		if( !re_pos )
		{
			m_recent_task_id = -1;
		}

		if( m_task_list.m_task_list.Count > 0 )
		{
    		m_ui_container[ "no_task_desc" ].active = false;
			m_ui_container[ "recommend_task_list_item" ].active = true;
			SetTaskItemValue( m_ui_container[ "recommend_task_list_item" ].transform, m_task_list.m_task_list[ 0 ], true );
		}
		else
		{
			m_ui_container[ "recommend_task_list_item" ].active = false;
			m_ui_container[ "no_task_desc" ].active = true;
		}

		if( m_task_list.m_task_list.Count > 1 )
		{
			m_ui_container[ "task_list_panel" ].active = true;
			
			List<Transform> check_point_trans_list = new List<Transform>();
			// The pool is asked for Count - 1 rows, one for each task after the recommended one;
			// for example, 5 tasks give 4 rows.
			m_task_list_obj.GopInstantiate( m_task_list.m_task_list.Count - 1, ref check_point_trans_list, re_pos );

			for( int i = 0 ; i < check_point_trans_list.Count; i++ )
			{
				SetTaskItemInfo( check_point_trans_list[ i ], i );
			}
		}
        else
        {
            m_ui_container[ "task_list_panel" ].active = false;
        } 

	}


}
