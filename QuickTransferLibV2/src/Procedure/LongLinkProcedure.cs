/*
 * Maintains the persistent server connection: one shared socket wrapper serves a receive loop, a
 * heartbeat loop and one-off send workers. Incoming text is split on NUL characters into messages,
 * each dispatched by its FID value to a handler that acknowledges the packet, updates the message
 * view models and marshals UI work to the dispatcher. New image messages are downloaded
 * automatically, thumbnail first, and reported back as received once the full image arrives.
 * Starting requires a logged-on current user, and the loops, once started, run for the life of the
 * process.
 */
using System;
using System.Net.Sockets;
using System.Windows;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Protocol;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Database;
using QuickTransferLibV2.Backup;

namespace QuickTransferLibV2.Procedure
{
    public class LongLinkProcedure
    {
        /// <summary>
        /// Shared by the receive loop, the heartbeat loop, every send and CloseReceiveConnect, so
        /// closing it affects all of them.
        /// </summary>
        private static SocketProcedure m_SocketProcedure = new SocketProcedure();
        /// <summary>
        /// A single worker whose loop never returns, so IsBusy stays true once it is started and
        /// acts as the started-once flag.
        /// </summary>
        private static BackgroundWorker  m_ReceiveWorker=new BackgroundWorker();

        public static void StartLongLinkServerce()
        {
            Logger.LoggerToFile(LOGGER_LEVEL.DEBUG, "Try start Long Link Server.....................................");

            // Because the receive worker never finishes, repeated calls, such as from
            // LogonToServer after a push address change, return here and do not start a second
            // heartbeat loop.
            if (m_ReceiveWorker.IsBusy)
            {
                return;
            }
            if (GlobalConfigInstance.LogonUserInfo == null)
            {
                return;
            }
            if (GlobalConfigInstance.LogonUserInfo.CurrentUserInfo == null)
            {
                return;
            }
            // Only a logged-on user starts the loops; LogonToServer sets LogonStatus just before
            // calling in for this reason.
            if (GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.LogonStatus == false)
            {
                return;
            }

            try
            {
                    ReveiceData();//接收消息
                    // The receive loop is started before the heartbeat; both run on their own
                    // workers, so this method returns at once.
                    SendHeart();
            }
            catch (Exception ex)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
        }
        public static void ProcessServerResponse(string  svrResponse)
        {
            char[] split = { '\0' };
            int iFunction = -1;
            // One read can carry several messages, each ending in NUL; "A\0B\0" splits into "A",
            // "B" and an empty trailing piece.
            string[] strContents = svrResponse.Split(split);
            foreach (string content in strContents)
            {
                if (!string.IsNullOrEmpty(content))
                {
                    Logger.LoggerToFile(LOGGER_LEVEL.RELEASE, "Received From Socket:{0}", content);    
                }
                // Only pieces from which an integer FID can be read are dispatched; others are
                // dropped.
                if (ProtocolBase_Serialize.GetIntItemValue("FID", content, out iFunction)!=false)
                {
                    ProcessAgent(iFunction, content);
                }
            }
        }
        public static void ProcessAgent(int iFunction, string svrResponse)
        {
            // Function ids not listed here are ignored.
            switch (iFunction)
            {
                case (int)ProtocolFuntionEnum.PushMessage:
                    // A null parse result ends handling with no acknowledgement.
                    PushNewMsg_Resposne respNewMsg = new PushNewMsgProtocol().GetResponseValue(svrResponse);

                    if (respNewMsg == null)
                    {
                        break;
                    }
                    // The package is acknowledged as soon as it parses, before the list check, so
                    // the server gets its MI even when the list is empty.
                    ResportReceviedNetPackage(respNewMsg._messageID);
                    if (respNewMsg._msgList == null)
                    {
                        break;
                    }

                    foreach (NewMessageInfo newMessageInfo in respNewMsg._msgList)
                    {
                        MessageContent msgContent = new MessageContent();
                        msgContent.ImageId = newMessageInfo._pictureID;
                        msgContent.ImageURL = newMessageInfo._imageURL;
                        msgContent.ImagePath = HelperFile.GetReceiveImagePath(newMessageInfo._imageURL);
                        msgContent.ThumbURL = newMessageInfo._thumbURL;
                        msgContent.ThumbPath = HelperFile.GetReceiveImagePath(newMessageInfo._thumbURL,true);
                        msgContent.IsGroupSender = false;
                        // Marks the entry as an incoming message owned by the logged-on user,
                        // starting in the NewMessage state.
                        msgContent.SendOrReceive = false;
                        msgContent.LogonUser = GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.UserName;
                        msgContent.CurrentStatus = MessageStatus.NewMessage;
                        msgContent.IsDeleted = false;
                        msgContent.SendIndex = newMessageInfo._sendIndex;
                        msgContent.SendTime = HelperDateTime.GetDateTimeFormString(newMessageInfo._sendTime);
                        msgContent.TextMessage = newMessageInfo._message;
                        msgContent.PhoneNumber = newMessageInfo._senderPhone;
                        // A message already in the list, for instance a redelivered push, is
                        // neither added again nor downloaded again.
                        if (!GlobalConfigInstance.SendMsgViewModel.IsItemsExists(msgContent))
                        {
                            GlobalConfigInstance.SendMsgViewModel.AddSendMsgContent(msgContent);
                            AutoDownloadMessage(msgContent);
                        }
                    }
                    break;
                case (int)ProtocolFuntionEnum.PushMsgReceive:
                    PushMsgReceived_Resposne respMsgReceved = new PushMsgReceivedProtocol().GetResponseValue(svrResponse);
                    if (respMsgReceved == null)
                    {
                        break;
                    }
                    ResportReceviedNetPackage(respMsgReceved._messageID);
                    if (respMsgReceved._msgReceived!=null)
                    {
                        foreach (ReceiveInfo receivedNewMsg in respMsgReceved._msgReceived)
                        {
                            // Copying the loop variable gives each queued lambda its own captured
                            // item.
                            ReceiveInfo item = receivedNewMsg;
                            Action userInterfaceAction = () =>
                                                                  {
                                                                      GlobalConfigInstance.MsgItemViewModel.SetMessageStatus(item, MessageStatus.ReceivedMessage);
                                                                  };
                            // The message item view model is changed on the UI thread, while
                            // SendMsgViewModel is updated directly on this background thread.
                            Deployment.Current.Dispatcher.BeginInvoke(userInterfaceAction);
                            GlobalConfigInstance.SendMsgViewModel.SetMesssageStatus(receivedNewMsg, MessageStatus.ReceivedMessage);
                        }
                    }
                    break;

                case (int)ProtocolFuntionEnum.PushMsgRead:
                    PushMsgReaded_Resposne respMsgReaded = new PushMsgReadedProtocol().GetResponseValue(svrResponse);
                    if (respMsgReaded == null)
                    {
                        break;
                    }
                    ResportReceviedNetPackage(respMsgReaded._messageID);
                    if (respMsgReaded._msgReceived != null)
                    {
                        foreach (ReceiveInfo receivedNewMsg in respMsgReaded._msgReceived)
                        {
                            ReceiveInfo item = receivedNewMsg;
                            Action userInterfaceAction = () =>
                                                                  {
                                                                      GlobalConfigInstance.MsgItemViewModel.SetMessageStatus(item, MessageStatus.ReadedMessage);
                                                                  };
                            Deployment.Current.Dispatcher.BeginInvoke(userInterfaceAction);
                            GlobalConfigInstance.SendMsgViewModel.SetMesssageStatus(receivedNewMsg, MessageStatus.ReadedMessage); 
                        }
                    }
                    break;
                case (int)ProtocolFuntionEnum.PushLogonOut:
                    // Shown and handled on the UI thread because LogOut navigates; this message
                    // sends no MI acknowledgement.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show(LanguagePackage.Language.INFO_TIP_MSG_LOGONANOTHER, LanguagePackage.Language.MSGBOX_WND_MSGINFO, MessageBoxButton.OK);
                        LogonProcedure.LogOut();
                    });
                    break;
                case (int)ProtocolFuntionEnum.PushVerifyCode:
                    int userNumber = PushVerifyProtocol.CheckVerifyCode(svrResponse);
                    // A zero result from CheckVerifyCode ends handling; any other value triggers a
                    // certifier id refresh.
                    if (userNumber == 0)
                    {
                        break;
                    }
                    LogonProcedure.RefreshCertigierID();
                    break;
                case (int)ProtocolFuntionEnum.PushVerifyMsg:
                    PushVerifyMsg_Resposne respVerifyMsg = new PushVerifyMsgProtocol().GetResponseValue(svrResponse);
                    if (respVerifyMsg == null)
                    {
                        break;
                    }
                    ResportReceviedNetPackage(respVerifyMsg._messageID);

