/*
 * Request body for protocol 26. FID and PV are set by field initializers and the constructor sets
 * only the SID, so the serialized order is FID, PV, SID.
 */
using System.Runtime.Serialization;
using QuickTransferLibV2.Configs;


namespace QuickTransferLibV2.Protocol
{
	/// <summary>
	/// 获取用户注册信息默认请求命令
	/// </summary>
	[DataContract]
	public class GetUserInfo_Request
	{
		[DataMember(Name = "FID", IsRequired = true, Order = 1)]
		public int _functionID = GetUserInfoProtocol.PROTOCOL_ID;

		[DataMember(Name = "PV", IsRequired = true,Order=2)]
		public string _protocolVersion = ParamConst.ProtocolVersion;
		
		[DataMember(Name = "SID", IsRequired = true, Order = 3)]
		public string _certigierID { get; set; }

		/// <summary>   
		/// 构造函数   
		/// </summary>   
		public GetUserInfo_Request(string SID)
		{
			_certigierID = SID;
		}     
	}
}
