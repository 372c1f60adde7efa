/*
 * Request body confirming that pictures were received: a data contract with FID 17, the protocol
 * version, and the ReceiveInfo list under "Data".
 */
using System.Runtime.Serialization;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Protocol
{
    /// <summary>
    /// 接收者确认收到图片通知协议请求报文
    /// </summary>
    [DataContract]
    public class MsgReceived_Request
    {
        //FID
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = 17;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        //array
        //ssn
        //phone

        [DataMember(Name = "Data", IsRequired = true, Order = 3)]
        public ReceiveInfo[] _recInfoList { get; set; }
        /// <summary>
        /// With params, callers can pass single ReceiveInfo values or none at all, which gives an
        /// empty array.
        /// </summary>
        public MsgReceived_Request(params ReceiveInfo[] recInfoList)
        {
            this._recInfoList = recInfoList;
        }
    }
}
