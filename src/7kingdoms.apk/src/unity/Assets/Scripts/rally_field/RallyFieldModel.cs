/*
 * Builds a rally field summary from summed buff values and one basic game factor; callers use the
 * static method, and no instance state is involved.
 */
using UnityEngine;

public class RallyFieldModel {
	
	public RallyFieldModel() {

	}

    public static RallyFieldBrief GetRallyFieldBrief()
    {
        RallyFieldBrief rally_field_brief = new RallyFieldBrief();
        rally_field_brief.m_march_count = BuffModel.GetTotalBuff(44, true);
        rally_field_brief.m_troops_num = BuffModel.GetTotalBuff(48, true);
        // The buff is in ten-thousandths: 2500 gives a rate of 0.25, so 1000 troops become 1250,
        // and the int cast truncates any fraction.
        float rate = BuffModel.GetTotalBuff(110, true) / 10000.0f;
        rally_field_brief.m_troops_num = (int)((1 + rate) * rally_field_brief.m_troops_num);

        rally_field_brief.m_rally_war_num = BuffModel.GetTotalBuff(130, true);

        int basic_max_march_size = GameData.GetBasicFactor(81);
        rally_field_brief.m_max_march_size = Mathf.RoundToInt(basic_max_march_size * (1.0f + BuffModel.GetTotalBuff(188, true) / 10000.0f));

        rally_field_brief.m_troops_defend = BuffModel.GetTotalBuff(181, true) / 100.0f;
        return rally_field_brief;
    }
}
