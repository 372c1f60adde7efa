/*
 * Posts a byte payload to a URL on a single BackgroundWorker and hands the UTF-8 decoded response
 * to a caller callback. BegingHttpInterfaceInvoke stores the URL, payload, callbacks and multipart
 * flag in fields, then starts the worker. HttpTransfer_DoWork begins the request and blocks on
 * m_SyncInteraction until a callback sets it or the configured timeout passes. Errors from every
 * stage land in m_transferException, and OnTaskComleted reruns the worker while that field is set
 * and retries remain, then reports the result and any error. Each instance handles one call at a
 * time: starting again while busy returns -1.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Threading;
using System.Net;
using System.IO;

using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Internet
{
    /// <summary>
    /// Http数据接口类
    /// </summary>
    public class NetHttpInterface
    {
        /// <summary>
        /// 异步http数据交换对象
        /// </summary>
        private AutoResetEvent m_SyncInteraction = new AutoResetEvent(false);

        /// <summary>
        /// The one worker reused for every call; IsRunning reads its busy state, and its completion
        /// drives the retry loop in OnTaskComleted.
        /// </summary>
        private BackgroundWorker m_backWorkder = new BackgroundWorker();
       
        /// <summary>
        /// 速度进度百分比发生改变事件
        /// </summary>
        private ProgressChangedEventHandler m_OnProgressChanged;

        /// <summary>
        /// 任务完成事件
        /// </summary>
        private RunWorkerCompletedEventHandler m_onWorkComleted;

        /// <summary>
        /// 传输异常
        /// </summary>
        private Exception m_transferException;

        /// <summary>
        /// 服务器URL
        /// </summary>
        private string m_ServerURL = String.Empty;

        /// <summary>
        /// 发送内容
        /// </summary>
        private string m_RequeseContent = string.Empty;

        /// <summary>
        /// 接弹的内容
        /// </summary>
        private string m_ReceivedContent = string.Empty;

        /// <summary>
        /// http 请求如对象
        /// </summary>
        private HttpWebRequest m_httpRequest;

        /// <summary>
        /// 请求的内容流
        /// </summary>
        private MemoryStream m_RequestStream;

        /// <summary>
        /// 发送内容是请求
        /// </summary>
        private Boolean m_bContainsAddition;//文件请求标志,此工程用于图片上传

        /// <summary>
        /// 重试次数
        /// </summary>
        private Int32 m_RetryCounts;

        /// <summary>
        /// 开始http数据传送
        /// </summary>
        /// <param name="serverURL">URL地址</param>
        /// <param name="sendContent">发送的内容</param>
        /// <param name="onProgressChanged">速度，进度发生改变的回调函数</param>
        /// <param name="onWorkComleted">任务完成的回调函数</param>
        /// <returns>对象的唯一  </returns>
        public Int32 BegingHttpInterfaceInvoke(String serverURL, String sendContent, ProgressChangedEventHandler onProgressChanged = null, RunWorkerCompletedEventHandler onWorkComleted = null)
        {
            // The text is encoded as UTF-8 and sent as plain bytes; the multipart flag keeps its
            // default of false.
            return BegingHttpInterfaceInvoke(serverURL, Encoding.UTF8.GetBytes(sendContent), onProgressChanged, onWorkComleted);
        }
        /// <summary>
        /// 开始http数据传送
        /// </summary>
        /// <param name="serverURL">URL地址</param>
        /// <param name="sendContent">发送的内容</param>
        /// <param name="onProgressChanged">速度，进度发生改变的回调函数</param>
        /// <param name="onWorkComleted">任务完成的回调函数</param>
        /// <param name="bSendAddition">是追加内容</param>
        /// <returns>对象的唯一  </returns>
        public Int32 BegingHttpInterfaceInvoke(String serverURL, Byte[] sendContent, ProgressChangedEventHandler onProgressChanged = null, RunWorkerCompletedEventHandler onWorkComleted = null, Boolean bSendAddition = false)
        {
            //上一个请求还在运行
            if (IsRunning())
            {
                // -1 means the call was refused; the running request is left alone and no callback
                // fires for this call.
                return -1;
            }
            //1.1 1.2 检查网络
            if (!NetStatusChangesMonitor.IsNetworkValuable())
            {
                // The offline case is reported at once on the caller's thread, with a null sender
                // and an error, before any field is changed.
                if (onWorkComleted != null)
                {
                    RunWorkerCompletedEventArgs completedEventArgs = new RunWorkerCompletedEventArgs(null, new Exception("Network Satuts Error"), false);

                    onWorkComleted(null, completedEventArgs);
                }
                return -1;
            }
            //设置发送参数
            m_ServerURL = serverURL;
            if (sendContent != null)
            {
                m_RequestStream = new MemoryStream(sendContent);
            }

            //设置工作线程
            m_backWorkder.WorkerSupportsCancellation = true;
            m_OnProgressChanged = onProgressChanged;
            m_onWorkComleted = onWorkComleted;
            m_backWorkder.WorkerReportsProgress = true;
            // Removing each handler before adding it keeps it attached once, since this method
            // wires the same worker on every call; without the removal a second call would fire
            // every handler twice.
            m_backWorkder.ProgressChanged -= OnProgressChanged;
            m_backWorkder.RunWorkerCompleted -= OnTaskComleted;
            m_backWorkder.DoWork -= HttpTransfer_DoWork;
            m_backWorkder.ProgressChanged += OnProgressChanged;
            m_backWorkder.RunWorkerCompleted += OnTaskComleted;
            m_backWorkder.DoWork += HttpTransfer_DoWork;
            // The count restarts for each new call; OnTaskComleted raises it after every attempt.
            m_RetryCounts = 0;

            m_bContainsAddition = bSendAddition;

            Int32 retThreadID = RunHttpWorker();

            //返回唯一线程ID
            return retThreadID;
        }

        /// <summary>
        /// 运行工作者线程
        /// </summary>
        /// <returns></returns>
        internal Int32 RunHttpWorker()
        {
            if (!m_backWorkder.IsBusy) { m_backWorkder.RunWorkerAsync(); }

            // The value is a random number from 0 to 999, tied to neither the worker nor the
            // request, so two calls can get the same value.
            return new Random().Next(1000);

        }

        /// <summary>
        /// 停止工作者线程
        /// </summary>
        public void StopHttpWorker()
        {
            // CancelAsync only sets CancellationPending, which DoWork never reads; the Abort below
            // ends an in-flight call, and OnTaskComleted reads the flag to stop retrying.
            if (m_backWorkder.WorkerSupportsCancellation) m_backWorkder.CancelAsync();
            if (m_httpRequest != null)
            {
                // Aborting makes the pending End call in a callback throw, and that path sets the
                // event that DoWork waits on.
                m_httpRequest.Abort();
            }
        }

        /// <summary>
        /// 是否在运行
        /// </summary>
        /// <returns></returns>
        public Boolean IsRunning()
        {
            return (m_backWorkder != null && m_backWorkder.IsBusy);
        }
        /// <summary>
        /// 网络线程
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">参数 e.Result  表示服务器的响应</param>
        void HttpTransfer_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cleared so a failed or timed-out attempt yields an empty result rather than the
            // previous response.
            m_ReceivedContent = string.Empty;
            try
            {
                //创建Web请示对象
                m_httpRequest = WebRequest.CreateHttp(m_ServerURL);
                //设置请求方式
                m_httpRequest.Method = "POST";

                // The content type is set only for multipart sends; the payload itself must
                // already hold parts split by ParamConst.HttpBoundary.
                if (m_bContainsAddition)
                {
                    m_httpRequest.ContentType = "multipart/form-data;boundary=" + ParamConst.HttpBoundary;
                }
                //获取请求流
                m_httpRequest.BeginGetRequestStream(RequestStreamCallback, null);

                //等待超时
                Boolean bComleted = m_SyncInteraction.WaitOne(GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.HttpTimeOutOfMS);

                //设置e.Result ,通知前台返回结果
                e.Result = m_ReceivedContent;
                //判断是否超时
                if (!bComleted)
                {
                    //取消请求，等它的回调结束
                    m_httpRequest.Abort();
                    // After Abort the callbacks still run and set the event; waiting again lets
                    // them finish before this attempt ends, so they do not write shared fields
                    // during a retry.
                    m_SyncInteraction.WaitOne(GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.HttpTimeOutOfMS);
                    // Written after the second wait, so the timeout replaces whatever error the
                    // aborted callback stored; e.Result was taken before Abort, so a late reply is
                    // not returned.
                    m_transferException = new Exception("Exception:HttpTransferTimeout");
                }
            }
            catch (WebException Exp)
            {
                // Errors from creating or starting the request are kept for OnTaskComleted to
                // retry on; e.Result stays unset.
                m_transferException = Exp;
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, Exp.Message);
            }
            catch (Exception Exp)
            {
                m_transferException = Exp;
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, Exp.Message);
            }
        }

        /// <summary>
        /// 处理请求流的回调函数
        /// </summary>
        /// <param name="result"></param>
        private void RequestStreamCallback(IAsyncResult result)
        {
            // On success this callback does not set the event, because ResponseStreamCallback
            // does; on failure it sets it here, since no response callback will follow.
            try
            {
                //获取流
                using (Stream theRequestStream = m_httpRequest.EndGetRequestStream(result))
                {
                    using (BinaryWriter theRequestWriter = new BinaryWriter(theRequestStream))
                    {
                        // The whole payload is written in one call from a copy of the memory
                        // stream.
                        theRequestWriter.Write(m_RequestStream.ToArray(), 0, Convert.ToInt32(m_RequestStream.Length));
                    }
                }
                //获取响应
                m_httpRequest.BeginGetResponse(ResponseStreamCallback, null);
            }
            catch (WebException Exp)
            {
                m_transferException = Exp;
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, Exp.Message);
                m_SyncInteraction.Set();
            }
            catch (Exception Exp)
            {
                m_transferException = Exp;
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, Exp.Message);
                m_SyncInteraction.Set();
            }
        }

        /// <summary>
        /// 处理响应流的回调函数
        /// </summary>
        /// <param name="result"></param>
        private void ResponseStreamCallback(IAsyncResult result)
        {
            HttpWebResponse theResponse = null;
            try
            {
                //得到响应对象
                theResponse = m_httpRequest.EndGetResponse(result) as HttpWebResponse;
                // A non-OK status that does not throw leaves the content empty with no error, so
                // no retry happens and the caller gets an empty result.
                if (theResponse.StatusCode == HttpStatusCode.OK)
                {
                    //获取响应数据
                    using (Stream respStream = theResponse.GetResponseStream())
                    {
                        using (BinaryReader theResReader = new BinaryReader(respStream))
                        {
                            using (MemoryStream theResData = new MemoryStream())
                            {
                                Byte[] theReadBuffer = new Byte[4096];
                                Int32 nread = 0;
                                // Reads 4096-byte chunks until Read returns 0 at end of stream;
                                // the last zero-length write adds nothing.
                                do
                                {
                                    nread = theResReader.Read(theReadBuffer, 0, Convert.ToInt32(4096));
                                    theResData.Write(theReadBuffer, 0, nread);
                                } while (nread > 0);

                                m_ReceivedContent = Encoding.UTF8.GetString(theResData.ToArray(), 0, Convert.ToInt32(theResData.Length));
                            }
                        }
                    }
                }
            }
            catch (WebException Exp)
            {
                m_transferException = Exp;
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, Exp.Message);
            }
            catch (Exception Exp)
            {
                m_transferException = Exp;
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, Exp.Message);
            }
            finally
            {
                // The finally block sets the event on both success and failure, so DoWork always
                // wakes before its timeout when a response arrives.
                if (theResponse != null) theResponse.Close();
                //通知数据写完
                m_SyncInteraction.Set();
            }
        }

        /// <summary>
        /// 进度书改变的时候调用此方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            if (m_OnProgressChanged != null)
            {
                m_OnProgressChanged(this, e);
            }
        }

        /// <summary>
        /// 任务完成调用此方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnTaskComleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            //重传
            if (++m_RetryCounts < GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.HttpRetryTimes
                                        && m_transferException != null && !m_backWorkder.CancellationPending)
            {
                // With HttpRetryTimes 3 and every attempt failing, completions raise the count to
                // 1 and 2 and rerun, and the third makes it 3 and reports, so 3 attempts in all.
                // The error is cleared first so a later successful attempt is not reported as a
                // failure; rerunning here works because the worker is no longer busy.
                m_transferException = null;//必须先把异常信息置空  
                //重新执行一次
                m_backWorkder.RunWorkerAsync();
            }
            else //到最大重试次数 则放弃
            {
                // DoWork catches every exception, so e.Error is null and a failure reaches the
                // caller only through the rebuilt arguments below.
                if (m_onWorkComleted != null)
                { 
                    //当背后三种任务出现异常 将任务的结果修正为 参数结构，其他则保持原样
                    RunWorkerCompletedEventArgs compltedArgs = (m_transferException != null)
                        ? new RunWorkerCompletedEventArgs(e.Result, m_transferException, e.Cancelled) : e;

                    m_onWorkComleted(this, compltedArgs);
                }
            }
        }
    }
}
