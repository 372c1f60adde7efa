/*
 * Requests the current user's profile (protocol 26) using only the SID, then post-processes the
 * typed reply. PreProcessRespContent returns the same object after decoding the nickname from
 * Base64 into UTF-8 text.
 */
using System;
using System.Text;

using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Misc;

namespace QuickTransferLibV2.Protocol
{
	/// 获取用户服务器协议
	public class GetUserInfoProtocol : ProtocolBase<GetUserInfo_Request, GetUserInfo_Response>
	{
		public const int PROTOCOL_ID = 26;
		public const string Server_Path = "/api/user/get";

		/// <summary>   
		/// 获取用户信息   
		/// </summary>   
		/// <param name="SID">用户的认证ID</param>   
		public GetUserInfoProtocol(string SID,
										   ProtocolResponseCallback<GetUserInfo_Response> proRespCallback)
		{
			m_ServerAddr = "http://ca.quicktransfer.example" + Server_Path;
			m_ProRequestInfo = new GetUserInfo_Request(SID);
			m_RespCallback = proRespCallback;
		}

		// 当服务器的回应首先通过该函数，
		// 1. 将NickName从base64转回
		protected override GetUserInfo_Response PreProcessRespContent(GetUserInfo_Response respContent)
		{
			// A null reply passes through as null.
			if (respContent == null)
			{
				return null;
			}

			// Decoding happens only when RegexFormat.IsVaildString accepts the value with argument
			// 0. Otherwise the nickname is left as received.
			if (RegexFormat.IsVaildString(respContent._nikename, 0))
			{
				// Text that is not valid Base64 throws FormatException here, and this method does
				// not catch it.
				byte[] tempDeText = Convert.FromBase64String(respContent._nikename);
				respContent._nikename = Encoding.UTF8.GetString(tempDeText, 0, tempDeText.Length);
			}

			return respContent;
		}
	}
}
