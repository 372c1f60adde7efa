/*
 * Declares the reply contract for push protocol 21, which carries an image URL.
 * PushLoadImageProtocol binds that contract to PushProtocolBase and fixes its id by override.
 */
using System.Runtime.Serialization;

namespace QuickTransferLibV2.Protocol
{
    /**************************************************/
    /*                 Protocol ID : 21               */
    /**************************************************/

    [DataContract]
    public class PushLoadImage_Resposne
    {
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        /// <summary>
        /// Optional, so when "MI" is absent _messageID keeps the int default of 0.
        /// </summary>
        [DataMember(Name = "MI", IsRequired = false)]
        public int _messageID { get; set; }

        [DataMember(Name = "URL", IsRequired = true)]
        public string _imageURL { get; set; }
    }

    public class PushLoadImageProtocol : PushProtocolBase<PushLoadImage_Resposne>
    {
        /************************/
        /*    Top some statment */
        /************************/
        
        protected override int PUSH_PROTOCOL_ID { get { return 21; } }

        /************************************/
        /*    Construction and protocol API */
        /************************************/

        public PushLoadImageProtocol()
        {}
    }
}
