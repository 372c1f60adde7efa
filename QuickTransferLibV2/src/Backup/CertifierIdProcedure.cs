/*
 * Logs on as the current user. When the response reports success and carries registration data, it
 * records the long-link server endpoint in VariableParam before passing the response on to the
 * caller.
 */
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Database;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Protocol;

namespace QuickTransferLibV2.Backup
{
    /// <summary>
    /// 获取认证号：认证号是当前用户登录(LogonProtocol)回应的SID，同时得到长连接服务器的地址(CIP)
    /// </summary>
    public class CertifierIdProcedure
    {
        public static void GetCertifierId(ProtocolResponseCallback<Logon_Response> callback)
        {
            UserInfo user = GlobalConfigInstance.LogonUserInfo.CurrentUserInfo;
            new LogonProtocol(user.UserName, user.UserPassword, (int)VariableParam.m_LocationLanguage, (resp, ex, svrResponse) =>
            {
                if (resp != null && resp.ErrorCode == (int)ErrCodeEnum.Success && resp._logonValue._registerInfo != null)
                {
                    VariableParam.m_LongLinkServer = HelperMisc.GetIPEndPoint(resp._logonValue._registerInfo._longLinkAddress);
                }
                // This runs on every outcome, so the caller must cope with a null resp or an
                // exception.
                callback(resp, ex, svrResponse);
            }).ProtocolRun();
        }
    }
}
