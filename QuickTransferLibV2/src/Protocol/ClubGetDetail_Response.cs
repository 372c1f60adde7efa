/*
 * Data contracts for the activity-detail reply, in the shape produced by
 * ClubGetDetailProtocol.PrepareJsonDeserialize. ClubGetDetail_Response holds one ClubDetail. That
 * ClubDetail has a slot for a ClubInfo, filled from the item with RT 0, and a slot for a
 * ClubAdvInfo, filled from the item with RT 1. Either slot stays null when no matching item
 * arrived. ClubInfo carries paging values and an array of picture entries.
 */
using System.Runtime.Serialization;

namespace QuickTransferLibV2.Protocol
{
	[DataContract]
	public class ClubInfo
	{
		[DataMember(Name = "RT", IsRequired = true)]
		public int _indexResponse { get; set; }

		[DataMember(Name = "RANUM", IsRequired = true )]
		public int _itemsNumber { get; set; }

		[DataMember(Name = "HN", IsRequired = true)]
		public int _haveNextItem { get; set; }

		/// <summary>
		/// Position to pass as POS in the next request when HN reports more items.
		/// </summary>
		[DataMember(Name = "POS", IsRequired = true)]
		public int _nextPos { get; set; }

		/// <summary>
		/// This nested key is also named Data, but inside a ClubInfo it holds the picture list.
		/// </summary>
		[DataMember(Name = "Data", IsRequired = true)]
		public ClubDetailCotent[] _clubDetialList { get; set; }
	}

	[DataContract]
	public class ClubDetailCotent
	{
		[DataMember(Name = "PN", IsRequired = false)]
		public string _pictureName { get; set; }

		[DataMember(Name = "PID", IsRequired = true)]
		public long _pictureId { get; set; }

		[DataMember(Name = "PW", IsRequired = true)]
		public int _pictureWidth { get; set; }

		[DataMember(Name = "PH", IsRequired = true)]
		public int _pictureHeigh { get; set; }

		[DataMember(Name = "URL", IsRequired = true)]
		public string _pictureImageURL { get; set; }
	}

	[DataContract]
	public class ClubAdvInfo
	{
		[DataMember(Name = "RT", IsRequired = true)]
		public int _indexResponse { get; set; }

		/// <summary>
		/// The RC inside an advert item, separate from the RC of the whole reply.
		/// </summary>
		[DataMember(Name = "RC", IsRequired = true)]
		public int _ResualtCode { get; set; }

		[DataMember(Name = "TID", IsRequired = false)]
		public long _advId { get; set; }

		[DataMember(Name = "ADVN", IsRequired = false)]
		public string _advName { get; set; }

		[DataMember(Name = "CPU", IsRequired = true)]
		public string _advImageURL { get; set; }

		[DataMember(Name = "VURL", IsRequired = false)]
		public string _advExtrenInfo { get; set; }
	}

	[DataContract]
	public class ClubDetail
	{
		/// <summary>
		/// These keys exist only in the JSON rebuilt by PrepareJsonDeserialize, which turns the
		/// RT-tagged item array into this object.
		/// </summary>
		[DataMember(Name = "ADVINFO", IsRequired = false)]
		public ClubAdvInfo _clubAdvInfo;

		[DataMember(Name = "CLUBINFO", IsRequired = false)]
		public ClubInfo _clubInfo;

		/// <summary>
		/// Has no DataMember, so under the DataContract opt-in it is neither written nor read
		/// during serialization.
		/// </summary>
		public long _clubId { get; set; }
	}

	[DataContract]
	public class ClubGetDetail_Response
	{
		[DataMember(Name = "FID", IsRequired = true)]
		public int _functionID { get; set; }

		[DataMember(Name = "RC", IsRequired = true)]
		public int _ResualtCode { get; set; }

		[DataMember(Name = "MSG", IsRequired = false)]
		public string _message { get; set; }

		[DataMember(Name = "Data", IsRequired = true)]
		public ClubDetail _clubDetailValue { get; set; }

		public ClubGetDetail_Response()
		{
			// Creates the ClubDetail up front so PrepareJsonDeserialize can assign both slots
			// without a null check.
			_clubDetailValue = new ClubDetail();
		}
	}
}
