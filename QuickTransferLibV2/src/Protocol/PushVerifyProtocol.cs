/*
 * Builds and checks the push-verify exchange. GetFormatData serializes a request holding the given
 * id, and CheckVerifyCode deserializes a reply and returns its result code.
 */
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Database;

namespace QuickTransferLibV2.Protocol
{
    public class PushVerifyProtocol
    {
        public const int PROTOCOL_ID = 25;

        public static string GetFormatData(string certigierID)
        {
            PushVerify_Request requestObj = new PushVerify_Request
            {
                _certigierID = certigierID
            };
            // A trailing NUL character terminates the serialized text.
            return ProtocolBase_Serialize.Serialize<PushVerify_Request>(requestObj) + "\0";
        }
        public static int CheckVerifyCode(string jsonString)
        {
            PushVerify_Response respObj = ProtocolBase_Serialize.Deserialize<PushVerify_Response>(jsonString);

            // Any reply whose FID is not 25 yields -1 instead of its result code.
            if (respObj._functionID == PushVerifyProtocol.PROTOCOL_ID)
            {
                return respObj._ResualtCode;
            }
            else
            {
                return -1;
            }
        }
    }
}
