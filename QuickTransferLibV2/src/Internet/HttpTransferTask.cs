/*
 * Runs one HTTP file transfer on a BackgroundWorker, either a download into isolated storage or an
 * upload from it, and mirrors its status into the shared transfer view model. RunTask starts the
 * worker, and HttpTransfer_DoWork dispatches by transfer type. Each network step begins an
 * asynchronous request and then blocks the worker thread on an AutoResetEvent, which the response
 * callback sets in its finally block. Downloads stream into a temp file that FinishTask moves into
 * place. Uploads first ask the server for a start position and then post the rest of the file.
 * Progress and completion are relayed to the caller's handlers.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Threading;

using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Protocol;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Database;

namespace QuickTransferLibV2.Internet
{
    public class HttpTransferTask
    {
        /// <summary>
        /// Chunk size, in bytes, for every read and write in the download and upload loops;
        /// progress is reported once per chunk.
        /// </summary>
        private const int EACH_NET_PACKAGE_SIZE = 1024;
        protected bool bPauseTransfer = false;
        protected bool bStopTransfer = false;

        public HttpFileTransfer TaskContext { get; set; }
        public ProgressChangedEventHandler ProgressChanged { get { return m_OnProgressChanged; } }
        public RunWorkerCompletedEventHandler WorkComleted { get { return m_onWorkComleted; } }

        /// <summary>
        /// Runs HttpTransfer_DoWork off the calling thread. Its ProgressChanged and
        /// RunWorkerCompleted events are forwarded to the handlers given to the constructor.
        /// </summary>
        private BackgroundWorker m_backWorkder = new BackgroundWorker();
        /// <summary>
        /// Shared by ContinueDownload, NewDownload and UploadFileToServer. The worker thread waits
        /// on it after starting a request, and the response callback sets it in finally, so the
        /// wait ends on success, error or cancellation alike. Because it is auto-reset, each Set
        /// releases one wait.
        /// </summary>
        private AutoResetEvent m_SyncInteraction = new AutoResetEvent(false);
        private ProgressChangedEventHandler m_OnProgressChanged = null;
        private RunWorkerCompletedEventHandler m_onWorkComleted = null;

        /// <summary>
        /// Last exception caught by a transfer step. OnTaskComleted passes it to the completion
        /// handler, because the steps catch their own exceptions instead of letting them leave
        /// DoWork.
        /// </summary>
        private Exception m_transferException = null;

        /// <summary>
        /// Builds the task context in the New state, registers it with the view model before
        /// anything runs, and wires the worker events. contentId defaults to -1. Either handler may
        /// be null, in which case that event is simply not forwarded. Nothing is sent until RunTask
        /// is called.
        /// </summary>
        public HttpTransferTask(TransferType taskType, string serverURL,
            string isolatedPaht, long contentId = -1, 
            ProgressChangedEventHandler onProgressChanged = null, 
            RunWorkerCompletedEventHandler onWorkComleted = null
            )
        {
            TaskContext = new HttpFileTransfer();
            TaskContext.TransferType = taskType;
            TaskContext.TransferState = TransferStatus.TaskStatusNew;
            TaskContext.TransferContextId = contentId;
            TaskContext.ServerURL = serverURL;
            TaskContext.IsolatedPath = isolatedPaht;
            TaskContext.CreateTime = DateTime.Now.ToLocalTime();
            GlobalConfigInstance.HttpTransferViewModel.AddTransferItem(TaskContext);

            m_backWorkder.WorkerSupportsCancellation = true;
            m_OnProgressChanged = onProgressChanged;
            m_onWorkComleted = onWorkComleted;
            m_backWorkder.WorkerReportsProgress = true;
            m_backWorkder.ProgressChanged += new ProgressChangedEventHandler(OnProgressChanged);
            m_backWorkder.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(OnTaskComleted);
            m_backWorkder.DoWork += new DoWorkEventHandler(HttpTransfer_DoWork);
        }

        /// <summary>
        /// Starts the worker only when it is idle, so a second call during a run does nothing.
        /// Returns the context's AutoId as it stands at that moment, not a value produced by the
        /// transfer.
        /// </summary>
        public int RunTask()
        {
            if (!m_backWorkder.IsBusy)
            {
                m_backWorkder.RunWorkerAsync();
            }
            return TaskContext.AutoId;
        }

        /// <summary>
        /// Only requests cancellation. CancelAsync sets CancellationPending, which the download and
        /// upload loops check after each chunk before marking the task Cancel; a step still waiting
        /// for its response keeps waiting.
        /// </summary>
        public void StopTask()
        {
            if (m_backWorkder.WorkerSupportsCancellation)
            {
                m_backWorkder.CancelAsync();
            }
        }

        /// <summary>
        /// Skips the view model call when the status is unchanged, so an Error reported both inside
        /// a callback and by an outer catch notifies only once.
        /// </summary>
        private void ChangeTaskStatus(TransferStatus taskStatus)
        {
            if (taskStatus != TaskContext.TransferState)
            {
                TaskContext.TransferState = taskStatus;
                GlobalConfigInstance.HttpTransferViewModel.ChangeTransferItemStatus(TaskContext, taskStatus);
            }
        }

        /// <summary>
        /// Downloads first move the temp file onto the final IsolatedPath; then the status becomes
        /// Finish and the view model is told. Every caller invokes it after flushing and closing
        /// the write stream.
        /// </summary>
        protected void FinishTask()
        {
            if (TaskContext.TransferType == TransferType.TaskTypeDownloadTask)
            {
                GlobalConfigInstance.m_IsolatedStorage.MoveFile(GetDownloadTempPath(TaskContext.IsolatedPath), TaskContext.IsolatedPath);
            }
            ChangeTaskStatus(TransferStatus.TaskStatusFinish);
            GlobalConfigInstance.HttpTransferViewModel.FinishTransfer(TaskContext);
        }

        /// <summary>
        /// Runs on the worker thread. It sets Running and passes e down so that the transfer loops
        /// can set e.Cancel. Any other transfer type does nothing, and the worker completes at
        /// once.
        /// </summary>
        private void HttpTransfer_DoWork(object sender, DoWorkEventArgs e)
        {
            if (TaskContext.TransferType == TransferType.TaskTypeDownloadTask)
            {
                ChangeTaskStatus(TransferStatus.TaskStatusRunning);
                DownloadFileFromServer(e);
            }
            else if (TaskContext.TransferType == TransferType.TaskTypeUploadTask)
            {
                ChangeTaskStatus(TransferStatus.TaskStatusRunning);
                UploadFileToServer(e);
            }
           
        }

        /// <summary>
        /// Re-raises the worker's progress event with this task as the sender, so a shared handler
        /// can tell tasks apart.
        /// </summary>
        public void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (m_OnProgressChanged != null)
            {
                m_OnProgressChanged(this, e);
            }
        }

        /// <summary>
        /// Because the transfer steps catch their own exceptions, a task in the Error state builds
        /// new completion args that carry m_transferException together with the worker's result and
        /// cancel flag. In every other state the worker's args pass through unchanged.
        /// </summary>
        public void OnTaskComleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_onWorkComleted != null)
            {
                RunWorkerCompletedEventArgs workerEvent = null;
                if (TaskContext.TransferState == TransferStatus.TaskStatusError)
                {
                    workerEvent = new RunWorkerCompletedEventArgs(e.Result, m_transferException, e.Cancelled);
                }
                else
                {
                    workerEvent = e;
                }
                m_onWorkComleted(this, workerEvent);
            }
        }

        /// <summary>
        /// Keeps only the file name of the final path and appends ".dl" inside the temp download
        /// directory; for example, "Photos\a.jpg" becomes m_TempDownloadDir + "\a.jpg.dl". The
        /// folder part of IsolatedPath is dropped.
        /// </summary>
        private string GetDownloadTempPath(string filePath)
        {
            return DirectoryConst.m_TempDownloadDir + @"\" + System.IO.Path.GetFileName(filePath) + ".dl";
        }

        /// <summary>
        /// Resumes a download whose temp file already exists by requesting every byte from the temp
        /// file's current size onward; for example, a 4096-byte temp file sends "Range:
        /// bytes=4096-". Returns true when the callback has finished the file. The callback runs on
        /// another thread and sets bRet before it signals m_SyncInteraction.
        /// </summary>
        private bool ContinueDownload(DoWorkEventArgs e, string downloadName)
        {
            bool bRet = false;
            try
            {
                HttpWebRequest request = WebRequest.Create(TaskContext.ServerURL) as HttpWebRequest;
                request.Method = "GET";

                long fileSize = HelperFile.GetFileSize(downloadName);
                request.Headers[HttpRequestHeader.Range] = "bytes=" + fileSize.ToString() + "-";
                request.BeginGetResponse(result =>
                {
                    try
                    {
                        HttpWebRequest req = result.AsyncState as HttpWebRequest;
                        HttpWebResponse response = req.EndGetResponse(result) as HttpWebResponse;

                        // If the temp file is gone by the time the response arrives, nothing is
                        // written and false is returned, so the caller retries up to its limit.
                        if (!GlobalConfigInstance.m_IsolatedStorage.FileExists(downloadName))
                        {
                            return;
                        }

                        using (IsolatedStorageFileStream writeStream = GlobalConfigInstance.m_IsolatedStorage.OpenFile(downloadName, FileMode.Open, FileAccess.ReadWrite))
                        {
                            using (Stream readStream = response.GetResponseStream())
                            {
                                using (BinaryReader brRead = new BinaryReader(readStream))
                                {
                                    if (response.StatusCode == HttpStatusCode.OK)
                                    {
                                        // 服务器忽略了Range，返回的是整个文件
                                        writeStream.SetLength(0);
                                        readStream.CopyTo(writeStream);
                                        writeStream.Flush();
                                        writeStream.Close();
                                        FinishTask();
                                        bRet = true;
                                    }
                                    else if (response.StatusCode == HttpStatusCode.PartialContent)
                                    {
                                        // Appends after the existing bytes. totalReaded starts at
                                        // the temp file's size so that progress covers the whole
                                        // file. readedData counts only this response's bytes and
                                        // is compared with ContentLength, which for a 206 reply is
                                        // the size of the remaining range.
                                        writeStream.Seek(0, SeekOrigin.End);
                                        long totalReaded = writeStream.Length;
                                        long readedData = 0;
                                        byte[] byReads = new byte[EACH_NET_PACKAGE_SIZE];
                                        int readLen = 0;
                                        do
                                        {
                                            readLen = brRead.Read(byReads, 0, EACH_NET_PACKAGE_SIZE);
                                            totalReaded += readLen;
                                            readedData += readLen;
                                            // A zero read before ContentLength bytes have arrived
                                            // means the stream ended early. The exception reaches
                                            // the outer catch, which marks Error and leaves bRet
                                            // false; the partial temp file stays in place for a
                                            // later resume.
                                            if (readLen == 0 && readedData < response.ContentLength)
                                            {
                                                throw new EndOfStreamException();
                                            }

                                            if (readLen > 0)
                                            {
                                                try
                                                {
                                                    writeStream.Write(byReads, 0, readLen);

                                                    if (m_backWorkder.WorkerReportsProgress)
                                                    {
                                                        // Percent of the whole file. For example, with 4096
                                                        // bytes already on disk and a ContentLength of 4096,
                                                        // one more 1024-byte chunk makes totalReaded 5120,
                                                        // and 5120*100/8192 = 62.5, which Convert.ToInt32
                                                        // rounds to 62. Math.Min caps the value at 100.
                                                        double progressPercentCent = Convert.ToDouble(totalReaded * 100) / Convert.ToDouble(response.ContentLength + fileSize);
                                                        m_backWorkder.ReportProgress(Math.Min(100, Convert.ToInt32(progressPercentCent)));
                                                    }
                                                }
                                                catch (Exception innerex)
                                                {
                                                    // A failed write or progress report marks Error and
                                                    // returns from the callback. bRet stays false, and
                                                    // the finally block still wakes the waiting worker.
                                                    m_transferException = innerex;
                                                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, innerex.Message);
                                                    ChangeTaskStatus(TransferStatus.TaskStatusError);
                                                    return;
                                                }
                                            }

                                            // Cancellation is checked only after each chunk.
                                            // Returning here leaves bRet false and the partial
                                            // temp file in place, and e.Cancel makes the worker
                                            // complete as cancelled.
                                            if (m_backWorkder.CancellationPending)
                                            {
                                                ChangeTaskStatus(TransferStatus.TaskStatusCancel);
                                                e.Cancel = true;
                                                return;
                                            }
                                        }
                                        while (readedData < response.ContentLength);

                                        Logger.LoggerToFile(LOGGER_LEVEL.INFORMATION, "Download:{0} bytes, total:{1} bytes", totalReaded, writeStream.Length);
                                        writeStream.Flush();
                                        writeStream.Close();
                                        FinishTask();
                                        bRet = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (WebException webex)
                    {
                        m_transferException = webex;
                        ChangeTaskStatus(TransferStatus.TaskStatusError);
                        Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, webex.Message);
                    }
                    catch (Exception ex)
                    {
                        m_transferException = ex;
                        ChangeTaskStatus(TransferStatus.TaskStatusError);
                        Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                    }
                    finally
                    {
                        // Set in finally so that the worker thread blocked below wakes on every
                        // path the callback takes, including the early return for a missing temp
                        // file.
                        m_SyncInteraction.Set();
                    }
                }, request);
                // Blocks the worker thread until the callback signals; without this wait, bRet
                // would be returned before the callback had set it.
                m_SyncInteraction.WaitOne();
            }
            catch (WebException webex)
            {
                // Catches failures while creating or starting the request; failures inside the
                // callback are caught there.
                m_transferException = webex;
                ChangeTaskStatus(TransferStatus.TaskStatusError);
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, webex.Message);
            }
            catch (Exception ex)
            {
                m_transferException = ex;
                ChangeTaskStatus(TransferStatus.TaskStatusError);
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
            return bRet;
        }

        /// <summary>
        /// Starts a download from byte zero into a freshly created temp file. Returns true when the
        /// file was fully written and moved into place, or when the final file already exists at
        /// response time, in which case nothing is written.
        /// </summary>
        private bool NewDownload(DoWorkEventArgs e, string downloadName)
        {
            bool bRet = false;
            try
            {
                HttpWebRequest request = WebRequest.Create(TaskContext.ServerURL) as HttpWebRequest;
                request.Method = "GET";

                request.BeginGetResponse(result =>
                {
                    try
                    {
                        HttpWebRequest req = result.AsyncState as HttpWebRequest;
                        HttpWebResponse response = req.EndGetResponse(result) as HttpWebResponse;

                        // The final file may have appeared since DownloadFileFromServer checked
                        // for it; returning true here stops the caller's retries without touching
                        // the temp file.
                        if (GlobalConfigInstance.m_IsolatedStorage.FileExists(TaskContext.IsolatedPath) == true)
                        {
                            bRet = true;
                            return;
                        }

                        // FileMode.Create truncates or creates the temp file before the status is
                        // checked, so a non-200 reply leaves an empty temp file and bRet false.
                        using (IsolatedStorageFileStream writeStream = GlobalConfigInstance.m_IsolatedStorage.OpenFile(downloadName, FileMode.Create, FileAccess.ReadWrite))
                        {
                            using (Stream readStream = response.GetResponseStream())
                            {
                                using (BinaryReader brRead = new BinaryReader(readStream))
                                {
                                    if (response.StatusCode == HttpStatusCode.OK)
                                    {
                                        long totalReaded = 0;
                                        byte[] byReads = new byte[EACH_NET_PACKAGE_SIZE];
                                        int readLen = 0;
                                        do
                                        {
                                            readLen = brRead.Read(byReads, 0, EACH_NET_PACKAGE_SIZE);
                                            totalReaded += readLen;
                                            // A zero read before ContentLength bytes means the
                                            // stream ended early. The exception reaches the outer
                                            // catch, marks Error and keeps the partial temp file;
                                            // a later DownloadFileFromServer call then takes the
                                            // ContinueDownload branch.
                                            if (readLen == 0 && totalReaded < response.ContentLength)
                                            {
                                                throw new EndOfStreamException();
                                            }

                                            if (readLen > 0)
                                            {
                                                try
                                                {
                                                    writeStream.Write(byReads, 0, readLen);

                                                    if (m_backWorkder.WorkerReportsProgress)
                                                    {
                                                        // Percent of ContentLength; for example, 3072 of
                                                        // 10240 bytes gives 3072*100/10240 = 30.
                                                        double progressPercentCent = Convert.ToDouble(totalReaded * 100) / Convert.ToDouble(response.ContentLength);
                                                        m_backWorkder.ReportProgress(Math.Min(100, Convert.ToInt32(progressPercentCent)));
                                                    }
                                                }
                                                catch (Exception innerex)
                                                {
                                                    m_transferException = innerex;
                                                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, innerex.Message);
                                                    ChangeTaskStatus(TransferStatus.TaskStatusError);
                                                    return;
                                                }
                                            }

                                            // Returning on cancellation skips FinishTask, so the
                                            // partial temp file stays and bRet remains false.
                                            if (m_backWorkder.CancellationPending)
                                            {
                                                ChangeTaskStatus(TransferStatus.TaskStatusCancel);
                                                e.Cancel = true;
                                                return;
                                            }
                                        }
                                        while (totalReaded < response.ContentLength);

                                        writeStream.Flush();
                                        writeStream.Close();
                                        FinishTask();
                                        bRet = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (WebException webex)
                    {
                        m_transferException = webex;
                        ChangeTaskStatus(TransferStatus.TaskStatusError);
                        Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, webex.Message);
                    }
                    catch (Exception ex)
                    {
                        m_transferException = ex;
                        ChangeTaskStatus(TransferStatus.TaskStatusError);
                        Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                    }
                    finally
                    {
                        m_SyncInteraction.Set();
                    }
                }, request);

                m_SyncInteraction.WaitOne();
            }
            catch (WebException webex)
            {
                m_transferException = webex;
                ChangeTaskStatus(TransferStatus.TaskStatusError);
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, webex.Message);
            }
            catch (Exception ex)
            {
                m_transferException = ex;
                ChangeTaskStatus(TransferStatus.TaskStatusError);
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
            return bRet;
        }

        /// <summary>
        /// Does nothing when the final file already exists. Otherwise the branch is chosen once by
        /// whether the temp file exists, and then ContinueDownload or NewDownload is repeated until
        /// it returns true or has been attempted four times.
        /// </summary>
        private void DownloadFileFromServer(DoWorkEventArgs e)
        {
            if (TaskContext != null && TaskContext.TransferType == TransferType.TaskTypeDownloadTask)
            {
                if (GlobalConfigInstance.m_IsolatedStorage.FileExists(TaskContext.IsolatedPath))
                {
                    return;
                }

                string downloadName = GetDownloadTempPath(TaskContext.IsolatedPath);
                // faildNum++ >= 3 tests the old value: failures at counts 0, 1 and 2 retry, and
                // the failure at count 3 gives up, so there are at most four attempts.
                int faildNum = 0;
                if (GlobalConfigInstance.m_IsolatedStorage.FileExists(downloadName))
                {
                    while (!ContinueDownload(e, downloadName))
                    {
                        if (faildNum++ >= 3)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    while (!NewDownload(e, downloadName))
                    {
                        if (faildNum++ >= 3)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Posts the file from startPos to its end through a WebClient write stream and blocks
        /// until the OpenWriteCompleted handler has finished. It runs on UploadFileToServer's
        /// response callback thread while the worker is still waiting on m_SyncInteraction, so it
        /// waits on its own syncHandle instead.
        /// </summary>
        private void UploadFile(DoWorkEventArgs ev, long startPos)
        {
             try
             {
                 WebClient wc = new WebClient();
                 // Declares the number of bytes still to send; for example, a 10000-byte file with
                 // startPos 4000 declares 6000.
                 wc.Headers[HttpRequestHeader.ContentLength] = (HelperFile.GetFileSize(TaskContext.IsolatedPath) - startPos).ToString();

                 // The cookie value differs between a fresh upload and a resumed one. A resumed
                 // upload also reports its starting percentage before any data is sent; for
                 // example, startPos 4000 of 10000 reports 40.
                 if (startPos == 0)
                 {
                     wc.Headers[HttpRequestHeader.Cookie] = "upload=2";
                 }
                 else
                 {
                     wc.Headers[HttpRequestHeader.Cookie] = "upload=21";
                     if (m_backWorkder.WorkerReportsProgress)
                     {
                         double progressPercentCent = Convert.ToDouble(startPos * 100) / Convert.ToDouble(HelperFile.GetFileSize(TaskContext.IsolatedPath));
                         m_backWorkder.ReportProgress(Math.Min(100, Convert.ToInt32(progressPercentCent)));
                     }
                 }

                 AutoResetEvent syncHandle = new AutoResetEvent(false);
                 wc.OpenWriteCompleted += (sender, e) =>
                     {
                         try
                         {
                             using (IsolatedStorageFileStream readStream = GlobalConfigInstance.m_IsolatedStorage.OpenFile(TaskContext.IsolatedPath, FileMode.Open, FileAccess.Read))
                             {
                                 using (Stream writeStream = e.Result)
                                 {
                                     // A position outside the range 0 to the file length restarts
                                     // the upload from byte zero; otherwise reading begins at
                                     // startPos.
                                     if (startPos < 0 || startPos > readStream.Length)
                                     {
                                         startPos = 0;
                                     }
                                     else
                                     {
                                         readStream.Seek(startPos, SeekOrigin.Begin);
                                     }

                                     // writeSize counts from startPos so that the reported percent
                                     // covers the whole file, not only this request.
                                     long writeSize = startPos;
                                     byte[] readBytes = new byte[EACH_NET_PACKAGE_SIZE];
                                     int writeLen = 0;
                                     do
                                     {
                                         writeLen = readStream.Read(readBytes, 0, EACH_NET_PACKAGE_SIZE);
                                         if (writeLen > 0)
                                         {
                                             writeSize += writeLen;

                                             writeStream.Write(readBytes, 0, writeLen);
                                             if (m_backWorkder.WorkerReportsProgress)
                                             {
                                                 double progressPercentCent = Convert.ToDouble(writeSize * 100) / Convert.ToDouble(readStream.Length);
                                                 m_backWorkder.ReportProgress(Math.Min(100, Convert.ToInt32(progressPercentCent)));
                                             }
                                         }
                                         // Cancellation after any chunk stops writing and returns
                                         // without calling FinishTask; the finally block still
                                         // releases syncHandle.
                                         if (m_backWorkder.CancellationPending)
                                         {
                                             ChangeTaskStatus(TransferStatus.TaskStatusCancel);
                                             ev.Cancel = true;
                                             return;
                                         }
                                     } while (writeLen > 0);

                                     // The loop ends on a zero read, which means end of file. The
                                     // request stream is closed before FinishTask marks the upload
                                     // finished.
                                     writeStream.Close();
                                     readStream.Close();
                                     FinishTask();
                                 }

                             }
                         }
                         catch (WebException webex)
                         {
                             m_transferException = webex;
                             ChangeTaskStatus(TransferStatus.TaskStatusError);
                             Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, webex.Message);
                         }
                         catch (Exception ex)
                         {
                             m_transferException = ex;
                             ChangeTaskStatus(TransferStatus.TaskStatusError);
                             Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                         }
                         finally
                         {
                             syncHandle.Set();
                         }
                     };
                 // startPos is also passed as the user token, but the handler reads the captured
                 // variable, not e.UserState.
                 wc.OpenWriteAsync(new Uri(TaskContext.ServerURL, UriKind.Absolute), "POST", startPos);
                 syncHandle.WaitOne();
             }
            catch (WebException webex)
            {
                m_transferException = webex;
                ChangeTaskStatus(TransferStatus.TaskStatusError);
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, webex.Message);
            }
            catch (Exception ex)
            {
                m_transferException = ex;
                ChangeTaskStatus(TransferStatus.TaskStatusError);
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
        }


        /// <summary>
        /// Uploads only when the local file exists. It first POSTs to ServerURL with no body and
        /// reads the reply as an UploadImageInfo_Response, whose _uploadPos is the offset
        /// UploadFile resumes from. UploadFile runs inside this response callback, so
        /// m_SyncInteraction is set only after the whole upload has ended.
        /// </summary>
        private void UploadFileToServer(DoWorkEventArgs e)
        {
            if (TaskContext != null && GlobalConfigInstance.m_IsolatedStorage.FileExists(TaskContext.IsolatedPath))
            {
                try
                {
                    HttpWebRequest request = WebRequest.Create(TaskContext.ServerURL) as HttpWebRequest;
                    request.Method = "POST";

                       request.BeginGetResponse(result =>
                           {
                               try
                               {
                                   HttpWebRequest req = result.AsyncState as HttpWebRequest;
                                   HttpWebResponse response = req.EndGetResponse(result) as HttpWebResponse;

                                   if (response.StatusCode == HttpStatusCode.OK)
                                   {
                                       using (Stream readStream = response.GetResponseStream())
                                       {
                                           using (BinaryReader brRead = new BinaryReader(readStream))
                                           {
                                               // The reply is read with a single Read call into a
                                               // buffer sized by ContentLength, and only the
                                               // readLen bytes actually returned are decoded as
                                               // UTF-8 before deserializing.
                                               byte[] rspData = new byte[response.ContentLength];
                                               int readLen = brRead.Read(rspData, 0, rspData.Length);
                                               string strResponse = System.Text.Encoding.UTF8.GetString(rspData, 0, readLen);
                                               UploadImageInfo_Response uploadResponse = ProtocolBase_Serialize.Deserialize<UploadImageInfo_Response>(strResponse);
                                               // A null result means the reply was not understood.
                                               // Its raw text becomes the InvalidDataException
                                               // message, which the catch below stores in
                                               // m_transferException.
                                               if (uploadResponse != null)
                                               {
                                                   UploadFile(e, uploadResponse._uploadPos);
                                               }
                                               else
                                               {
                                                   throw new InvalidDataException(strResponse);
                                               }
                                           }
                                       }

                                       
                                   }
                                   else
                                   {
                                       // A non-200 status closes the response and is turned into a
                                       // WebException carrying the status description, which the
                                       // catch below records as the task's error.
                                       response.Close();
                                       throw new WebException(response.StatusDescription);
                                   }
                               }
                               catch (WebException webex)
                               {
                                   m_transferException = webex;
                                   ChangeTaskStatus(TransferStatus.TaskStatusError);
                                   Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, webex.Message);
                               }
                               catch (Exception ex)
                               {
                                   m_transferException = ex;
                                   ChangeTaskStatus(TransferStatus.TaskStatusError);
                                   Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                               }
                               finally
                               {
                                   // Signals the worker only after UploadFile has returned, since
                                   // UploadFile runs synchronously inside this callback.
                                   m_SyncInteraction.Set();
                               }
                           }, request);

                    m_SyncInteraction.WaitOne();

                }
                catch (WebException webex)
                {
                    m_transferException = webex;
                    ChangeTaskStatus(TransferStatus.TaskStatusError);
                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, webex.Message);
                }
                catch (Exception ex)
                {
                    m_transferException = ex;
                    ChangeTaskStatus(TransferStatus.TaskStatusError);
                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                }
            }
        }
    }
}
