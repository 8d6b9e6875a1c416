/// <summary>
/// 协议类,统一收发协议方法
/// </summary>
using System;
using System.Collections;
using System.Collections.Generic;

public class NetProtocol{
	// 请求方式（用作请求队列类型）
	public enum HTTP_METHOD {
		GET = 0,
		POST = 1,
	}

	/// <summary>
	///异步请求协议	 
	/// </summary>
	public static int AsyncRequest( NetParam param ){
		MaintainInfo maintain = MaintainModel.GetMaintain ();
        // Request type 12 skips every check below, including maintenance, the guide and debug
        // routing.
        if (param.m_request_type == 12) {
            return NetProtoBase.AsyncRequest(param);
        }

		// A return of 0 means nothing went to the server: maintenance, the guide or a local debug
		// handler took the request instead.
		if ( maintain.m_status == ( int)ConfEnumStatus.MAINTAIN_IN_PROGRESS
		    || maintain.m_status == ( int)ConfEnumStatus.MAINTAIN_ARILED_PROGRESS ) {
			if ( maintain.m_status == ( int)ConfEnumStatus.MAINTAIN_ARILED_PROGRESS ) {
				if ( param.m_command == "update" || param.m_command == "getdata" ){
                    return NetProtoBase.AsyncRequest(param);
                }
			}
			return 0;
		}

		// While the guide runs, every async request goes to GuideModel; SyncRequest instead lets
		// through requests that GuideModel.IsFinishRequest accepts.
		if ( GuideModel.IsGuideing () ){
            GuideModel.HandleRequest(param);
			return 0;
        }
        
		// Checked after maintenance and the guide, so registering a debug command does not get
		// around either of them.
		if ( DebugCommand.IsDebugCommand ( param.m_command ) ){
			DebugCommandModel.HandleRequest ( param );
			return 0;
		}
        return NetProtoBase.AsyncRequest(param);
    }

    /// <summary>
    /// 同步请求协议
    /// </summary>
    /// <returns>The sync request.</returns>
    /// <param name="param">Parameter.</param>
    public static IEnumerator SyncRequest( NetParam param ){
		// The checks run in order: maintenance, item-use limits, guide, debug commands, then the
		// optional mask and the real request. Any earlier check can end the coroutine without
		// sending anything.
		MaintainInfo maintain = MaintainModel.GetMaintain ();
		if ( maintain.m_status == ( int)ConfEnumStatus.MAINTAIN_IN_PROGRESS
		    || maintain.m_status == ( int)ConfEnumStatus.MAINTAIN_ARILED_PROGRESS ) {
			yield break;
		}

		bool need_break = false;
		string notice_str = string.Empty;

		switch ( param.m_command ) {
		case "item_use":
			// The item id is read from the key0 parameter and cast to int, so an item_use request
			// must carry it there as an int.
			int item_id = ( int)param.m_params [ "key0" ];
			if ( ItemModel.IsItemUseLimit ( item_id,ref notice_str ) ){
				need_break = true;
			}
			break;
        default:
            need_break = false;
            break;
        }

		if ( need_break){
			Hashtable error = new Hashtable ();
			error.Add ( "content",notice_str);
			// The refusal text filled in by IsItemUseLimit is shown through the Error window, and
			// the request is not sent.
			MsgManager.Broadcast ( MsgHelper.Action ( "Error", "action_open" ),error);
			yield break;
		}

		if ( GuideModel.IsGuideing () && (!GuideModel.IsFinishRequest( param ) ) ){
			GuideModel.HandleRequest ( param );
			yield break;
		}

		if ( DebugCommand.IsDebugCommand ( param.m_command ) ){
			DebugCommandModel.HandleRequest ( param );
			yield break;
		}

		if ( param.m_show_mask) {
			Hashtable hash_param = new System.Collections.Hashtable ();
			hash_param.Add ( "status",3);
			MsgManager.Broadcast ( MsgHelper.Action ( "Mask", "action_open" ),hash_param );
		}
		
		// The request runs as a coroutine on NetProtoBase.netProtocolHelper, and the caller's
		// yield waits for it to finish.
		yield return NetProtoBase.netProtocolHelper.StartCoroutine( NetProtoBase.SyncRequest ( param, true ) );
	}

	public static float GetProgress( int seq_num ){
		return NetProtoBase.GetProgress ( seq_num );
	}

	public static int GetErrCode( NetParam param,bool clear = true ){
		return NetProtoBase.GetErrCode ( param,clear );
	}
}
