/*
 * PushMsgReceivedProtocol casts PushMsgReceive to int for its PUSH_PROTOCOL_ID, so these are raw
 * int wire values.
 */
namespace QuickTransferLibV2.Protocol
{
    /// <summary>
    /// 长连接上服务器推送的协议号(FID)
    /// </summary>
    public enum ProtocolFuntionEnum
    {
        PushMessage = 16,
        PushMsgReceive = 18,
        PushMsgRead = 20,
        PushLogonOut = 22,
        PushVerifyCode = 25,
        PushVerifyMsg = 34,
    }
}
