/*
 * Builds an outgoing request Package by stamping a ClientRequest with the NetParam's service type,
 * sequence, url and command, plus the current session, city and map state read from the game's
 * models. The parameterless constructor gives the empty shell that PackageProtocol.decode fills.
 * Because only m_request is set here and m_response_list stays null, PackageProtocol.encode always
 * writes such a package as a single request.
 */
using System.Collections.Generic;
using System.Text;
using client_netio_protocol;

namespace Pomelo.DotNetClient
{
    /// <summary>
    /// 网络包：发出的请求（m_request）或收到的返回（m_response_list）
    /// </summary>
    public class Package
    {
        public ClientRequest m_request;                 //请求
        public List<ClientResponse> m_response_list;    //返回，一个包中可以有多个返回
        /// <summary>
        /// This stays false for hand-built packages; only PackageProtocol.decode sets it true.
        /// </summary>
        public bool m_is_invalid_pkg = false;           //包校验，解包成功为true

        public Package() { }

        /// <summary>
        /// 由请求参数生成请求包
        /// </summary>
        /// <param name="param"></param>
        public Package(NetParam param)
        {
            m_request = new ClientRequest();
            m_request.service_type = param.m_service_type;
            // The sequence number is cast to uint, and encode copies it into the package header as
            // well.
            m_request.seq = (uint)param.m_seq_num;
            m_request.time = (uint)TimerManager.GameTime();
            m_request.uid = (uint)UserData.GetUserId();
            m_request.sid = UserData.GetServerId();
            m_request.aid = UserData.GetAllianceId();
            // A null url becomes an empty byte array, so req_url is never null.
            m_request.req_url = Encoding.UTF8.GetBytes(param.m_url == null ? string.Empty : param.m_url);
            m_request.m_scene = SceneManager.GetCurSceneType();
            m_request.m_sid = MapModel.GetMapSvrId();
            m_request.m_pos = MapModel.GetCurCenterPos();
            m_request.cid = CityModel.GetCurrId();
            m_request.clv = BuildingModel.GetMaxLevelByFunction(0);
            m_request.did = Util.GetDeviceId();
            m_request.login_time = UserData.LoginTime();
            m_request.cmd = param.m_command;
        }
    }
}
