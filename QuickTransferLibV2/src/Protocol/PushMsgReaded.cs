/*
 * Describes the push reply for function 20 and a per-receiver entry. PushMsgReaded_Resposne reads
 * FID, an optional MI message ID and a required Data array of ReceiveInfo. PushMsgReadedProtocol
 * only supplies its push ID to PushProtocolBase. ReceiverInfo holds a phone number, an optional
 * URL and an RC code, and PreSendImage_Response uses it as its Data entries.
 */
using System.Runtime.Serialization;

namespace QuickTransferLibV2.Protocol
{
    /// <summary>
    /// 推送接收成功消息回复协议pid=20响应报文
    /// </summary>
    [DataContract]
    public class PushMsgReaded_Resposne
    {
        //FID=20
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }
        //O
        [DataMember(Name = "MI", IsRequired = false)]
        public int _messageID { get; set; }
        //D
        [DataMember(Name = "Data", IsRequired = true)]
        public ReceiveInfo[] _msgReceived { get; set; }

    }

    /// <summary>
    /// 推送接收成功消息回复协议pid=20
    /// </summary>
    public class PushMsgReadedProtocol : PushProtocolBase<PushMsgReaded_Resposne>
    {
        /// <summary>
        /// The ID is computed from the enum on every read, and this class holds no other state.
        /// </summary>
        protected override int PUSH_PROTOCOL_ID
        {
            get { return (int)ProtocolFuntionEnum.PushMsgRead; }
        }
    }


    
    /// <summary>
    /// 接收者信息
    /// </summary>
    [DataContract]
    public class ReceiverInfo
    {
        //PN
        [DataMember(Name = "PN",IsRequired = true)]
        public string _phoneNumber { get; set; }

        //URL
        [DataMember(Name = "URL",IsRequired = false)]
        public string _messageURL { get; set; }

        //RC
        [DataMember(Name = "RC",IsRequired = true)]
        public int _registerInfo { get; set; }

    }
}
