/*
 * Ties the logout push message type to the PushLogonOut function ID.
 */
namespace QuickTransferLibV2.Protocol
{
	public class PushLogoutProtocol : PushProtocolBase<PushLogout_Resposne>
	{
		protected override int PUSH_PROTOCOL_ID { get { return (int)ProtocolFuntionEnum.PushLogonOut; } }
	}
}
