using System.Runtime.Serialization;


namespace QuickTransferLibV2.Protocol
{
	/// <summary>
	/// 获取用户注册信息默认请求命令
	/// </summary>
	[DataContract]
	public class GetUserInfo_Request
	{
		[DataMember(Name = "FID", IsRequired = true, Order = 1)]
		public int _functionID = 26;

		[DataMember(Name = "PV", IsRequired = true,Order=2)]
		public string _protocolVersion = "1.0";
		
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
