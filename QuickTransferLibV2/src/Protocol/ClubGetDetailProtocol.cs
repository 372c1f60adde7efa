/*
 * Builds the activity-detail request (protocol 29) and rewrites the server's reply before it is
 * deserialized. The constructor packs its arguments into a ClubGetDetail_Request and stores it,
 * the full server address and the callback in the inherited fields m_ServerAddr, m_ProRequestInfo
 * and m_RespCallback. PrepareJsonDeserialize parses the reply and sorts each item of its Data
 * array by its RT value into one of two slots of a new ClubGetDetail_Response. It then returns
 * that object re-serialized as indented JSON.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Internet;

namespace QuickTransferLibV2.Protocol
{
	/// <summary>
	/// 获取活动的服务器协议
	/// </summary>
	public class ClubGetDetailProtocol : ProtocolBase<ClubGetDetail_Request, ClubGetDetail_Response>
	{
		public const int PROTOCOL_ID = 29;
		public const string Server_Path = "/api/activity/get";

		/// <summary>   
		/// 构造函数   
		/// </summary>   
		/// <param name="SID"></param>
		/// <param name="AID"></param>   
		/// <param name="RC">	请求对象类型码 0:请求主页信息,1:请求查看活动的全部图片</param>
		/// <param name="TYPE">TYPE 1:请求主页广告,2:	请求主页底部信息 3:请求主页活动列表[TYPE]</param>
		/// <param name="CL">请求对象国家码 0:请求中国活动 1:	请求外国活动[CL]</param>
		/// <param name="RN">当TYPE为3时必须指定，要求获取活动的个数</param>
		/// <param name="POS">  当TYPE为3时必须指定，从此点开始获取活动的个数</param>
		public ClubGetDetailProtocol(string SID, long AID, int RC, int TYPE, int CL, int RN, int POS,
										ProtocolResponseCallback<ClubGetDetail_Response> proRespCallback)
		{
			m_ServerAddr = "http://ca.quicktransfer.example" + Server_Path;
			m_ProRequestInfo = new ClubGetDetail_Request(SID, AID, RC, TYPE, CL, RN, POS);
			m_RespCallback = proRespCallback;
		}

		protected override string PrepareJsonDeserialize(string jsonString)
		{
			// Null and empty input both give an empty string rather than null.
			if (string.IsNullOrEmpty(jsonString))
			{
				return "";
			}

            // ClubInfo和ClubAdvInfo类型的数据破坏了Json的格式。这里根据RT进行数据的处理。
			string tempResultString = jsonString;
            // Any failure in this block is logged and the untouched input string is returned. Such
            // failures include a missing FID, RC or RT, a Data value that is null, or an item that
            // is not an object.
            try
			{
				ClubGetDetail_Response tempRespResult = new ClubGetDetail_Response();
                
				JObject tempJsonObject = JObject.Parse(jsonString);
				tempRespResult._functionID = (int)tempJsonObject["FID"];
				tempRespResult._ResualtCode = (int)tempJsonObject["RC"];
				tempRespResult._message = (string)tempJsonObject["MSG"];
                                
				JToken dataToken = tempJsonObject["Data"];
				// Items whose RT is neither 0 nor 1 are dropped. If two items share an RT, the
				// later one overwrites the earlier.
				foreach (JToken jToken in dataToken)
				{
					// The item is parsed a second time only to read RT. The typed copy below comes
					// from the same item text.
					JObject tempDataJsonObject = JObject.Parse(jToken.ToString());
					if ((int)tempDataJsonObject["RT"] == 0)
					{
                        tempRespResult._clubDetailValue._clubInfo =	JsonConvert.DeserializeObject<ClubInfo>(jToken.ToString());
					}
					else if ((int)tempDataJsonObject["RT"] == 1)
					{
						tempRespResult._clubDetailValue._clubAdvInfo =	JsonConvert.DeserializeObject<ClubAdvInfo>(jToken.ToString());
					}
				}
                // Json.NET honours the DataContract names, so the output keeps FID, RC and MSG.
                // Data becomes an object with ADVINFO and CLUBINFO keys instead of an array.
                tempResultString = JsonConvert.SerializeObject(tempRespResult, Newtonsoft.Json.Formatting.Indented);
			}
			catch (Exception ex)
			{
				Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
			}

			return tempResultString;
		}
	}
}