                    // The local message with this picture id is removed before the toast appears.
                    GlobalConfigInstance.SendMsgViewModel.DeleteMessageByImageId(respVerifyMsg._pictureID,respVerifyMsg._descriptInfo);
                    try
                    {
                        Action userInterfaceAction = () =>
                           {
                               Coding4Fun.Phone.Controls.ToastPrompt toast = new Coding4Fun.Phone.Controls.ToastPrompt
                                {
                                    Message = LanguagePackage.Language.INFO_VERIFY_ERROR
                                };
                                // Tapping the toast opens the page that shows the rejected image
                                // and its description.
                                toast.Tap += (sender2, er) =>
                                    {
                                        try
                                        {
                                            var rootFrame = Application.Current.RootVisual as Microsoft.Phone.Controls.PhoneApplicationFrame;

                                            if (rootFrame != null)
                                            {
                                                // A null URL or description becomes an empty string
                                                // and both are escaped, so each arrives as one query
                                                // value on the target page.
                                                rootFrame.Navigate(new Uri("/Views/UnPassVerifyPage.xaml?Url=" + Uri.EscapeDataString(respVerifyMsg._imageURL ?? "")+"&Description="+Uri.EscapeDataString(respVerifyMsg._descriptInfo ?? ""), UriKind.Relative));
                                            }
                                            
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                                        }
                                       
                                    };
                                toast.TextWrapping = TextWrapping.Wrap;
                                toast.Show(); 
                           };
                        Deployment.Current.Dispatcher.BeginInvoke(userInterfaceAction);
                    }
                    catch (Exception ex)
                    {
                        Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                    }
                    break;
            }
        }
        public static void ResportSendImageFinished(uint sendIndex, long imageId)
        {
            SendImageOK_Request sendImageOKRequest = new SendImageOK_Request(sendIndex, imageId);
            // Requests are serialized and terminated with NUL, the same framing
            // ProcessServerResponse splits on.
            string strResult = ProtocolBase_Serialize.Serialize(sendImageOKRequest) + "\0";

            byte[] sendContent = Encoding.UTF8.GetBytes(strResult);
            SendData(sendContent);
        }
        public static void ResportImageReceived(MsgReceived_Request  request)
        {
            // Same framing as the other reports; the request objects come from callers, such as
            // AutoDownloadMessage for received images.
            string strResult = ProtocolBase_Serialize.Serialize(request) + "\0";

            byte[] sendContent = Encoding.UTF8.GetBytes(strResult);
            SendData(sendContent);
        }

        public static void ResportImageReaded(MsgReaded_Request request)
        {
            string strResult = ProtocolBase_Serialize.Serialize(request) + "\0";

            byte[] sendContent = Encoding.UTF8.GetBytes(strResult);
            SendData(sendContent);
        }

        public static void ResportReceviedNetPackage(int netIndex)
        {
            // Built by hand: netIndex 42 gives {"MI":42} followed by NUL.
            string strResult = "{\"MI\":" + netIndex.ToString() + "}\0";

            byte[] sendContent = Encoding.UTF8.GetBytes(strResult);
            SendData(sendContent);
        }

        public static void  SendHeart()
        {
            // The heartbeat asks for no response, so svrResponse is never read.
            string svrResponse=string.Empty;
            BackgroundWorker bgWorker = new BackgroundWorker();
            // Runs for the process lifetime: it polls every second until the socket is connected,
            // sends the fixed two-byte packet, then waits five minutes between sends while the
            // connection lasts, and after a disconnect goes back to polling.
            bgWorker.DoWork += (sender, e) =>
            {
                // 断线重连之后继续发送心跳
                while (true)
                {
                    try
                    {
                        byte[] response = { 0x0b, 0 };
                        while (!(m_SocketProcedure.IsConnected()))
                        {
                            Thread.Sleep(1000);
                        }

                        while (m_SocketProcedure.IsConnected())
                        {
                            m_SocketProcedure.SendToServer(response, ref svrResponse, false);
                            AutoResetEvent sleepWaitHandle = new AutoResetEvent(false);
                            // The event is never signalled, so WaitOne is simply a five-minute
                            // timed wait.
                            sleepWaitHandle.WaitOne(TimeSpan.FromMinutes(5));
                            sleepWaitHandle.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are logged and the outer loop restarts, so one failure does
                        // not end the heartbeat.
                        Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                    }
                }
            };
            bgWorker.RunWorkerAsync();
        }
        public static void SendData(byte[] sendContent, bool bGetResponse = false)
        {
            string svrResponse = string.Empty;
            Logger.LoggerToFile("Send [" + Encoding.UTF8.GetString(sendContent, 0, sendContent.Length) + "] To Server.");
            // Each call sends on a new worker so the caller does not block; every caller in this
            // file uses the default of no response.
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += (sender, e) =>
            {
                try
                {
                    if (m_SocketProcedure.SendToServer(sendContent, ref svrResponse, bGetResponse))
                    {
                        // A response is processed only when longer than 8 characters, as with the
                        // receive loop.
                        if (RegexFormat.IsVaildString(svrResponse,8))
                        {
                            Logger.LoggerToConsol("Server Response: " + svrResponse);
                            ProcessServerResponse(svrResponse);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                }
            };
            bgWorker.RunWorkerAsync();
        }
        public static void ReveiceData()
        {
            if (m_ReceiveWorker.IsBusy)
            {
                return ;
            }
            // The handler is attached only while the worker is idle, which with the guard above
            // happens once.
            m_ReceiveWorker.DoWork += (sender, e) =>
            {
                while (true)
                {
                    try
                    {
                        string svrResponse = string.Empty;
                        // 没有连接(例如已注销)时稍等再试，不空转
                        if (!m_SocketProcedure.ReceiveFromServer(ref svrResponse))
                        {
                            Thread.Sleep(1000);
                        }
                        // Reads of 8 characters or fewer, including the empty string left by a
                        // failed read, are discarded.
                        if (RegexFormat.IsVaildString(svrResponse,8))
                        {
                            ProcessServerResponse(svrResponse);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                    }
                }
            };
            m_ReceiveWorker.RunWorkerAsync();
        }
        public static void CloseReceiveConnect()
        {
            try
            {
                // Only the socket is closed; the receive and heartbeat loops keep running, the
                // receive loop retrying every second and the heartbeat polling for a connection.
                m_SocketProcedure.Close();
            }
            catch (Exception ex)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
        }

        static private void AutoDownloadMessage(MessageContent msgContent)
        {
            // Two chained downloads: the thumbnail first without progress reporting, and only
            // after it succeeds the full image with progress; a cancel or error at either stage is
            // logged and ends the chain without a receipt.
            HttpTaskPool.CreateHttpTransferTask(TransferType.TaskTypeDownloadTask, msgContent.ThumbURL, msgContent.ThumbPath,msgContent.AutoId, null,
                    new RunWorkerCompletedEventHandler((senderx, ex) =>
                    {
                        // This outer handler runs when the thumbnail task completes.
                        if (ex.Cancelled == true)
                        {
                            Logger.LoggerToFile(LOGGER_LEVEL.WARRING,
                                "{0} tastk Cancle", msgContent.ThumbURL);
                        }
                        else if (ex.Error != null)
                        {
                            Logger.LoggerToFile(LOGGER_LEVEL.ERROR,
                                "{0} tastk  Error: {1} ", msgContent.ThumbURL, ex.Error.Message);
                        }
                        else
                        {
                            ProgressChangedEventHandler progressHandler = new ProgressChangedEventHandler((psender, pe) =>
                                  {
                                      Deployment.Current.Dispatcher.BeginInvoke(() =>
                                          {
                                              // Progress arrives off the UI thread and is
                                              // forwarded to the message item by AutoId through
                                              // the dispatcher.
                                              GlobalConfigInstance.MsgItemViewModel.SetMessageProgress(msgContent.AutoId, pe.ProgressPercentage);
                                          });
                                  });
                            // This handler runs when the full image task completes.
                            RunWorkerCompletedEventHandler completeHander = new RunWorkerCompletedEventHandler(delegate(object sender, RunWorkerCompletedEventArgs e)
                                {
                                    if (e.Cancelled == true)
                                    {
                                        Logger.LoggerToFile(LOGGER_LEVEL.WARRING,
                                            "{0} tastk Cancle", msgContent.ThumbURL);
                                    }
                                    else if (e.Error != null)
                                    {
                                        Logger.LoggerToFile(LOGGER_LEVEL.ERROR,
                                            "{0} tastk  Error: {1} ", msgContent.ThumbURL, e.Error.Message);
                                    }
                                    else
                                    {
                                       
                                        // Only after the full image is saved is the server told
                                        // the message was received and the local status set to
                                        // ReceivedMessage.
                                        MsgReceived_Request request = new MsgReceived_Request(new ReceiveInfo(msgContent.SendIndex, msgContent.ImageId, msgContent.PhoneNumber));
                                        ResportImageReceived(request);
                                        GlobalConfigInstance.SendMsgViewModel.SetMesssageStatus(msgContent.AutoId, MessageStatus.ReceivedMessage); 
                                        Action userInterfaceAction= () =>
                                        {
                                            AutoShowMessage(msgContent);
                                           
                                        };
                                        Deployment.Current.Dispatcher.BeginInvoke(userInterfaceAction);
                                    }
                                    Logger.LoggerToFile("{0} tastk.............Complete OK", msgContent.ThumbURL); 
                                });
                        
                            HttpTaskPool.CreateHttpTransferTask(TransferType.TaskTypeDownloadTask, msgContent.ImageURL, msgContent.ImagePath, msgContent.AutoId,
                                progressHandler,completeHander);
                        }
                        // Logged for the thumbnail stage whatever its outcome, including cancel
                        // and error.
                        Logger.LoggerToFile("{0} tastk.............Complete OK", msgContent.ThumbURL); 
                    }));
        }

        static void AutoShowMessage(MessageContent msgContent)
        {
            // When the receive page is already showing, only the new-message count is refreshed
            // instead of navigating.
            if (HelperUIElement.IsOnReceivePage)
            {
                NewMessageCount.m_NewMsgCount.GetNewMsgCount();
                return;
            }
            
            try
            {
                var rootFrame = Application.Current.RootVisual as Microsoft.Phone.Controls.PhoneApplicationFrame;

                if (rootFrame != null)
                {
                    // Opens the receive page with the message AutoId and sender phone as query
                    // values; this runs through the dispatcher because navigation needs the UI
                    // thread.
                    rootFrame.Navigate(new Uri("/Views/ReceivePage.xaml?MessageId=" + msgContent.AutoId+"&PhoneNumber="+msgContent.PhoneNumber, UriKind.Relative));
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
        }
    }
}
