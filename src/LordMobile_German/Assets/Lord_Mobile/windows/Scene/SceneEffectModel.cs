/*
 * Builds the scene effect list for the current server from the theme array in the op_svr_conf
 * table. Each item holds a scene prefab, a camera prefab and a duration, and a missing table or
 * server entry yields an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneEffectModel
{
	public static List<SceneEffectParam> GetSceneEffectParamList()
	{
		List<SceneEffectParam> effect_list = new List<SceneEffectParam>();

		DataTable op_svr_conf = DataManager.GetTable("op_svr_conf");
		if(op_svr_conf != null && op_svr_conf.m_data != null)
		{
			JSONObject data = op_svr_conf.m_data;
			string server_id = UserData.GetServerId().ToString();

			if(JSONObject.IsValid(data) && data.HasField(server_id))
			{
				JSONObject theme_data = data[server_id]["theme"];
				for(int i = 0; i < theme_data.list_count; ++i)
				{
					effect_list.Add(ParseSceneEffectParam(theme_data[i]));
				}
			}
		}

		return effect_list;
	}

	private static SceneEffectParam ParseSceneEffectParam(JSONObject json)
	{
		SceneEffectParam param = new SceneEffectParam();
		if(JSONObject.IsValid(json))
		{
			param.scene_effect_prefab = json[0].str;
			param.camera_effect_prefab = json[1].str;

			param.duration = (int)json[2].l;
			// In non-release builds without encryption the duration is cut to a fifth; e.g. 30
			// becomes 6.
			if(!Const.IS_RELEASE)
			{
				if(!Const.WITH_ENCRYPT)
					param.duration = param.duration / 5f;
			}
		}

		return param;
	}
}
