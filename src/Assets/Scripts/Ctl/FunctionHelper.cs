/*
 * 功能入口的公共定义
 * */
public class FunctionHelper
{
	// 帮助说明的来源（HelpInfo 窗口的 src_type，对应 doc_help 的条目）
	public enum HALP_SRC_TYPE
	{
		/// <summary>
		/// Each member has an explicit number, so casting it to int gives the src_type value
		/// directly.
		/// </summary>
		POST_HERO_SKILL = 48,	// 领主技能
		RULER_SKILL_HELP = 49,	// 统治者技能说明
	}
}
