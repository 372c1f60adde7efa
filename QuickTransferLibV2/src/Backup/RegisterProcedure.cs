/*
 * Starts registration of the current user's name with the configured language. The caller's
 * callback receives the response directly, and nothing is stored here.
 */
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Protocol;

namespace QuickTransferLibV2.Backup
{
    /// <summary>
    /// 注册当前用户(RegisterProtocol)
    /// </summary>
    public class RegisterProcedure
    {
        public static void RegisterUser(ProtocolResponseCallback<Register_Response> callback)
        {
            new RegisterProtocol(GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.UserName, (int)VariableParam.m_LocationLanguage, callback).ProtocolRun();
        }
    }
}
