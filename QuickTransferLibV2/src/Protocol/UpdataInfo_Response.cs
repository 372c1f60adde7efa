/*
 * Defines the reply contract for a version update check. Every member is optional, so a reply
 * missing any key still deserializes, leaving the int members at 0 and the string members null.
 * Callers therefore cannot tell a missing "VS" apart from a size of 0.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace QuickTransferLibV2.Protocol
{
    /******************************************************************/
    /*                 Version update Response API                    */
    /******************************************************************/

    [DataContract]
    public class UpdataInfo_Response
    {
        [DataMember(Name = "RT", IsRequired = false)]
        public int _indexResponse { get; set; }

        [DataMember(Name = "RC", IsRequired = false)]
        public int _ResualtCode { get; set; }

        [DataMember(Name = "VN", IsRequired = false)]
        public string _longLinkAddress { get; set; }

        [DataMember(Name = "VD", IsRequired = false)]
        public string _descriptInfo { get; set; }

        [DataMember(Name = "VS", IsRequired = false)]
        public int _fileSize { get; set; }

        [DataMember(Name = "VURL", IsRequired = false)]
        public string _fileURL { get; set; }
    }
}
