/*
 * Defines the request and reply contracts for the picture-detail call, plus a protocol object that
 * ties them to a server path. The ClubGetPicDetailProtocol constructor builds a
 * ClubGetPicDetail_Request from its three arguments. It stores that request, the target address
 * and the reply callback in fields inherited from ProtocolBase. None of the types here send
 * anything themselves; they only hold what the request needs and describe the shape the reply must
 * have.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Protocol
{
    /******************************************************************/
    /*                 ClubGetPicDetail 顯示圖片資訊                  */
    /******************************************************************/

    [DataContract]
    public class ClubGetPicDetail_Request
    {
        /// <summary>
        /// Field initializers run before the constructor body, so every request carries PROTOCOL_ID
        /// (30) under "FID" and the protocol version under "PV" without the caller setting them.
        /// Order puts these two first among the keys.
        /// </summary>
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = ClubGetPicDetailProtocol.PROTOCOL_ID;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        [DataMember(Name = "SID", IsRequired = true, Order = 3)]
        public string _certigierID { get; set; }

        [DataMember(Name = "PID", IsRequired = true, Order = 4)]
        public long _pictureID { get; set; }

        [DataMember(Name = "CL", IsRequired = true, Order = 5)]
        public int _countryID { get; set; }

        /// <summary>
        /// Copies the three arguments straight into the members keyed "SID", "PID" and "CL" with no
        /// checks, so a null SID is kept as null.
        /// </summary>
        public ClubGetPicDetail_Request(string SID, long PID, int CL)
        {
            this._certigierID = SID;
            this._pictureID = PID;
            this._countryID = CL;
        }
    }

    /// <summary>
    /// Keys marked IsRequired must be present for a data-contract-aware deserializer to accept the
    /// reply. "PC" is the only optional one, and when it is absent _pictureContent stays null.
    /// </summary>
    [DataContract]
    public class ClubGetPicDetail_Response
    {
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        [DataMember(Name = "RC", IsRequired = true)]
        public int _ResualtCode { get; set; }

        [DataMember(Name = "MSG", IsRequired = true)]
        public string _message { get; set; }

        [DataMember(Name = "SN", IsRequired = true)]
        public string _clubId { get; set; }

        [DataMember(Name = "URL", IsRequired = true)]
        public string _imageURL { get; set; }

        [DataMember(Name = "SCAN", IsRequired = true)]
        public int _scanCount { get; set; }

        [DataMember(Name = "HASLIKE", IsRequired = true)]
        public int _hasLike { get; set; }

        [DataMember(Name = "LIKE", IsRequired = true)]
        public int _likeCount { get; set; }

        [DataMember(Name = "TT", IsRequired = true)]
        public int _tranCount { get; set; }

        [DataMember(Name = "PC", IsRequired = false)]
        public string _pictureContent { get; set; }

        [DataMember(Name = "PN", IsRequired = true)]
        public string _phoneNumber { get; set; }
    }

    public class ClubGetPicDetailProtocol : ProtocolBase<ClubGetPicDetail_Request, ClubGetPicDetail_Response>
    {
        /************************/
        /*    Top some statment */
        /************************/

        public const int PROTOCOL_ID = 30;
        public const string Server_Path = "/api/activity/picdetail";

        /************************************/
        /*    Construction and protocol API */
        /************************************/

        public ClubGetPicDetailProtocol(string SID, long PID, int CL, ProtocolResponseCallback<ClubGetPicDetail_Response> proRespCallback)
        {
            // The full address is the fixed host string followed by Server_Path, so editing
            // Server_Path alone moves this call to another route on the same host.
            this.m_ServerAddr = "http://ca.quicktransfer.example" + Server_Path;
            this.m_ProRequestInfo = new ClubGetPicDetail_Request(SID, PID, CL);
            this.m_RespCallback = proRespCallback;
        }
    }
}
