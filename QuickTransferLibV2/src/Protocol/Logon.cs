/*
 * Defines the JSON data contracts for the account logon call and the protocol object that sends
 * it. The request is built from the phone number, password and country value plus device and
 * vendor details taken from global settings, and its members serialize in a fixed order under
 * short keys. Before the server reply is deserialized, backslashes are stripped and the Data list
 * is reduced to the registration entry whose RT is 0. The result is then re-serialized in the
 * shape of Logon_Response, which also exposes the certifier ID for the certifier procedure.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;

using Newtonsoft.Json;

using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Misc;

namespace QuickTransferLibV2.Protocol
{
    [DataContract]
    public class Logon_Request
    {
        public Logon_Request(string PN, string UP, int CL)
        {
            _phoneNumber = PN;
            // The password is sent as Base64 of its UTF-8 bytes, so "ab" becomes "YWI=".
            _password = Convert.ToBase64String(Encoding.UTF8.GetBytes(UP));
            _deviceCode = VariableParam.m_PushNotifyAddress;
            _countryID = CL;
            _vendorInfo = HelperDevice.GetVNString();
            _deviceOS = ParamConst.OS_WindowsPhone7_5;
            _releaseShop = 2001;
        }

        /// <summary>
        /// Order fixes the member sequence in serialized output; IsRequired makes data contract
        /// deserialization fail when the key is absent.
        /// </summary>
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID=LogonProtocol.PROTOCOL_ID;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion=ParamConst.ProtocolVersion;

        [DataMember(Name = "PN", IsRequired = true, Order = 3)]
        public string _phoneNumber { get; set; }

        [DataMember(Name = "UP", IsRequired = true, Order = 4)]
        public string _password { get; set; }

        [DataMember(Name = "STK", IsRequired = true, Order = 5)]
        public string _deviceCode { get; set; }

        [DataMember(Name = "CL", IsRequired = true, Order = 6)]
        public int _countryID { get; set; }

        [DataMember(Name = "VN", IsRequired = true, Order = 7)]
        public string _vendorInfo { get; set; }

        [DataMember(Name = "SKD", IsRequired = true, Order = 8)]
        public int _deviceOS { get; set; }

        [DataMember(Name = "QDID", IsRequired = true, Order = 9)]
        public int _releaseShop { get; set; }
    }

    [DataContract]
    public class Logon_Response
    {
        public Logon_Response()
        {
            // Data is created up front so PrepareJsonDeserialize can set the registration entry
            // without a null check.
            _logonValue = new Logon_Value();
        }

        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        [DataMember(Name = "RC", IsRequired = true)]
        public int _ResualtCode { get; set; }

        [DataMember(Name = "MSG", IsRequired = false)]
        public string _message { get; set; }

        [DataMember(Name = "Data", IsRequired = true)]
        public Logon_Value _logonValue { get; set; }

        // 作为认证号回应(CertifierIdProcedure)：认证号是SID，服务器没有发送验证码和过期时间
        public int ErrorCode { get { return _ResualtCode; } }
        /// <summary>
        /// Yields null when either Data or RegInfo is absent, instead of throwing.
        /// </summary>
        public string _certifiterID { get { return _logonValue == null || _logonValue._registerInfo == null ? null : _logonValue._registerInfo._certigierID; } }
        public string _verifyCode { get { return null; } }
        public DateTime _expireTime { get { return default(DateTime); } }
    }

    [DataContract]
    public class Logon_Value
    {
        [DataMember(Name = "RegInfo", IsRequired = false)]
        public RegisterInfo _registerInfo { get; set; }
    }

    [DataContract]
    public class RegisterInfo
    {
        [DataMember(Name = "RT", IsRequired = false)]
        public int _indexResponse { get; set; }

        [DataMember(Name = "RC", IsRequired = false)]
        public int _ResualtCode { get; set; }

        [DataMember(Name = "CIP", IsRequired = false)]
        public string _longLinkAddress { get; set; }

        [DataMember(Name = "SID", IsRequired = false)]
        public string _certigierID { get; set; }
    }

    public class LogonProtocol : ProtocolBase<Logon_Request, Logon_Response>
    {
        public const int PROTOCOL_ID = 4;
        public const string Server_Path = "/api/account/loggingon";

        /// <param name="PN">Phone Number</param>
        /// <param name="UP">User Password</param>
        /// <param name="CL">Country List</param>
        public LogonProtocol(string PN, string UP, int CL, ProtocolResponseCallback<Logon_Response> proRespCallback)
        {
            m_ServerAddr = "https://ca.transfer.example/api/account/loggingon";
            // The request is built here, so device and vendor values from global settings are
            // captured when the protocol object is constructed.
            m_ProRequestInfo = new Logon_Request(PN, UP, CL);
            m_RespCallback = proRespCallback;
        }

        protected override string FilterUriString(string unFilterJson)
        {
            // Removes every backslash, so an escaped quote \" becomes a plain quote and "a\/b"
            // becomes "a/b".
            string filterJson = unFilterJson.Replace("\\", "");

            return filterJson;
        }

        protected override string PrepareJsonDeserialize(string jsonString)
        {
            // Null or empty input yields an empty string rather than an exception.
            if (string.IsNullOrEmpty(jsonString)) { return ""; }

            string retformatJsonString = jsonString;
            // Any parse or cast failure falls through to the catch, and the original string is
            // returned unchanged.
            try
            {
                Logon_Response respLoging = new Logon_Response();
                Newtonsoft.Json.Linq.JObject resposeJsonObj = Newtonsoft.Json.Linq.JObject.Parse(jsonString);
                respLoging._functionID = (int)resposeJsonObj["FID"];
                respLoging._ResualtCode = (int)resposeJsonObj["RC"];
                respLoging._message = (string)resposeJsonObj["MSG"];
                
                Newtonsoft.Json.Linq.JToken dataToken = resposeJsonObj["Data"];
                // Each entry is reparsed as an object and entries whose RT is not 0 are dropped;
                // the loop keeps going, so a later RT 0 entry replaces an earlier one.
                foreach (Newtonsoft.Json.Linq.JToken dataSubToken in dataToken)
                {
                    Newtonsoft.Json.Linq.JObject subJsonObj = Newtonsoft.Json.Linq.JObject.Parse(dataSubToken.ToString());
                    if ((int)subJsonObj["RT"] == 0)
                    {
                        respLoging._logonValue._registerInfo = JsonConvert.DeserializeObject<RegisterInfo>(dataSubToken.ToString());
                        continue;
                    }
                }

                // Json.NET honours the DataContract names, so the output uses FID, RC, MSG, Data
                // and RegInfo keys and leaves out the computed properties that lack DataMember.
                retformatJsonString = JsonConvert.SerializeObject(respLoging, Formatting.Indented);
            }
            catch (Exception ex)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }

            return retformatJsonString;
        }
    }
}
