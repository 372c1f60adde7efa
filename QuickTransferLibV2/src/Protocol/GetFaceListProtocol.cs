/*
 * Defines the face-list request, the nested response types, and a protocol that reshapes the
 * server's JSON before it is deserialized. PrepareJsonDeserialize copies FID, RC and MSG and reads
 * the first element of the Data array as a FaceList_Info. It then re-serializes the whole
 * response, so Data becomes an object with a FaceInfo property, the shape FaceList_Response
 * declares. Failures at either step are logged, not thrown.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Cryptology;
using QuickTransferLibV2.Logs;
using System.Diagnostics;

namespace QuickTransferLibV2.Protocol
{
    // 获取表情符号上行请求包
    [DataContract]
    public class FaceList_Request
    {
        [DataMember(Name = "FID", IsRequired = true, Order = 1)]
        public int _functionID = FaceListProtocol.PROTOCOL_ID;

        [DataMember(Name = "PV", IsRequired = true, Order = 2)]
        public string _protocolVersion = ParamConst.ProtocolVersion;

        [DataMember(Name = "SID", IsRequired = true, Order = 3)]			//机顶盒的ID
        public string _certigierID { get; set; }
        
        [DataMember(Name = "CL", IsRequired = true, Order = 4)]			// 所在地区
        public int _countryID { get; set; }


        public FaceList_Request(string SID, int CL)
        {
            this._certigierID = SID;
            this._countryID = CL;
        }
    }


    // 下行响应包
    [DataContract]
    public class FaceList_Response
    {
        [DataMember(Name = "FID", IsRequired = true)]
        public int _functionID { get; set; }

        [DataMember(Name = "RC", IsRequired = true)]
        public int _ResualtCode { get; set; }

        [DataMember(Name = "MSG", IsRequired = false)]
        public string _message { get; set; }


        [DataMember(Name = "Data", IsRequired = true)]
        public FaceList_Value _faceListValue { get; set; }

        /// <summary>
        /// Creating the Data holder here lets PrepareJsonDeserialize assign _faceListInfo on it
        /// without a null check.
        /// </summary>
        public FaceList_Response()
        {
            this._faceListValue = new FaceList_Value();
        }
    }


    // 下行响应包
    [DataContract]
    public class FaceList_Value
    {
        [DataMember(Name = "FaceInfo", IsRequired = true)]
        public FaceList_Info _faceListInfo { get; set; }
    }

    // 下行响应包
    [DataContract]
    public class FaceList_Info
    {
        [DataMember(Name = "SFV", IsRequired = true)]
        public int _faceVersion { get; set; }

        [DataMember(Name = "NUM", IsRequired = true)]
        public int _totalFace { get; set; }


        [DataMember(Name = "info", IsRequired = true)]
        public FaceListItem[] _faceListValue { get; set; }
    }


    [DataContract]
    public class FaceListItem
    {
        [DataMember(Name = "PID", IsRequired = true)]
        public long _faceId { get; set; }


        [DataMember(Name = "NAME", IsRequired = true)]
        public string _faceName { get; set; }


        [DataMember(Name = "CPUL", IsRequired = true)]
        public string _thumbURL { get; set; }


        [DataMember(Name = "CPU", IsRequired = true)]
        public string _faceURL { get; set; }
    }

    // 获取表情符号类
    public class FaceListProtocol : ProtocolBase<FaceList_Request, FaceList_Response>
    {
        // 协议ID
        internal const int PROTOCOL_ID = 8;
		internal const string Server_Path = "/api/facingget";


        // 构造函数
        public FaceListProtocol(string SID, int CL, ProtocolResponseCallback<FaceList_Response> proRespCallback)
        {
            // 协议服务器地址
            this.m_ServerAddr = SERVER_ADDRESS + Server_Path;
            
            // 协议请求包
            this.m_ProRequestInfo = new FaceList_Request(SID, CL);

            // 协议处理时的回调
            this.m_RespCallback = proRespCallback;
        }

        // json数据反序列化时的处理
        protected override string PrepareJsonDeserialize(string jsonString)
        {
            // 如果服务器返回的JSON包不为空的话，将数据反序列化，填充到对应的ResoponObject包里
            if (string.IsNullOrEmpty(jsonString))
            {
                Debug.WriteLine("HttpClient response content null");
                // A null or empty body turns into an empty string instead of being parsed.
                return "";
            }
			// Kept as the return value if parsing fails, so a body that cannot be reshaped is
			// passed on unchanged.
			string formattedJsonString = jsonString;

            try
            {
                FaceList_Response faceListResObj = new FaceList_Response();

                JObject objs = JObject.Parse(jsonString);

                // An explicit int cast on a missing key throws, which jumps to the outer catch and
                // returns the original text.
                faceListResObj._functionID = (int)objs["FID"];
                faceListResObj._ResualtCode = (int)objs["RC"];
                faceListResObj._message = (string)objs["MSG"];

                JToken jt = objs["Data"];

                try
                {
                    // For example, a Data of [ {"SFV":3,"NUM":2,"info":[...]} ] gives a
                    // FaceList_Info with version 3 and a count of 2. If Data is empty or not an
                    // array, the error is logged, _faceListInfo stays null, and the header fields
                    // are still written out.
                    faceListResObj._faceListValue._faceListInfo = JsonConvert.DeserializeObject<FaceList_Info>(jt[0].ToString());
                }
                catch (Exception exp)
                {
                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, exp.Message);
                }
                // Json.NET honours the DataMember names, so the output uses the FID, RC, MSG,
                // Data, FaceInfo, SFV, NUM and info keys that the response contract declares.
                formattedJsonString = JsonConvert.SerializeObject(faceListResObj, Formatting.Indented);
            }
            catch (Exception exp)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, exp.Message);
            }

            return formattedJsonString;
        }

        /*  序列化调用方法: JsonConvert.SerializeObject(Object)
         *  反序列化调用方法: JsonConvert.DeserializeObject<T>(String)
*/
    }
}
