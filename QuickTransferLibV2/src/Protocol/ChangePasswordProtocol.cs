/*
 * Defines the request and response data contracts for the password change call, and a protocol
 * class that stores the address, request and callback in ProtocolBase fields. The request
 * serialises FID, PV, SID and both passwords in that order, each password as Base64 of its UTF-8
 * bytes. The response carries a function ID, a result code and an optional message.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Protocol
{
    [DataContract]
    public class ChangePassword_Request
    {
        /// <summary>
        /// FID defaults to PROTOCOL_ID and PV to the shared protocol version, so only SID and the
        /// two passwords come from the constructor.
        /// </summary>
        [DataMember(IsRequired = true, Order = 1, Name = "FID")]
        public int _functionID = ChangePasswordProtocol.PROTOCOL_ID;
        [DataMember(IsRequired = true, Order = 2, Name = "PV")]
        public string _protocolVersion = ParamConst.ProtocolVersion;
        [DataMember(IsRequired = true, Order = 3, Name = "SID")]
        public string _certigierID { get; set; }
        [DataMember(IsRequired = true, Order = 4, Name = "OUP")]
        public string _password { get; set; }
        [DataMember(IsRequired = true, Order = 5, Name = "NUP")]
        public string _newPassword { get; set; }

        public ChangePassword_Request(string SID,string OUP,string NUP)
        {
            _certigierID = SID;
            // Base64 of UTF-8 bytes, so "ab" becomes "YWI="; a null password throws from GetBytes.
            _password = Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(OUP));
            _newPassword = Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(NUP));
        }

    }

    [DataContract]
    public class ChangePassword_Response
    {
        [DataMember(IsRequired = true, Name = "FID")]
        public int _functionID { get; set; }
        [DataMember(IsRequired = true, Name = "RC")]
        public int _ResualtCode { get; set; }
        /// <summary>
        /// MSG is optional, so a response without it leaves _message null.
        /// </summary>
        [DataMember(IsRequired = false, Name = "MSG")]
        public string _message { get; set; }
    }

    public class ChangePasswordProtocol : ProtocolBase<ChangePassword_Request, ChangePassword_Response>
    {
        public const int PROTOCOL_ID = 6;
        public const string Server_Path = "/api/user/modpassword";

        /// <summary>
        /// Fills the three base-class fields with the full address, a new request and the caller's
        /// callback.
        /// </summary>
        public ChangePasswordProtocol(string SID, string OUP, string NUP, ProtocolResponseCallback<ChangePassword_Response> proRespCallback)
        {
            m_ServerAddr = "http://api.quicktransfer.example/api/user/modpassword";
            m_ProRequestInfo = new ChangePassword_Request(SID, OUP, NUP);
            m_RespCallback = proRespCallback;
        }

    }
}
