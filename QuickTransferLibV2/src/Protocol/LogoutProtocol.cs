/*
 * Declares the logout request, which serialises only FID, PV and SID in that order, a response
 * with a function ID and result code, and a protocol class whose constructor stores the address,
 * request and callback in ProtocolBase fields.
 */
using System.Runtime.Serialization;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Protocol
{
    [DataContract]
    public class Logout_Request
    {
        /// <summary>
        /// FID is fixed to PROTOCOL_ID and PV to the shared protocol version when the object is
        /// created.
        /// </summary>
        [DataMember(IsRequired = true, Order = 1, Name = "FID")]
        public int _functionID = LogoutProtocol.PROTOCOL_ID;
        [DataMember(IsRequired = true, Order = 2, Name = "PV")]
        public string _protocolVersion = ParamConst.ProtocolVersion;
        [DataMember(IsRequired = true, Order = 3, Name = "SID")]
        public string _certigierID { get; set; }
   

        public Logout_Request(string SID)
        {
            _certigierID = SID;
        }

    }

    [DataContract]
    public class Logout_Response
    {
        [DataMember(IsRequired = true, Name = "FID")]
        public int _functionID { get; set; }
        [DataMember(IsRequired = true, Name = "RC")]
        public int _ResualtCode { get; set; }


    }

    public class LogoutProtocol : ProtocolBase<Logout_Request, Logout_Response>
    {
        public const int PROTOCOL_ID = 27;
        public const string Server_Path = "/api/account/loginout";

        /// <summary>
        /// The SID text goes into the request unchanged; the callback is typed to receive a
        /// Logout_Response.
        /// </summary>
        public LogoutProtocol(string SID, ProtocolResponseCallback<Logout_Response> proRespCallback)
        {
            m_ServerAddr = "http://api.quicktransfer.example/api/account/loginout";
            m_ProRequestInfo = new Logout_Request(SID);
            m_RespCallback = proRespCallback;
        }

    }
}
