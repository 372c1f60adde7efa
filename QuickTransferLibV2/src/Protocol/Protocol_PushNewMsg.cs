using System;
using System.Runtime.Serialization;

namespace QuickTransferLibV2.Protocol
{
    /**************************************************/
    /*                 Protocol ID : 16               */
    /**************************************************/

    [DataContract]
    public class NewMessageInfo
    {
        /// <summary>
        /// _sendIndex is an unsigned 32-bit value, so it cannot hold a negative "SSN".
        /// </summary>
        [DataMember(Name = "SSN", IsRequired = true)]
        public UInt32 _sendIndex { get; set; }

        [DataMember(Name = "PID", IsRequired = true)]
        public long _pictureID { get; set; }

        [DataMember(Name = "PN", IsRequired = true)]
        public string _senderPhone { get; set; }

        [DataMember(Name = "TM", IsRequired = true)]
        public string _sendTime { get; set; }

        [DataMember(Name = "PC", IsRequired = true)]
        public string _message { get; set; }

        [DataMember(Name = "URL", IsRequired = true)]
        public string _imageURL { get; set; }

        [DataMember(Name = "LURL", IsRequired = true)]
        public string _thumbURL { get; set; }

        /// <summary>
        /// The only optional member of an entry; when "BURL" is missing, _backgroundURL stays null.
        /// </summary>
        [DataMember(Name = "BURL", IsRequired = false)]
        public string _backgroundURL { get; set; }
    }

    [DataContract]
    public class PushNewMsg_Resposne
    {
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        [DataMember(Name = "MI", IsRequired = false)]
        public int _messageID { get; set; }

        /// <summary>
        /// Required, but an empty array satisfies it, so code walking _msgList has to handle zero
        /// entries as well as many.
        /// </summary>
        [DataMember(Name = "Data", IsRequired = true)]
        public NewMessageInfo[] _msgList { get; set; }
    }

    public class PushNewMsgProtocol : PushProtocolBase<PushNewMsg_Resposne>
    {
        /************************/
        /*    Top some statment */
        /************************/
        
        protected override int PUSH_PROTOCOL_ID { get { return (int)ProtocolFuntionEnum.PushMessage; } }

        /************************************/
        /*    Construction and protocol API */
        /************************************/

        public PushNewMsgProtocol()
        {}
    }
}
