/*
 * Receive phases matching PackageProtocol's layout: the 17-byte header first, then the body.
 */
namespace Pomelo.DotNetClient
{
    /// <summary>
    /// 收包状态
    /// </summary>
    public enum SessionState
    {
        RECIEVING_HEAD,     //接收包头
        RECIEVING_BODY      //接收包体
    }
}
