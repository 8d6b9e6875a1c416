/*
 * Static label lookup shared by all callers: GetLabel goes to the function given to SetGet, or to
 * LoginModel while none is set, and passing null restores that fallback.
 */
using System;

/*
 * 按 key 取本地化文本。登录前用登录界面自带的文本（Resources/Config/doc_account），
 * 登录后由 LoginCtl 设为 DocmData.GetLabel（读 doc_label 表）
 * */
public class BaseLocalize
{
	static Func<string, string> m_get_label = null;

	public static void SetGet(Func<string, string> get_label)
	{
		m_get_label = get_label;
	}

	public static string GetLabel(string key)
	{
		if (m_get_label != null)
			return m_get_label(key);
		return LoginModel.GetLoginAccountLabel(key);
	}
}
