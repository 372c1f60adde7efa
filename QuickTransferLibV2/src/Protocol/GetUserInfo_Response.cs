/*
 * Reply contract for the user-info call. Only RC is required. Any other field the server leaves
 * out stays null for strings and 0 for FID.
 */
using System.Runtime.Serialization;


namespace QuickTransferLibV2.Protocol
{
	[DataContract]
	public class GetUserInfo_Response
	{
		[DataMember(Name = "FID", IsRequired = false)]
		public int _functionID { get; set; }

		[DataMember(Name = "RC", IsRequired = true)]
		public int _ResualtCode { get; set; }

		[DataMember(Name = "MSG", IsRequired = false)]
		public string _message { get; set; }

		[DataMember(Name = "AREA", IsRequired = false)]
		public string _location { get; set; }

		[DataMember(Name = "EMAIL", IsRequired = false)]
		public string _email { get; set; }

		[DataMember(Name = "BIRTHDAY", IsRequired = false)]
		public string _birthday { get; set; }

		[DataMember(Name = "COMPANY", IsRequired = false)]
		public string _company { get; set; }

		[DataMember(Name = "SEX", IsRequired = false)]
		public string _sex { get; set; }

		/// <summary>
		/// The server sends NN Base64-encoded. GetUserInfoProtocol.PreProcessRespContent replaces
		/// it in place with the decoded text.
		/// </summary>
		[DataMember(Name = "NN", IsRequired = false)]
		public string _nikename { get; set; }

		[DataMember(Name = "URL", IsRequired = false)]
		public string _headIcon { get; set; }

		[DataMember(Name = "PN", IsRequired = false)]
		public string _phoneNumber { get; set; }
	}
}
