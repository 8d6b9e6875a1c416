/*
 * Keeps the reassembly state for one connection. That state is the 1024-byte socket read buffer, a
 * 17-byte head buffer, a package buffer sized from the head, the count of bytes gathered so far,
 * and whether the head or the body is being read. Reset returns to reading a head for the next
 * package and keeps both fixed buffers.
 */
using System.Net.Sockets;

namespace Pomelo.DotNetClient
{
    /// <summary>
    /// 收包对象
    /// </summary>
    /// 
    internal class ResponseObject
    {
        public const int m_socket_buffer_size = 1024;       //从socket中收进来的包的大小
        public Socket m_working_socket;                     //工作的socket
        public SessionState m_stat = SessionState.RECIEVING_HEAD;
        /// <summary>
        /// 包总大小（包括头和内容）
        /// </summary>
        public int m_pkg_buffer_size = 0;
        /// <summary>
        /// 已经接收完毕的字节数
        /// </summary>
        public int m_pkg_buffer_offset = 0;

        /// <summary>
        /// socket缓存
        /// </summary>
        public byte[] m_socket_buffer = new byte[m_socket_buffer_size];

        /// <summary>
        /// 包缓存
        /// </summary>
        public byte[] m_pkg_buffer = null;

        public byte[] m_pkg_head_fixed_buffer = new byte[17];

        public void Reset()
        {
            m_stat = SessionState.RECIEVING_HEAD;
            m_pkg_buffer_size = 0;
            m_pkg_buffer_offset = 0;
            m_pkg_buffer = null;
        }
    };
}
