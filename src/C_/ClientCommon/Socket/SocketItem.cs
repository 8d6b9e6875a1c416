/*
 * Pairs a socket message with its handler: each slot stores a USOCKET_MSG_TYPE value, a pending
 * flag, parameters and the callback to run.
 */
using System.Collections;

/// <summary>
/// socket消息类型
/// </summary>
public enum USOCKET_MSG_TYPE
{
    USOCKET_TYPE_CONNECT = 1,   //连接成功
    USOCKET_TYPE_RECEIVE = 2,   //收到数据
}

/// <summary>
/// socket消息：由socket线程置位，主线程中回调处理
/// </summary>
public class SocketItem
{
    public int m_msg_type;                  //消息类型 USOCKET_MSG_TYPE
    public bool m_msg_flag = false;         //是否有待处理的消息
    public Hashtable m_msg_param;           //消息参数
    public Callback<Hashtable> m_msg_func;  //处理回调
}
