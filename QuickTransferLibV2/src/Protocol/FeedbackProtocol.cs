/*
 * Sends user feedback: the constructor packs the SID and QC strings into a Feedback_Request and
 * hands it, with the target address and the callback, to fields inherited from ProtocolBase. The
 * DataContract attributes fix the serialized names and order of the fields FID, PV, SID, QC, DN
 * and VN. The reply maps FID, RC and an optional MSG.
 */
using System;
using System.Text;

using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;
using System.Text;
using System.Runtime.Serialization;
using QuickTransferLibV2.Database;

namespace QuickTransferLibV2.Protocol
{
    [DataContract]
    public class Feedback_Request
    {
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = FeedbackProtocol.PROTOCOL_ID;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        [DataMember(Name = "SID", IsRequired = true, Order = 3)]
        public string _certigierID { get; set; }

        [DataMember(Name = "QC", IsRequired = true, Order = 4)]
        public string _feedback { get; set; }

        [DataMember(Name = "DN", IsRequired = true, Order = 5)]
        public string _deviceName { get; set; }

        [DataMember(Name = "VN", IsRequired = true, Order = 6)]
        public string _vendorInfo { get; set; }

        public Feedback_Request(string SID, string QC)
        {
            _certigierID = SID;
            // The text is UTF-8 encoded and then Base64 encoded, so any characters travel as
            // ASCII; "hi" becomes "aGk=".
            _feedback = Convert.ToBase64String(Encoding.UTF8.GetBytes(QC));
            _vendorInfo = QuickTransferLibV2.Misc.HelperDevice.GetVNString();
            // The device name is a fixed string, and only the vendor string comes from the device
            // helper.
            _deviceName = "Windows Phone";
        }
    }

    [DataContract]
    public class Feedback_Response
    {
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        [DataMember(Name = "RC", IsRequired = true)]
        public int _ResualtCode { get; set; }

        /// <summary>
        /// MSG may be absent from the reply, and _message then stays null.
        /// </summary>
        [DataMember(Name = "MSG", IsRequired = false)]
        public string _message { get; set; }
    }

    public class FeedbackProtocol : ProtocolBase<Feedback_Request,Feedback_Response>
    {
        public const int PROTOCOL_ID = 15;
        public const string Server_Path = "/api/setting/idea";
        public FeedbackProtocol(string SID, string QC, ProtocolResponseCallback<Feedback_Response> proRespCallback)
        {
            // The full address is a fixed host joined with Server_Path.
            m_ServerAddr = "http://ca.service.example" + Server_Path;
            m_ProRequestInfo = new Feedback_Request(SID, QC);
            m_RespCallback = proRespCallback;
        }
    }
}
