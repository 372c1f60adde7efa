/*
 * Defines the request and response contracts for protocol 5 and a protocol class that sends the
 * request, together with a head image path, to the account endpoint. DataMember names and orders
 * fix the field names on the wire, and optional fields that are null are left out. ProtocolRun
 * passes the stored image path to a base-class overload.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Protocol
{
    /// <summary>
    /// 操作用户端信息传送结构
    /// </summary>
    [DataContract]
    public class SetAccount_Request
    {
        /// <summary>
        /// FID and PV come from field initializers, so every request carries PROTOCOL_ID and the
        /// configured protocol version without any constructor input.
        /// </summary>
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = SetAccountProtocol.PROTOCOL_ID;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        [DataMember(Name = "SID", IsRequired = true, Order = 3)]
        public string _certigierID { get; set; }

        [DataMember(Name = "TYPE", IsRequired = true, Order = 4)]
        public int _opeartion { get; set; }

        /// <summary>
        /// EmitDefaultValue false leaves null optional strings out of the serialized output.
        /// </summary>
        [DataMember(Name = "AREA", IsRequired = false, EmitDefaultValue = false, Order = 5)]
        public string _location { get; set; }

        [DataMember(Name = "EMAIL", IsRequired = false, EmitDefaultValue = false, Order = 6)]
        public string _email { get; set; }

        [DataMember(Name = "BIRTHDAY", IsRequired = false, EmitDefaultValue = false, Order = 7)]
        public string _birthday { get; set; }

        [DataMember(Name = "COMPANY", IsRequired = false, EmitDefaultValue = false, Order = 8)]
        public string _company { get; set; }

        [DataMember(Name = "SEX", IsRequired = false, EmitDefaultValue = false, Order = 9)]
        public string _sex { get; set; }

        [DataMember(Name = "NN", IsRequired = false, EmitDefaultValue = false, Order = 10)]
        public string _nikename { get; set; }

        public SetAccount_Request(string SID, int TYPE = 0, string NN = null, string AREA = null, string EMAIL = null, string BIRTHDAY = null, string COMPANY = null, string SEX = null )
        {
            _certigierID = SID;

            _opeartion = TYPE;

            _location = AREA;

            _email = EMAIL;

            _birthday = BIRTHDAY;

            _company = COMPANY;

            _sex = SEX;

            // The nickname is sent as Base64 of its UTF-8 bytes; for example "ab" becomes bytes 61
            // 62 and then "YWI=". A null nickname stays null and is omitted.
            _nikename = (NN == null) ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(NN));
        }

    }
    /// <summary>
    /// 操作用户端响应结构
    /// </summary>
    [DataContract]
    public class SetAccount_Response
    {
        /// <summary>
        /// FID and RC are required, so a reply missing either fails to deserialize; MSG may be
        /// absent.
        /// </summary>
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        [DataMember(Name = "RC", IsRequired = true)]
        public int _ResualtCode { get; set; }

        [DataMember(Name = "MSG", IsRequired = false)]
        public string _message { get; set; }

    }
    /// <summary>
    /// 修改用户端信息协议
    /// </summary>
    public class SetAccountProtocol : ProtocolBase<SetAccount_Request, SetAccount_Response>
    {
        public const int PROTOCOL_ID = 5;

        public const string Server_Path = "/api/user/headimg";

        /// <summary>
        /// 用户头像图片路径
        /// </summary>
        private string m_HeadIconPath = string.Empty;

        /// <summary>
        /// 构建函数
        /// </summary>
        /// <param name="SID">用户ID</param>
        /// <param name="TYPE">用户类型 0表示一般用户 </param>
        /// <param name="headImagePath">用户头像图片存储路径</param>
        /// <param name="NN">用户昵称</param>
        public SetAccountProtocol(string SID, int TYPE = 0, string NN = null, string headImagePath = null, string AREA = null, string EMAIL = null, string BIRTHDAY = null, string COMPANY = null,
           string SEX = null, ProtocolResponseCallback<SetAccount_Response> proRespCallback = null)
        {
            m_HeadIconPath = headImagePath;

            // The full address is the fixed host followed by Server_Path.
            m_ServerAddr = "http://ca.transfer-service.example" +Server_Path;

            m_ProRequestInfo = new SetAccount_Request(SID, TYPE, NN, AREA, EMAIL, BIRTHDAY, COMPANY, SEX);

            m_RespCallback = proRespCallback;
        }

        /// <summary>
        /// This shorter form fills only SID, TYPE and the nickname; the other optional fields stay
        /// null and are not serialized.
        /// </summary>
        public SetAccountProtocol(string SID, int TYPE = 0, string NN = null, string headImagePath = null,
          ProtocolResponseCallback<SetAccount_Response> proRespCallback = null)
        {
            m_HeadIconPath = headImagePath;

            m_ServerAddr = "http://ca.transfer-service.example" + Server_Path;

            m_ProRequestInfo = new SetAccount_Request(SID, TYPE, NN);

            m_RespCallback = proRespCallback;
        }

        public override void ProtocolRun()
        {
            // The head image path stored by the constructor is handed to the base overload, so it
            // can be null when no path was given.
            ProtocolRun(m_HeadIconPath, false);
        }
    }
}
