/*
 * Whenever enabled, edit mode included, reloads Const from game_config and copies its flags into
 * these inspector fields; the copy is one-way, so editing them changes nothing in Const.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ConstPropety : MonoBehaviour
{
	public bool IS_RELEASE;

	public bool LOG_CLOSE;

	public bool WRITE_PROTOCOL;

	public bool IS_ASSETS_RELEASE;

	public bool IS_IPAD;

	public bool EDITOR_BG_IAP;

	public string CLIENT_VERSION;

	public bool WITH_KOCHAVA;

	private void OnEnable()
	{
		Const.SetContent();
		this.IS_RELEASE = Const.IS_RELEASE;
		this.LOG_CLOSE = Const.LOG_CLOSE;
		this.WRITE_PROTOCOL = Const.WRITE_PROTOCOL;
		this.IS_ASSETS_RELEASE = Const.IS_ASSETS_RELEASE;
		this.IS_IPAD = Const.IS_IPAD;
		this.EDITOR_BG_IAP = Const.EDITOR_BG_IAP;
		this.CLIENT_VERSION = Const.CLIENT_VERSION.ToString();
		this.WITH_KOCHAVA = Const.WITH_KOCHAVA;
	}
}
