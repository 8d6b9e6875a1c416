//-----------------------------------------
//            原生插件消息接收
// 挂在管理器对象上，接收第三方SDK原生层发回的消息(UnitySendMessage)
//-----------------------------------------

using UnityEngine;

/// <summary>
/// A MonoBehaviour so it can sit on the GameObject that UnitySendMessage addresses by name.
/// </summary>
public class PluginMsgHandler : MonoBehaviour
{
}
