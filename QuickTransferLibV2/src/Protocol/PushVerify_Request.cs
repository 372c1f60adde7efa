using System.Runtime.Serialization;

namespace QuickTransferLibV2.Protocol
{
	/// <summary>
	/// 查看推送
	/// </summary>
	[DataContract]
	public class PushVerify_Request
	{
		[DataMember(Name = "FID", IsRequired = true, Order = 1)]
		public int _functionID = 25;

		[DataMember(Name = "PV", IsRequired = true,Order=2)]
		public string _protocolVersion = "1.0";
		
		[DataMember(Name = "SID", IsRequired = true, Order = 2)]
		public string _certigierID { get; set; }

		/// <summary>   
		/// 构造函数   
		/// </summary>   
		public PushVerify_Request()
		{ }  
	}

	[DataContract]
	public class PushVerify_Response
	{
		[DataMember(Name = "FID", IsRequired = true)]
		public int _functionID { get; set; }

		[DataMember(Name = "RC", IsRequired = true)]
		public int _ResualtCode { get; set; }
	}
}
