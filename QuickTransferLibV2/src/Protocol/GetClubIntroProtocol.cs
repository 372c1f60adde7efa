/*
 * Describes the request and response bodies for fetching club introductions, and a protocol object
 * pointed at the info path of the configured server. The DataMember names set the short JSON keys,
 * and Order fixes the key sequence of the request. The constructor only sets the inherited
 * address, request and callback fields.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Cryptology;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.Protocol
{
    // 群简介
    [DataContract]
    public class ClubIntroInfo
    {
        /// <summary>
        /// One entry of the Data array. Every member is marked required, so a serializer that
        /// honours IsRequired rejects an entry that lacks any of these keys.
        /// </summary>
        [DataMember(Name = "AN", IsRequired = true)]
        public string _clubName { get; set; }


        [DataMember(Name = "AID", IsRequired = true)]
        public long _clubId { get; set; }


        [DataMember(Name = "AE", IsRequired = true)]
        public int _clubValiable { get; set; }

        [DataMember(Name = "FLAG", IsRequired = true)]
        public int _clubType { get; set; }


        [DataMember(Name = "ATB", IsRequired = true)]
        public string _clubStartTime { get; set; }


        [DataMember(Name = "ATE", IsRequired = true)]
        public string _clubStopTime { get; set; }
    }

    [DataContract]
    public class ClubGetIntro_Request
    {
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = ClubGetIntroProtocol.PROTOCOL_ID;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        [DataMember(Name = "SID", IsRequired = true, Order = 3)]			//机顶盒的ID
        public string _certigierID { get; set; }
        

        [DataMember(Name = "CL", IsRequired = true, Order = 4)]			// 所在地区
        public int _countryID { get; set; }


        public ClubGetIntro_Request(string SID, int CL)
        {
            this._certigierID = SID;
            this._countryID = CL;
        }
    }

    // 获取群简介下行响应包
    [DataContract]
    public class ClubGetIntro_Response
    {
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        [DataMember(Name = "RC", IsRequired = true)]
        public int _ResualtCode { get; set; }

        [DataMember(Name = "MSG", IsRequired = false)]
        public string _message { get; set; }

        /// <summary>
        /// Data is an array, so one response can carry several club entries.
        /// </summary>
        [DataMember(Name = "Data", IsRequired = true)]
        public ClubIntroInfo[] _clubInfoValue { get; set; }
    }

    // 获取群简介类
    public class ClubGetIntroProtocol : ProtocolBase<ClubGetIntro_Request, ClubGetIntro_Response>
    {
        // 协议ID
        public const int PROTOCOL_ID = 28;

        public const string Server_Path = "/api/activity/info";

        public ClubGetIntroProtocol(string SID, int CL, ProtocolResponseCallback<ClubGetIntro_Response> proRespCallback)
        {
            // 协议服务器地址
            this.m_ServerAddr = SERVER_ADDRESS + Server_Path;

            // 协议请求包
            this.m_ProRequestInfo = new ClubGetIntro_Request(SID, CL);

            // 协议处理时的回调
            this.m_RespCallback = proRespCallback;
        }
    }
}
