/*
 * Declares the verification-code check: a request carrying FID, PV, the phone number PN and the
 * code VERC in that order; a response with a function ID, a result code and an optional message;
 * and a protocol class that stores the address, request and callback in ProtocolBase fields.
 */
using System;
using System.Runtime.Serialization;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Protocol
{
    [DataContract]
    public class VerifyCode_Request
    {
        [DataMember(IsRequired = true, Order = 1, Name = "FID")]
        public int _functionID = VerifyCodeProtocol.PROTOCOL_ID;
        [DataMember(IsRequired = true, Order = 2, Name = "PV")]
        public string _protocolVersion = ParamConst.ProtocolVersion;
        /// <summary>
        /// PN and VERC are sent exactly as given; this class applies no formatting or encoding to
        /// them.
        /// </summary>
        [DataMember(IsRequired = true, Order = 3, Name = "PN")]
        public string _phoneNumber { get; set; }
        [DataMember(IsRequired = true, Order = 4, Name = "VERC")]
        public string _verifyCode { get; set; }

        public VerifyCode_Request(string PN,string VERC)
        {
            _phoneNumber = PN;
            _verifyCode = VERC;
        }

    }

    [DataContract]
    public class VerifyCode_Response
    {
        [DataMember(IsRequired = true, Name = "FID")]
        public int _functionID { get; set; }
        [DataMember(IsRequired = true, Name = "RC")]
        public int _ResualtCode { get; set; }
        /// <summary>
        /// MSG may be absent, in which case _message stays null.
        /// </summary>
        [DataMember(IsRequired = false, Name = "MSG")]
        public string _message { get; set; }

    }

    public class VerifyCodeProtocol : ProtocolBase<VerifyCode_Request, VerifyCode_Response>
    {
        public const int PROTOCOL_ID = 1;
        public const string Server_Path = "/api/account/vercode";

        /// <summary>
        /// 验证码校验的构造函数
        /// </summary>
        /// <param name="PN"></param>
        /// <param name="VERC"></param>
        /// <param name="proRespCallback"></param>
        public VerifyCodeProtocol(String PN, String VERC, ProtocolResponseCallback<VerifyCode_Response> proRespCallback)
        {
            // Sets the same three base-class fields as the other protocol classes, with a callback
            // typed for VerifyCode_Response.
            m_ServerAddr = "http://api.quicktransfer.example/api/account/vercode";
            m_ProRequestInfo = new VerifyCode_Request(PN,VERC);
            m_RespCallback = proRespCallback;
        }

    }
}
