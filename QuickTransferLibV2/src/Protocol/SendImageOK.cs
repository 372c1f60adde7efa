/*
 * Defines the function 13 request with a literal FID, the shared protocol version, a send index
 * and a picture ID. It also defines ReceiveInfo, the per-recipient entry that
 * PushMsgReaded_Resposne reads from its Data array. No protocol class for function 13 appears
 * here.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.Protocol
{
    /// <summary>
    /// The Order values are 1, 2, 3 and 5; only their relative order matters, so serialization runs
    /// FID, PV, SSN, PID.
    /// </summary>
    [DataContract]
    public class SendImageOK_Request
    {
        //FID=13
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = 13;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        //SSN
        [DataMember(Name = "SSN", IsRequired = true, Order = 3)]
        public uint _sendIndex { get; set; }

        //PID
        [DataMember(Name = "PID", IsRequired = true, Order = 5)]
        public long _pictureID { get; set; }

        public SendImageOK_Request(uint SSN, long pid)
        {
            this._sendIndex = SSN;
            this._pictureID = pid;
        }
    }


    /// <summary>
    /// PN has no Order, and DataContractSerializer emits unordered members before ordered ones, so
    /// PN comes before SSN and PID.
    /// </summary>
    [DataContract]
    public class ReceiveInfo
    {
        //SSN
        [DataMember(Name = "SSN", IsRequired = true, Order = 3)]
        public uint _sendIndex { get; set; }

        //PID
        [DataMember(Name = "PID", IsRequired = true, Order = 5)]
        public long _pictureID { get; set; }

        //PN
        [DataMember(Name = "PN", IsRequired = true)]
        public string _phoneNumber { get; set; }

        /// <summary>
        /// Deserialization does not run constructors, so this is used only when instances are built
        /// in code.
        /// </summary>
        public ReceiveInfo(uint SSN, long pid, string PN)
        {
            this._sendIndex = SSN;
            this._pictureID = pid;
            this._phoneNumber = PN;
        }
    }
}
