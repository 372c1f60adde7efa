/*
 * Declares the body of a server-pushed verification message and a push protocol. The protocol adds
 * nothing but its ID, taken from ProtocolFuntionEnum.PushVerifyMsg.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Cryptology;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.Protocol
{
    // 服务器推送验证消息的下行响应包
    [DataContract]
    public class PushVerifyMsg_Resposne
    {
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        /// <summary>
        /// MI, URL and DES may be absent and then keep their default values; FID and PID are
        /// required.
        /// </summary>
        [DataMember(Name = "MI", IsRequired = false)]
        public int _messageID { get; set; }

        [DataMember(Name = "PID", IsRequired = true)]
        public long _pictureID { get; set; }

        [DataMember(Name = "URL", IsRequired = false)]
        public string _imageURL { get; set; }

        [DataMember(Name = "DES", IsRequired = false)]
        public string _descriptInfo { get; set; }
    }

    // 服务器推送验证消息类
    public class PushVerifyMsgProtocol : PushProtocolBase<PushVerifyMsg_Resposne>
    {
        protected override int PUSH_PROTOCOL_ID { get { return (int)ProtocolFuntionEnum.PushVerifyMsg; } }
    }
}
