/*
 * Defines the JSON message pair for function 31 and the protocol object that carries it. The
 * request serializes FID, PV, SID, PID and TYPE in that order, and the response reads FID, RC and
 * MSG, all marked required. ClubSetPicCountProtocol fills the inherited server address, request
 * and callback fields from its constructor arguments.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.Protocol
{
    /// <summary>
    /// 协议请求报文
    /// </summary>
    [DataContract]
    public class ClubSetPicCount_Request
    {

        //FID
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = ClubSetPicCountProtocol.PROTOCOL_ID;

        /// <summary>
        /// The version comes from ParamConst.ProtocolVersion when the request object is created, so
        /// every request carries the same PV.
        /// </summary>
        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        //SID
        [DataMember(Name = "SID", IsRequired = true, Order = 3)]
        public string _certigierID { get; set; }

        //PID
        [DataMember(Name = "PID", IsRequired = true, Order = 4)]
        public long _pictureID { get; set; }

        //TYPE
        [DataMember(Name = "TYPE", IsRequired = true, Order = 5)]
        public int _clubType { get; set; }

        /// <summary>
        /// The three arguments are copied unchanged, with no validation; FID and PV are already set
        /// by their field initializers.
        /// </summary>
        public ClubSetPicCount_Request(string SID, long PID, int TYPE)
        {
            this._certigierID = SID;
            this._pictureID = PID;
            this._clubType = TYPE;
        }
    }


    /// <summary>
    /// 上班族上传活动图片数量（31）响应
    /// </summary>
    [DataContract]
    public class ClubSetPicCount_Response
    {
        //<FID>31</FID>//功能页ID
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }
        //<RC></RC>//结果代码
        [DataMember(Name = "RC", IsRequired = true)]
        public int _ResualtCode { get; set; }
        //<MSG></MSG>
        [DataMember(Name = "MSG", IsRequired = true)]
        public string _message { get; set; }
    }

    /// <summary>
    /// 上班族上传活动图片数量协议
    /// </summary>
    public class ClubSetPicCountProtocol : ProtocolBase<ClubSetPicCount_Request, ClubSetPicCount_Response>
    {
        /// <summary>
        /// This constant also initializes the request's FID, so the two cannot diverge.
        /// </summary>
        public const int PROTOCOL_ID = 31;
        /// <summary>
        /// The full address set in the constructor ends in this same path after the host.
        /// </summary>
        public const string Server_Path = "/api/activity/piccount";

        /// <param name="SID">兼职传媒ID</param>
        /// <param name="PID">图片ID</param>
        public ClubSetPicCountProtocol(string SID, long PID, int TYPE, ProtocolResponseCallback<ClubSetPicCount_Response> proRespCallback)
	    {
            this.m_ServerAddr = "http://api.quicktransfer.example/api/activity/piccount";

            // The request is built once here; later changes to the protocol's inputs need a new
            // protocol object.
            this.m_ProRequestInfo = new ClubSetPicCount_Request(SID, PID, TYPE);

            this.m_RespCallback = proRespCallback;
	    } 
    }
}
