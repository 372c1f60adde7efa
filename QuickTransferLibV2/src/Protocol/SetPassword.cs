/*
 * Defines the JSON messages for function 3, which sets an account password. The request sends the
 * phone number, the password as Base64 of its UTF-8 bytes, a device code taken from
 * VariableParam.m_PushNotifyAddress and a device OS enum value. The response reads FID, RC and an
 * optional MSG. SetPasswordProtocol stores the address, request and callback in inherited fields
 * and overrides FilterUriString to strip backslashes.
 */
using System;
using System.Text;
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
    public class SetPassword_Request
    {

        //FID
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = SetPasswordProtocol.PROTOCOL_ID;

        /// <summary>
        /// Taken from ParamConst.ProtocolVersion when the request object is constructed.
        /// </summary>
        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        //PN
        [DataMember(Name = "PN", IsRequired = true, Order = 3)]
        public string _phoneNumber { get; set; }

        //UP
        [DataMember(Name = "UP", IsRequired = true, Order = 4)]
        public string _password { get; set; }

        //STK
        [DataMember(Name = "STK", IsRequired = true, Order = 5)]
        public string _deviceCode { get; set; }

        //SKD
        [DataMember(Name = "SKD", IsRequired = true, Order = 6)]
        public int _deviceOS { get; set; }

        public SetPassword_Request(string PN, string UP)
        {
            this._phoneNumber = PN;

            // Encodes the password rather than sending it raw; for example, "abc" becomes "YWJj".
            // A null UP throws ArgumentNullException.
            this._password = Convert.ToBase64String(Encoding.UTF8.GetBytes(UP));

            // Reads the static value at construction, so a push address that changes afterwards is
            // not reflected in this request.
            this._deviceCode = VariableParam.m_PushNotifyAddress;

            // Sent as the enum's integer value, not its name.
            this._deviceOS = (int)DEVICE_OS_TYPE.DEVICE_OS_WIN7PUSH;
        }
    }


    /// <summary>
    /// 协议响应报文
    /// </summary>
    [DataContract]
    public class SetPassword_Response
    {
        //FID
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        //RC
        [DataMember(Name = "RC", IsRequired = true)]
        public int _ResualtCode { get; set; }

        //MSG
        [DataMember(Name = "MSG", IsRequired = false)]
        public string _message { get; set; }
    }

    /// <summary>
    /// 帐户口令设置协议
    /// </summary>
    public class SetPasswordProtocol : ProtocolBase<SetPassword_Request,SetPassword_Response>
    {
        /// <summary>
        /// Also used as the request's FID initializer.
        /// </summary>
        public const int PROTOCOL_ID = 3;
        public const string Server_Path = "/api/account/set";

        /// <param name="PN">注册时使用的手机号</param>
        /// <param name="UP">帐户口令</param>
        public SetPasswordProtocol(string PN,string UP,
            ProtocolResponseCallback<SetPassword_Response> proRespCallback)
	    {
            // The host is fixed here, followed by the same path as Server_Path.
            this.m_ServerAddr = "http://api.quicktransfer.example/api/account/set";

            this.m_ProRequestInfo = new SetPassword_Request(PN, UP);

            this.m_RespCallback = proRespCallback;
	    } 

        protected override string FilterUriString(string unFilterJson)
        {
            string filteredStr = unFilterJson.Replace("\\","" );
            return filteredStr;
        }
    }
}
