/*
 * Defines the JSON messages for function 11, which announces an image before it is sent. The
 * request bundles the send index, SID, picture ID, receiver, Base64-encoded content, file name, a
 * minute-precision timestamp and a client address. PreSendImage_Response returns a result code,
 * optional message and picture ID, a required PIP value and an optional Data array of ReceiverInfo
 * entries. UploadImageInfo_Response reads an optional POS upload position. PreSendImageProtocol
 * builds the request and stores the address and callback in inherited fields.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Protocol
{
    /// <summary>
    /// Order fixes the serialized member sequence, with SSN placed before SID here.
    /// </summary>
    [DataContract]
    public class PreSendImage_Request
    {
        //FID用于标识协议ID
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = PreSendImageProtocol.PROTOCOL_ID;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        //SSN
        [DataMember(Name = "SSN", IsRequired = true, Order = 3)]
        public uint _sendIndex { get; set; }

        //SID
        [DataMember(Name = "SID", IsRequired = true, Order = 4)]
        public string _certigierID { get; set; }

        //PID
        [DataMember(Name = "PID", IsRequired = true, Order = 5)]
        public long _pictureID { get; set; }

        //DO
        [DataMember(Name = "DO", IsRequired = true, Order = 6)]
        public string _receiverPhone { get; set; }

        //PC
        [DataMember(Name = "PC", IsRequired = true, Order = 7)]
        public string _messageContent { get; set; }

        //FN
        [DataMember(Name = "FN", IsRequired = true, Order = 8)]
        public string _fileName { get; set; }

        //TM
        [DataMember(Name = "TM", IsRequired = true, Order = 9)]
        public string _time { get; set; }

        //CIP
        [DataMember(Name = "CIP", IsRequired = true, Order = 10)]
        public string _clientIP { get; set; }

        /// <summary>
        /// Every field is set here, so no required member is left unset except through null
        /// arguments.
        /// </summary>
        public PreSendImage_Request(string SID, long PID, string DO,
            string PC, string FN, uint SSN)
        {

            this._certigierID = SID;
            this._pictureID = PID;

            this._receiverPhone = DO;
            // A null PC makes Encoding.UTF8.GetBytes throw ArgumentNullException before any field
            // after this point is set.
            byte[] msgdata = Encoding.UTF8.GetBytes(PC);
            // Encodes the UTF-8 bytes as Base64; for example, "hi" becomes the bytes 0x68 0x69 and
            // then "aGk=".
            this._messageContent = Convert.ToBase64String(msgdata, 0, msgdata.Length);
            this._fileName = FN;
            this._sendIndex = SSN;

            this._clientIP = "192.168.1.100:2345";
            // DateTime.Now already has Local kind, so ToLocalTime returns the same value.
            DateTime CurTime = DateTime.Now.ToLocalTime();
            // Builds a 12-digit yyyyMMddHHmm string with zero padding, so month 3 and minute 5
            // appear as 03 and 05; seconds are dropped.
            this._time = CurTime.Year.ToString("D4") + CurTime.Month.ToString("D2")
                + CurTime.Day.ToString("D2") + CurTime.Hour.ToString("D2")
                + CurTime.Minute.ToString("D2");
        }
    }
    /// <summary>
    /// 预发送文件协议飞扬仪端响应报文解析
    /// </summary>
    [DataContract]
    public class PreSendImage_Response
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

        //PID
        [DataMember(Name = "PID", IsRequired = false)]
        public long _pictureID { get; set; }

        //PIP
        [DataMember(Name = "PIP", IsRequired = true)]
        public string _imageURL { get; set; }

        //数组类型
        //P_DATA[]
        [DataMember(Name = "Data", IsRequired = false)]
        public ReceiverInfo[] receiverInfo { get; set; }

    }
    
    /// <summary>
    /// 上传文档结果协议飞扬仪端响应报文解析
    /// </summary>
    [DataContract]
    public class UploadImageInfo_Response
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

        //PID
        [DataMember(Name = "PID", IsRequired = false)]
        public long _pictureID { get; set; }

        //POS
        [DataMember(Name = "POS", IsRequired = false)]
        public long _uploadPos { get; set; }

    }

    /// <summary>
    /// 预发送文件协议
    /// </summary>
    public class PreSendImageProtocol : ProtocolBase<PreSendImage_Request, PreSendImage_Response>
    {
        /// <summary>
        /// Also used as the request's FID initializer.
        /// </summary>
        public const int PROTOCOL_ID = 11;
        public const string Server_Path = "/api/pic/attaching";
        /// <summary>
        /// 请求协议参数
        /// </summary>
        /// <param name="SID">兼职传媒ID</param>
        /// <param name="PID">图片ID</param>
        /// <param name="DO">目标</param>
        /// <param name="PC">传输内容</param>
        /// <param name="FN">文件名</param>
        public PreSendImageProtocol(string SID, long PID, string DO, string PC, string FN, uint SSN,
            ProtocolResponseCallback<PreSendImage_Response> proRespCallback)
        {
            // The host is fixed here, followed by the same path as Server_Path.
            this.m_ServerAddr = "http://api.quicktransfer.example/api/pic/attaching";

            // Arguments are passed positionally, and SSN goes last even though it serializes
            // first.
            this.m_ProRequestInfo = new PreSendImage_Request(SID, PID, DO, PC, FN, SSN);

            this.m_RespCallback = proRespCallback;
        }

    }
}
