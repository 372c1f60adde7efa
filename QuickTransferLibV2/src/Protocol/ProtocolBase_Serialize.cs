/*
 * Serialize writes the object through a DataContractJsonSerializer for T into a memory stream and
 * returns the bytes read back as UTF-8. Deserialize reverses this and swallows every exception, so
 * callers test the result for default(T) instead of catching. GetIntItemValue reads one field with
 * Newtonsoft's JObject, so it needs no contract type.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;

using Newtonsoft.Json.Linq;

namespace QuickTransferLibV2.Protocol
{
	/// <summary>
	///  协议对象与Json字符串之间的转换(按DataMember的名称、顺序和EmitDefaultValue)
	/// </summary>
	public static class ProtocolBase_Serialize
	{
		public static string Serialize<T>(T obj)
		{
			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
			using (MemoryStream ms = new MemoryStream())
			{
				serializer.WriteObject(ms, obj);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		// 空字符串、错误的Json或缺少必需的成员时返回default(T)
		public static T Deserialize<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return default(T);
			}

			try
			{
				DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
				using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
				{
					return (T)serializer.ReadObject(ms);
				}
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		// 读取Json最外层的整数项，读不到时返回false
		public static bool GetIntItemValue(string key, string json, out int value)
		{
			value = 0;
			try
			{
				// JObject.Parse throws on null, on malformed JSON or on a top-level array, and a
				// token that cannot convert to int also throws; each of these ends in the catch
				// with value 0.
				JToken token = JObject.Parse(json)[key];
				if (token == null)
				{
					return false;
				}
				value = (int)token;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
