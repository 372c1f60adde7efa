/*
 * Builds the request that asks the server for a verification code, its response type, and a
 * protocol pointed at the verification-code path. Like the password request, it is signed with an
 * MD5 over the phone number, a timestamp taken when it is built, and the configured security key.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Cryptology;

namespace QuickTransferLibV2.Protocol
{
    // 上行请求包
    [DataContract]
    public class GetVerifyCode_Request
    {
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = GetVerifyCodeProtocol.PROTOCOL_ID;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        [DataMember(Name = "PN", IsRequired = true, Order = 3)]			//用户电话号码
        public string _phoneNumber { get; set; }

        [DataMember(Name = "CL", IsRequired = true, Order = 4)]			// 所在地区
        public int _countryID { get; set; }

        [DataMember(Name = "TM", IsRequired = true, Order = 5)]			//请求时间
        public string _locationTime { get; set; }

        [DataMember(Name = "MD", IsRequired = true, Order = 6)]			//用户电话号码，请求时间和第三方提供的秘钥生成的MD5（不区分大小写）
        public string _securityCode { get; set; }
        
        /// <summary>
        /// CN goes into the CL field but is not part of the hash, which covers only the phone
        /// number, timestamp and security key in that order. The key is read from
        /// GlobalConfigInstance, so that configuration has to be loaded before a request is built.
        /// </summary>
        public GetVerifyCode_Request(string PN, int CN)
        {
            this._phoneNumber = PN;
            this._countryID   = CN;
            this._locationTime = HelperDateTime.GetFormatDateTime(System.DateTime.Now.ToLocalTime());										//请求时间
            this._securityCode = MD5Cryptology.CalcMD5HashCode(this._phoneNumber + this._locationTime + GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.SecurityKey);		//电话号码、请求时间和秘钥的MD5值
        }
    }


    // 下行响应包
    [DataContract]
    public class GetVerifyCode_Response
    {
        /// <summary>
        /// Only FID, RC and an optional MSG come back, so success or failure is read from RC alone.
        /// </summary>
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        [DataMember(Name = "RC", IsRequired = true)]
        public int _ResualtCode { get; set; }

        [DataMember(Name = "MSG", IsRequired = false)]
        public string _message { get; set; }
    }

    // 获取验证码协议类
    public class GetVerifyCodeProtocol : ProtocolBase<GetVerifyCode_Request, GetVerifyCode_Response>
    {
        // 协议ID
        public const int PROTOCOL_ID = 2;

        public const string Server_Path = "/api/account/getvercode";

        public GetVerifyCodeProtocol(string PN, int CN, ProtocolResponseCallback<GetVerifyCode_Response> proRespCallback)
        {
            // 协议服务器地址
            this.m_ServerAddr = SERVER_ADDRESS + Server_Path;

            // 协议请求包
            this.m_ProRequestInfo = new GetVerifyCode_Request(PN, CN);

            // 协议处理时的回调
            this.m_RespCallback = proRespCallback;
        }
    }
}
