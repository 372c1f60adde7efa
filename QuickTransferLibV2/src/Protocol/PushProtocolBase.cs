/*
 * Decodes messages pushed by the server into typed objects. Each subclass supplies the function ID
 * it expects. GetResponseValue reads FID from the raw JSON and deserializes into T only when it
 * matches.
 */
using System.Runtime.Serialization;

using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Misc;

namespace QuickTransferLibV2.Protocol
{
	// ------------- logout -------------
	[DataContract]
	public class PushLogout_Resposne
	{
		[DataMember(Name = "FID", IsRequired = true)]
		public int _functionID { get; set; }

		[DataMember(Name = "MI", IsRequired = false)]
		public int _messageID { get; set; }

		[DataMember(Name = "DES", IsRequired = true)]
		public string _descriptInfo { get; set; }
	}

	public abstract class PushProtocolBase<T>
	{
		protected abstract int PUSH_PROTOCOL_ID { get; }

		public T GetResponseValue(string jsonValue)
		{
			int tempProID = -1;
			// A missing FID skips deserialization entirely, as does a FID belonging to another
			// push type.
			if (ProtocolBase_Serialize.GetIntItemValue("FID", jsonValue, out tempProID))
			{
				if (tempProID == PUSH_PROTOCOL_ID)
				{
					return ProtocolBase_Serialize.Deserialize<T>(jsonValue);
				}
			}

			// For class types such as PushLogout_Resposne this is null, which callers must check.
			return default(T);
		}
	}
}
