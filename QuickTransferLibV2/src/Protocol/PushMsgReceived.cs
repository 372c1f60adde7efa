/*
 * Describes the push that reports that pictures were received. The response contract marks FID and
 * Data as required and MI as optional, and PushMsgReceivedProtocol binds it to PushMsgReceive (18)
 * by overriding PUSH_PROTOCOL_ID from PushProtocolBase.
 */
using System.Runtime.Serialization;

namespace QuickTransferLibV2.Protocol
{
    /// <summary>
    /// 推送接收者已收到图片协议pid=18响应报文
    /// </summary>
    [DataContract]
    public class PushMsgReceived_Resposne
    {
        //FID=18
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
    /// 推送接收者已收到图片协议pid=18
    /// </summary>
    public class PushMsgReceivedProtocol : PushProtocolBase<PushMsgReceived_Resposne>
    {
        protected override int PUSH_PROTOCOL_ID
        {
            get { return (int)ProtocolFuntionEnum.PushMsgReceive; }
        }
    }
}
