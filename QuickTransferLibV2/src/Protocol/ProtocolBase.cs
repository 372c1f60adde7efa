/*
 * Runs one request/response exchange with the server, for request type T and response type S.
 * ProtocolRun serializes m_ProRequestInfo to JSON and sends it to m_ServerAddr through a new
 * NetHttpInterface, either as text or as a multipart body with an optional file. OnTaskComleted
 * receives the outcome, which then flows through JsongStringToObject and PreProcessRespContent
 * into m_RespCallback. Subclasses set the request, the callback and the address before calling
 * ProtocolRun, and may override the virtual hooks to reshape the JSON on the way out or in.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.ComponentModel;

using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Protocol;
using System.IO;

namespace QuickTransferLibV2.Protocol
{
	/// <summary>
	///  当收到服务器回应多个包时调用的函数(该委托函数会在协议线程内运行)
	/// </summary>
	public delegate void ProtocolResponseCallback<S>(S respContent, Exception ex, string svrResponse = "");

	public class ProtocolBase<T, S>
	{
		protected const string SERVER_ADDRESS = ParamConst.ServerIpAddress;
		protected string m_ServerAddr = string.Empty;		// 不应该在协议中进行比配，应该通过配置类进行比配
		/// <summary>
		/// Replaced on each run, so Cancel and IsProtocolBusy act only on the latest one.
		/// </summary>
		protected NetHttpInterface m_HttpInterface;

		protected T m_ProRequestInfo { get; set; }
		protected ProtocolResponseCallback<S> m_RespCallback { get; set; }

		/// <summary>
		/// Parsed in place of the server's reply whenever m_UsedDebugJsonString is true.
		/// </summary>
		protected virtual string m_DebugString { get; set; }
		protected virtual bool m_UsedDebugJsonString { get; set; }	// 在ping服务器时使用

		// 传输给Http Helper 的字符串
		private string m_RequestString { get; set; }

#region ------------ Virutal Util Functions -----------------

		// 将当前发送的数据进行Json字符串，传输时直接传该值.这里面处理对字符串的转换操作
		protected string ObjectToJsonString()
		{
			// FilterUriString receives the serializer's JSON, and its result is what gets sent.
			byte[] tempUTF8Bytes = System.Text.Encoding.UTF8.GetBytes(FilterUriString(ProtocolBase_Serialize.Serialize(m_ProRequestInfo)));
			return System.Text.Encoding.UTF8.GetString(tempUTF8Bytes, 0, tempUTF8Bytes.Length);
		}

		// 如果不同的服务器是由base64进行传输，则可以通过改方式进行转换
		protected virtual string FilterUriString(string unFilterJson)
		{
			return unFilterJson;
		}

		// 从服务器接受到Json字符串：1)filter(由base64转换回来的)  2)异常时服务器直接发回的字符串，此时不进行处理
		protected virtual string PrepareJsonDeserialize(string jsonString)
		{
			return jsonString;
		}


		// 将获得的服务器回应的Json 反序列化为实际的类对象
		protected virtual S JsongStringToObject(string jsonString)
		{
			S dataBack = default(S);

			// In debug mode the server text is ignored, even on the error paths where that text is
			// empty.
			if (m_UsedDebugJsonString)
			{
				Logger.LoggerToFile(LOGGER_LEVEL.DEBUG, "Used Debug Json String:\n{0}", m_DebugString);
				dataBack = ProtocolBase_Serialize.Deserialize<S>(m_DebugString);
			}
			else
			{
				string prepareJson =  PrepareJsonDeserialize(jsonString);
				dataBack = ProtocolBase_Serialize.Deserialize<S>(prepareJson);
			}

			return dataBack;
		}

		// 得到从服务器获得并反序列化后的对象，这时，有机会对这个信息重新处理并进行
		// 通知显示
		protected virtual S PreProcessRespContent(S respContent)
		{
			return respContent;
		}

		protected void ResponseCallback(string respContent, Exception ex, string svrResponse ="")
		{
			// Without a callback, the reply is not deserialized at all.
			if (m_RespCallback != null)
			{
				S tempRespValue = PreProcessRespContent(JsongStringToObject(respContent));
				m_RespCallback(tempRespValue, ex, svrResponse);
			}
		}

		protected void OnTaskComleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// 事件回应时是异步的，在这里只是单一的方式调用而已
			if (e.Cancelled)
			{
				// Cancellation is checked before Error. Both of these paths pass an empty reply
				// and no svrResponse.
				ResponseCallback(string.Empty, e.Error);
				Logger.LoggerToFile("tastk.............Complete by Cancle");
			}
			else if (e.Error != null)
			{
				ResponseCallback(string.Empty, e.Error);
				Logger.LoggerToFile("tastk.............Complete Error:" + e.Error.Message);
			}
			else
			{
				// e.Result is read only in this branch, because RunWorkerCompletedEventArgs.Result
				// throws when the work was cancelled or failed.
				DebugProtocol(e.Result.ToString());
				ResponseCallback(e.Result.ToString(), null, e.Result.ToString());
			}
		}
#endregion


		// 开始发送请求命令
		public virtual void ProtocolRun()
		{
			// Creating a new interface for each run lets the object run again; an earlier request
			// is not stopped.
			m_HttpInterface = new NetHttpInterface();
			m_RequestString = ObjectToJsonString();
			m_HttpInterface.BegingHttpInterfaceInvoke(m_ServerAddr, m_RequestString, null, OnTaskComleted);
		}
		// 使用Http 录入文件方式进行传输
		protected void ProtocolRun(string addionContent, bool bUsedDefaultName = false)
		{
			StringBuilder sb = new StringBuilder();
			bool bAddition = false;
			// construct the Http request content
			//--*****************************B44EFB158411
			//Content-Disposition: form-data; name="Data"
			//
			//___jsonstring____
			//--*****************************B44EFB158411
			//Content-Disposition: form-data; name="filename"; filename="Userhead.jpg"
			//Content-Type: image/jpg
			//
			//....image Binary Data....
			//--*****************************B44EFB158411--

			if (addionContent != null && GlobalConfigInstance.m_IsolatedStorage.FileExists(addionContent))
			{
				// The file part is added only when the path is non-null and exists in isolated
				// storage; otherwise only the Data part is sent.
				bAddition = true;
			}

			sb.AppendLine("--" + ParamConst.HttpBoundary);
			sb.AppendLine("Content-Disposition: form-data; name=\"Data\"");
			sb.AppendLine();
			sb.AppendLine(ObjectToJsonString());

			if (bAddition)
			{
				sb.AppendLine("--" + ParamConst.HttpBoundary);

				// True sends the file's own name, and false sends the fixed name Userhead.jpg.
				if (bUsedDefaultName)
				{
					sb.AppendLine("Content-Disposition: form-data; name=\"filename\"; filename=\"" + System.IO.Path.GetFileName(addionContent) + "\"");
				}
				else
				{
					sb.AppendLine("Content-Disposition: form-data; name=\"filename\"; filename=\"Userhead.jpg\"");
				}
				sb.AppendLine("Content-Type: image/jpg");
			}
			// This blank line ends the file part's headers. Without a file, it simply follows the
			// JSON.
			sb.AppendLine();

			byte[] httpContentBytes = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
			// Starts with CRLF so that the closing boundary sits on its own line after the file
			// bytes.
			byte[] httpEndByte = System.Text.Encoding.UTF8.GetBytes("\r\n--" + ParamConst.HttpBoundary + "--\r\n");


			// 构造数据流
			MemoryStream streamToServer = new MemoryStream();

			// The body is written in this order: the text parts, then the file bytes, then the
			// closing boundary.
			streamToServer.Write(httpContentBytes, 0, httpContentBytes.Length);
			// 追加数据流
			if (bAddition)
			{
				using (System.IO.Stream fileStream = GlobalConfigInstance.m_IsolatedStorage.OpenFile(addionContent,
																						System.IO.FileMode.Open,
																						System.IO.FileAccess.Read,
																						System.IO.FileShare.Read))
				{
					fileStream.CopyTo(streamToServer);
				}
			}

			streamToServer.Write(httpEndByte, 0, httpEndByte.Length);
			streamToServer.Seek(0, System.IO.SeekOrigin.Begin);

			m_HttpInterface = new NetHttpInterface();
			// Gives m_RequestString the text of the body without the file bytes, for the debug
			// length.
			sb.AppendLine("\r\n--" + ParamConst.HttpBoundary + "--");
			m_RequestString = sb.ToString();
			m_HttpInterface.BegingHttpInterfaceInvoke(m_ServerAddr, streamToServer.ToArray(), null, OnTaskComleted, true);
			streamToServer.Close();
		}


		/// <summary>
		/// Does nothing before the first run.
		/// </summary>
		public void Cancel()
		{
			if (m_HttpInterface != null)
			{
				m_HttpInterface.StopHttpWorker();
			}
		}

		public bool IsProtocolBusy()
		{
			// Returns false before any run; after that, it returns whatever the latest interface
			// reports.
			return m_HttpInterface != null && m_HttpInterface.IsRunning();
		}

		/// <summary>
		/// Called only for successful replies, from OnTaskComleted.
		/// </summary>
		private void DebugProtocol(string svrResponse)
		{
			Logger.LoggerToFile(LOGGER_LEVEL.DEBUG, "--------------{0}--------------", this.ToString());
			Logger.LoggerToFile(LOGGER_LEVEL.DEBUG, "Server:[{0}]", m_ServerAddr);
			Logger.LoggerToFile(LOGGER_LEVEL.DEBUG, "Request length:[{0}]", m_RequestString == null ? 0 : m_RequestString.Length);
			Logger.LoggerToFile(LOGGER_LEVEL.DEBUG, "Response:[{0}]", svrResponse);
			Logger.LoggerToFile(LOGGER_LEVEL.DEBUG, "--------------------------------------------");
		}
	}
}
