/*
 * A debug IMGUI panel of buttons that trigger test actions: skipping the current guide stage over
 * the network, opening the knight hall and closing all windows by message, and queueing a sample
 * alliance reward tip. Each button's rectangle comes from GetWidth and GetHeight, which share
 * m_pos_x and m_pos_y. OnGUI resets these counters at the start of every GUI pass, so the layout
 * is rebuilt the same way each time.
 */
using UnityEngine;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

using LuaInterface;

public class TestMethod : MonoBehaviour {
	private LuaState m_lua;

	private int m_pos_x = 50;
	private int m_pos_y = 50;

    void Start() {
		
	}

	private int GetWidth() {
		return m_pos_x;
	}
	
	/// <summary>
	/// Each call advances the cursor and returns the new y. While y is below 400 it steps down by
	/// 70; otherwise it starts a new column 150 to the right at y 50.
	/// </summary>
	private int GetHeight() {
		if (m_pos_y < 400)
		{
			m_pos_y += 70;
		}
		else
		{
			m_pos_x += 150;
			m_pos_y = 50;
		}
		
		return m_pos_y;
	}

	void SetFont() {
		Font titlefont = UiUtil.GetFont();

		GameObject temp = GameObject.Find("Label_dynamic");
		UILabel label = temp.GetComponent<UILabel>();
		label.trueTypeFont = titlefont;
	}

	void OnGUI() {
		// Starting y at 0 puts the four buttons at y 70, 140, 210 and 280, all at x 50. Rect's
		// arguments are evaluated left to right, so a button's x is read before GetHeight can move
		// the column.
		m_pos_x = 50;
		m_pos_y = 0;

		if (GUI.Button (new Rect(GetWidth(), GetHeight(), 100, 50), "skip newhand")) {
			StartCoroutine(JumpNewHand());
		}

        if (GUI.Button(new Rect(GetWidth(), GetHeight(), 100, 50), "open knight"))
        {
            Hashtable param = new Hashtable();
            MsgManager.Broadcast(MsgHelper.Action("KnightHall", "action_open"), param);
        }

        if (GUI.Button(new Rect(GetWidth(), GetHeight(), 100, 50), "AddAllianceGoalTips"))
        {
            AddAllianceGoalTips();
        }
        if (GUI.Button(new Rect(GetWidth(), GetHeight(), 100, 50), "CloseAllWindow"))
        {
            WindowManager.CloseAllWindow(new List<string>());
        }
	}

    IEnumerator JumpNewHand() {
        // The connection coroutine must finish before the guide stage is read and its finish
        // request is built.
        yield return StartCoroutine( SocketNet.Connect( string.Empty , 0 , true ) );

        int guide_index = GuideModel.GetCurStageIndex();
        MdNetParam finish_param = GuideModel.Finish( guide_index );
        // This request is not awaited, so the guide window is told to close right away, before the
        // request completes.
        StartCoroutine( NetProtocol.SyncRequest( finish_param ) );
        MsgManager.Broadcast( MsgHelper.Action( "NewHandGuide" , "action_close" ) , new Hashtable() );
        yield break;
    }

    private void AddGoalTips()
    {
        EventRewardTipDetail tip = default(EventRewardTipDetail);
        tip.Init();
        tip.m_id = 7887987;
        tip.m_event_type = 2;
        tip.m_reward_type = 0;
        List<int> goalList = new List<int>();
        goalList.Add(1000);
        goalList.Add(2000);
        goalList.Add(3000);
        tip.m_goal_list = goalList;
        tip.m_score = NGUITools.RandomRange(1500, 1999);
        tip.m_reached_goal = Mathf.Min(3, (int)(tip.m_score / 1000));
        tip.m_reward_list = DataUtil.ParseRewardList(new JSONObject("[[10,26,1],[10,25,1],[10,24,1],[10,1,1],[10,0,1],[10,0,1],[10,0,1],[10,0,1],[10,0,1]]"));
        PopTipsCtl.AddEventRewardTips(tip);
        tip.m_score = NGUITools.RandomRange(2000, 2999);
        tip.m_reached_goal = Mathf.Min(3, (int)(tip.m_score / 1000));
        PopTipsCtl.AddEventRewardTips(tip);
        tip.m_score = NGUITools.RandomRange(3000, 3999);
        tip.m_reached_goal = Mathf.Min(3, (int)(tip.m_score / 1000));
        PopTipsCtl.AddEventRewardTips(tip);
    }

    private void AddAllianceGoalTips()
    {
        EventRewardTipDetail tip = default(EventRewardTipDetail);
        tip.Init();
        tip.m_event_type = 0;
        tip.m_reward_type = 0;
        List<int> goalList = new List<int>();
        goalList.Add(1000);
        goalList.Add(2000);
        goalList.Add(3000);
        tip.m_goal_list = goalList;
        // The reached goal is the score's thousands digit, capped at 3 to match the three goals
        // 1000, 2000 and 3000. For example, 2600 gives 2 and 1500 gives 1.
        tip.m_score = NGUITools.RandomRange(1500, 3500);
        tip.m_reached_goal = Mathf.Min(3, (int)(tip.m_score / 1000));
        tip.m_reward_list = DataUtil.ParseRewardList(new JSONObject("[[10,26,1],[10,25,1],[10,24,1],[10,1,1],[10,0,1],[10,0,1],[10,0,1],[10,0,1],[10,0,1]]"));
        PopTipsCtl.AddEventRewardTips(tip);
    }

    private void AddRankTips()
    {
        EventRewardTipDetail tip = default(EventRewardTipDetail);
        tip.Init();
        tip.m_event_type = 2;
        tip.m_reward_type = 1;
        List<int> goalList = new List<int>();
        goalList.Add(1000);
        goalList.Add(3000);
        goalList.Add(8000);
        tip.m_goal_list = goalList;
        tip.m_score = 2000;
        tip.m_rank = 5;
        tip.m_reward_list = DataUtil.ParseRewardList(new JSONObject("[[10,26,1],[10,25,1],[10,24,1],[10,1,1],[10,0,1],[10,0,1],[10,0,1],[10,0,1],[10,0,1]]"));
        PopTipsCtl.AddEventRewardTips(tip);
    }

    private void TestGetMethod() {
        float start_time = Time.realtimeSinceStartup;
        for (int i = 0; i < 10000; ++i) {
            MethodInfo method1 = GetType().GetMethod( "SetPos" );
            if( method1 != null ) {
                continue;
            }
            Debuger.LogWarning( "---" );
        }
        Debuger.LogWarning( "[reflection]: " + (Time.realtimeSinceStartup - start_time) );

		start_time = Time.realtimeSinceStartup;
		for (int i = 0; i < 10000; ++i)
		{
			SetPos();
		}
		Debuger.LogWarning("[native]: " + (Time.realtimeSinceStartup - start_time));

		start_time = Time.realtimeSinceStartup;
		for (int i = 0; i < 10000; ++i)
		{
			MsgManager.Broadcast("SetPos", null);
		}
		Debuger.LogWarning("[Broadcast]: " + (Time.realtimeSinceStartup - start_time));

		Hashtable trans_param1 = new Hashtable();
		trans_param1.Add("trans", transform);
		MsgManager.Broadcast("SetTransform", trans_param1);
		start_time = Time.realtimeSinceStartup;
		for (int i = 0; i < 10000; ++i)
		{
			MsgManager.Broadcast("SetPosLua", null);
		}
		Debuger.LogWarning("[lua]: " + (Time.realtimeSinceStartup - start_time));
    }
	
    public void SetPos() {
        transform.position = Vector3.zero;
    }
}
