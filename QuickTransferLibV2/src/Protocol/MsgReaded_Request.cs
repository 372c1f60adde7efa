/*
 * Request body for the read notification, serialized as a data contract with FID 19, then the
 * protocol version, then the ReceiveInfo list as "Data", in that order.
 */
using System.Runtime.Serialization;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Protocol
{
    /// <summary>
    /// 监听者接收消息通知协议请求报文
    /// </summary>
    [DataContract]
    public class MsgReaded_Request
    {
        //FID
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = 19;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        //ssn
        //phone
        [DataMember(Name = "Data", IsRequired = true, Order = 3)]
        public ReceiveInfo[] _recInfoList { get; set; }

        /// <summary>
        /// The array is stored as passed, and null is not replaced.
        /// </summary>
        public MsgReaded_Request(ReceiveInfo[] recInfoList)
        {
            this._recInfoList = recInfoList;
        }
    }
}
