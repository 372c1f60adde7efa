/*
 * Builds the registration request for a phone number and country, signs it, and pairs it with the
 * register reply contract under RegisterProtocol. The request computes its time stamp and
 * signature in its own constructor. As a result, each new RegisterProtocol carries a signature
 * tied to the moment it was built.
 */
using System;
using System.Runtime.Serialization;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Cryptology;
using QuickTransferLibV2.Misc;

namespace QuickTransferLibV2.Protocol
{
    /******************************************************************/
    /*                 Register REQUEST API                           */
    /******************************************************************/
    
    [DataContract]
    public class Register_Request
    {
        /// <summary>
        /// Initialized before the constructor runs; PROTOCOL_ID here is 0, so "FID" is sent as 0.
        /// </summary>
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = RegisterProtocol.PROTOCOL_ID;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        [DataMember(Name = "PN", IsRequired = true, Order = 3)]
        public string _phoneNumber { get; set; }

        [DataMember(Name = "CL", IsRequired = true, Order = 4)]
        public int _countryID { get; set; }

        [DataMember(Name = "TM", IsRequired = true, Order = 5)]
        public string _locationTime { get; set; }

        [DataMember(Name = "MD", IsRequired = true, Order = 6)]
        public string _securityCode { get; set; }

        public Register_Request(string PN, int CN)
        {
            this._phoneNumber = PN;
            this._countryID = CN;
            this._locationTime = HelperDateTime.GetFormatDateTime(DateTime.Now.ToLocalTime());
            // Must run after _locationTime is set, because the hash reads it; swapping these two
            // lines would hash a null time stamp. The input is phone, time stamp and the
            // configured SecurityKey joined with no separator, so for phone "123" and stamp "T"
            // the hashed text is "123T" followed by the key. Changing that order or the time
            // format changes the value sent under "MD".
            this._securityCode = MD5Cryptology.CalcMD5HashCode(_phoneNumber + _locationTime + GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.SecurityKey);
        }
    }

    [DataContract]
    public class Register_Response
    {
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        [DataMember(Name = "RC", IsRequired = true)]
        public int _ResualtCode { get; set; }

        [DataMember(Name = "MSG", IsRequired = false)]
        public string _message { get; set; }

        [DataMember(Name = "REG", IsRequired = true)]
        public int _RegisterInfo { get; set; }

        [DataMember(Name = "DES", IsRequired = false)]
        public string _descriptInfo { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so it is left out of serialization and simply exposes
        /// _ResualtCode.
        /// </summary>
        public int ErrorCode { get { return _ResualtCode; } }
    }

    public class RegisterProtocol : ProtocolBase<Register_Request, Register_Response>
    {
        /************************/
        /*    Top some statment */
        /************************/

        public const int PROTOCOL_ID = 0;
        public const string Server_Path = "/api/account/register";

        /************************************/
        /*    Construction and protocol API */
        /************************************/

        public RegisterProtocol(string PN, int CN, ProtocolResponseCallback<Register_Response> proRespCallback)
        {
            this.m_ServerAddr = "http://ca.quicktransfer.example" + Server_Path;
            this.m_ProRequestInfo = new Register_Request(PN, CN);
            this.m_RespCallback = proRespCallback;
        }
    }
}
