/*
 * Request body for the activity-detail call. The DataMember Order values fix the serialized
 * sequence as FID, PV, SID, AID, RC, TYPE, CL, RN and POS. FID and PV come from field
 * initializers, so only the seven constructor arguments vary between requests.
 */
using System.Runtime.Serialization;
using QuickTransferLibV2.Configs;


namespace QuickTransferLibV2.Protocol
{
	[DataContract]
	public class ClubGetDetail_Request
	{
		[DataMember(Name = "FID", IsRequired = true, Order = 1)]
		public int _functionID = ClubGetDetailProtocol.PROTOCOL_ID;

		[DataMember(Name = "PV", IsRequired = true,Order=2)]
		public string _protocolVersion = ParamConst.ProtocolVersion;
		
		[DataMember(Name = "SID", IsRequired = true, Order = 3)]
		public string _certigierID { get; set; }

		[DataMember(Name = "AID", IsRequired = true, Order = 4)]
		public long _clubID { get; set; }

		[DataMember(Name = "RC", IsRequired = true, Order = 5)]
		public int _clubKind { get; set; }

		[DataMember(Name = "TYPE", IsRequired = true, Order = 6)]
		public int _clubType { get; set; }

		[DataMember(Name = "CL", IsRequired = true, Order = 7)]
		public int _countryID { get; set; }

		/// <summary>
		/// RN and POS are required members and are serialized whatever TYPE is. Callers must pass
		/// values for them even when TYPE is not 3.
		/// </summary>
		[DataMember(Name = "RN", IsRequired = true, Order = 8)]
		public int _getItems { get; set; }

		[DataMember(Name = "POS", IsRequired = true, Order = 9)]
		public int _getPos { get; set; }

		public ClubGetDetail_Request(string SID, long AID, int RC, int TYPE, int CL, int RN, int POS)
		{
			_certigierID = SID;
			_clubID = AID;
			_clubKind = RC;
			_clubType = TYPE;
			_countryID = CL;
			_getItems = RN;
			_getPos = POS;
		}
	}
}
