/*
 * Request and reply contracts for the push-verify call. FID is taken from
 * PushVerifyProtocol.PROTOCOL_ID.
 */
using System.Runtime.Serialization;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Protocol
{
	/// <summary>
	/// 查看推送
	/// </summary>
	[DataContract]
	public class PushVerify_Request
	{
		[DataMember(Name = "FID", IsRequired = true, Order = 1)]
		public int _functionID = PushVerifyProtocol.PROTOCOL_ID;

		[DataMember(Name = "PV", IsRequired = true,Order=2)]
		public string _protocolVersion = ParamConst.ProtocolVersion;
		
		/// <summary>
		/// Shares Order 2 with PV. Data contract serializers sort tied orders alphabetically, so PV
		/// is still written before SID.
		/// </summary>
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
