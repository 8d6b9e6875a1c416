/*
 * Connection states of the Pomelo client socket, from closed through connected to the failure
 * states.
 */
namespace Pomelo.DotNetClient
{
    /// <summary>
    /// 网络连接状态
    /// </summary>
    public enum NetWorkState
    {
        CLOSED,         //未连接或已关闭
        CONNECTING,     //连接中
        CONNECTED,      //已连接
        DISCONNECTED,   //连接断开
        TIMEOUT,        //连接超时
        ERROR           //连接错误
    }
}
