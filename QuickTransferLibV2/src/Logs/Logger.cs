/*
 * Formats log lines as "[date time] [LEVEL] (Class:Method):message", taking the class and method
 * from the caller's stack frame. The file variants append each line to a static buffer and then
 * flush it at once. SaveLogToFile takes the buffer text under the same auto-reset event, clears
 * the buffer and appends the text to a per-day file in isolated storage. A formatting failure
 * drops the entry. A failure while creating or opening the file leaves the text in the buffer for
 * the next save.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Diagnostics;

using System.IO;
using System.IO.IsolatedStorage;

using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Logs
{
    /// <summary>
    /// Provide method for app logs.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Starts signaled and guards m_LogBuffer, so appends on one thread and the read-and-clear
        /// in SaveLogToFile on another never interleave.
        /// </summary>
        private static readonly AutoResetEvent m_ReadWriteSyncEvent = new AutoResetEvent(true);

        private static StringBuilder m_LogBuffer = new StringBuilder();
        /// <summary>
        /// True only between BeginInteraction and EndInteraction.
        /// </summary>
        private static bool m_IsBeginCalled;

        private static void BeginInteraction()
        {
            m_ReadWriteSyncEvent.WaitOne();
            m_IsBeginCalled = true;
        }

        private static void EndInteraction()
        {
            // A second EndInteraction, or one made before any begin, throws, so the two calls must
            // pair one-to-one.
            if (!m_IsBeginCalled)
                throw new InvalidOperationException("You must call BeginDatabaseInteraction before calling this method!");
            
            m_IsBeginCalled = false;

            m_ReadWriteSyncEvent.Set();
        }
        //End of thread-safe func

        private static bool CheckDebugLevel()
        {
            // Returns true unconditionally, so every LoggerToFile and LoggerToConsol call goes on
            // to format its message.
            return true;
        }

        private static void SaveLogToFile()
        {
            // Writes one file per day. Slashes in the short date become underscores so the date is
            // not read as nested directories.
            string fileName = DirectoryConst.m_LogFileDir + "/" + DateTime.Now.ToShortDateString().Replace('/','_') + ".log";

            try
            {
                // Creates an empty file on the first save of the day and disposes the stream that
                // CreateFile returns at once, so the Append open below holds the only handle.
                if (!GlobalConfigInstance.m_IsolatedStorage.FileExists(fileName))
                {
                    GlobalConfigInstance.m_IsolatedStorage.CreateFile(fileName).Dispose();
                }

                using (StreamWriter streamWriter = new StreamWriter(GlobalConfigInstance.m_IsolatedStorage.OpenFile(fileName, FileMode.Append)))
                {
                    // The buffer is read and cleared under the lock, but the disk write happens
                    // after the lock is released, so threads appending lines wait only for the
                    // copy and not for the I/O.
                    BeginInteraction();
                    string tmpMessage = m_LogBuffer.ToString();
                    m_LogBuffer.Clear();
                    EndInteraction();

                    streamWriter.Write(tmpMessage);
                }
            }
            catch (Exception)
            {
                //Ignore
            }
        }

        public static void LoggerToFile(LOGGER_LEVEL level, string logMessage, params object[] objParams)
        {
            if(!CheckDebugLevel())
            {
                return;
            }

            string finalMessage = string.Empty;

            try
            {
                // Frame 0 is this method, and frame 1 is whoever called it; that caller supplies
                // the class and method shown in the line.
                StackTrace stackTrace = new StackTrace();     // get call stack  

                // DeclaringType can be null for dynamic methods. The resulting
                // NullReferenceException is caught below and leaves finalMessage empty.
                Type declaringType = stackTrace.GetFrame(1).GetMethod().DeclaringType;
                string methodName = stackTrace.GetFrame(1).GetMethod().Name;
                string classAndMethodName = "(" + declaringType.Name + ":" + methodName + "):";

                // Example: level DEFAULT, logMessage "x={0}" and objParams {5}, called from
                // Foo.Bar, gives "[<short date> <long time>] [DEFAULT] (Foo:Bar):x=5".
                finalMessage = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] [" +
                                      level.ToString() + "] " + classAndMethodName + string.Format(logMessage, objParams);
            }
            catch (System.Exception ex)
            {
            	//Ignore..
            }


            // An empty message means the try failed, for example a FormatException from a "{1}"
            // placeholder given only one argument, so nothing is buffered.
            if(string.Empty == finalMessage)
            {
                return;
            }

            // Append under the lock, release it, then flush. SaveLogToFile takes the lock itself,
            // so calling it while the lock is still held would block forever on the non-reentrant
            // auto-reset event.
            BeginInteraction();

            m_LogBuffer.AppendLine(finalMessage);

            EndInteraction();

            SaveLogToFile();
        }

        public static void LoggerToConsol(LOGGER_LEVEL level, string logMessage, params object[] objParams)
        {
            if (!CheckDebugLevel())
            {
                return;
            }

            string finalMessage = string.Empty;

            try
            {
                StackTrace stackTrace = new StackTrace();     // get call stack  

                Type declaringType = stackTrace.GetFrame(1).GetMethod().DeclaringType;
                string methodName = stackTrace.GetFrame(1).GetMethod().Name;
                string classAndMethodName = "(" + declaringType.Name + ":" + methodName + "):";

                finalMessage = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] [" +
                                      level.ToString() + "] " + classAndMethodName + string.Format(logMessage, objParams);
            }
            catch (System.Exception ex)
            {
                //Ignore..
            }


            if (string.Empty == finalMessage)
            {
                return;
            }
        }

        public static void LoggerToConsol(string logMessage)
        {
            if (!CheckDebugLevel())
            {
                return;
            }

            // Overloads that take no level tag their lines DEFAULT.
            LOGGER_LEVEL level = LOGGER_LEVEL.DEFAULT;
            string finalMessage = string.Empty;

            try
            {
                StackTrace stackTrace = new StackTrace();     // get call stack  

                Type declaringType = stackTrace.GetFrame(1).GetMethod().DeclaringType;
                string methodName = stackTrace.GetFrame(1).GetMethod().Name;
                string classAndMethodName = "(" + declaringType.Name + ":" + methodName + "):";

                // There is no string.Format call here, so braces in logMessage stay literal and
                // cannot throw.
                finalMessage = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] [" +
                                      level.ToString() + "] " + classAndMethodName + logMessage; 
            }
            catch (System.Exception ex)
            {
                //Ignore..
            }


            if (string.Empty == finalMessage)
            {
                return;
            }
        }

        public static void LoggerToConsol(string logMessage, params object[] objParams)
        {
            if (!CheckDebugLevel())
            {
                return;
            }

            LOGGER_LEVEL level = LOGGER_LEVEL.DEFAULT;
            string finalMessage = string.Empty;

            try
            {
                StackTrace stackTrace = new StackTrace();     // get call stack  

                Type declaringType = stackTrace.GetFrame(1).GetMethod().DeclaringType;
                string methodName = stackTrace.GetFrame(1).GetMethod().Name;
                string classAndMethodName = "(" + declaringType.Name + ":" + methodName + "):";

                finalMessage = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] [" +
                                      level.ToString() + "] " + classAndMethodName + string.Format(logMessage, objParams);
            }
            catch (System.Exception ex)
            {
                //Ignore..
            }


            if (string.Empty == finalMessage)
            {
                return;
            }
        }

        /// <summary>
        /// Same flow as the leveled LoggerToFile, with DEFAULT as the level.
        /// </summary>
        public static void LoggerToFile(string logMessage, params object[] objParams)
        {
            if (!CheckDebugLevel())
            {
                return;
            }

            LOGGER_LEVEL level = LOGGER_LEVEL.DEFAULT;
            string finalMessage = string.Empty;

            try
            {
                StackTrace stackTrace = new StackTrace();     // get call stack  

                Type declaringType = stackTrace.GetFrame(1).GetMethod().DeclaringType;
                string methodName = stackTrace.GetFrame(1).GetMethod().Name;
                string classAndMethodName = "(" + declaringType.Name + ":" + methodName + "):";

                finalMessage = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] [" +
                                      level.ToString() + "] " + classAndMethodName + string.Format(logMessage, objParams);
            }
            catch (System.Exception ex)
            {
                //Ignore..
            }


            if (string.Empty == finalMessage)
            {
                return;
            }

            BeginInteraction();

            m_LogBuffer.AppendLine(finalMessage);

            EndInteraction();

            SaveLogToFile();
        }

        public static void LoggerToFile(string logMessage)
        {
            if (!CheckDebugLevel())
            {
                return;
            }

            LOGGER_LEVEL level = LOGGER_LEVEL.DEFAULT;
            string finalMessage = string.Empty;

            try
            {
                StackTrace stackTrace = new StackTrace();     // get call stack  

                Type declaringType = stackTrace.GetFrame(1).GetMethod().DeclaringType;
                string methodName = stackTrace.GetFrame(1).GetMethod().Name;
                string classAndMethodName = "(" + declaringType.Name + ":" + methodName + "):";

                // Concatenated without formatting, so a message such as "{0}" is logged exactly as
                // written.
                finalMessage = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] [" +
                                      level.ToString() + "] " + classAndMethodName + logMessage;
            }
            catch (System.Exception ex)
            {
                //Ignore..
            }


            if (string.Empty == finalMessage)
            {
                return;
            }

            BeginInteraction();

            m_LogBuffer.AppendLine(finalMessage);

            EndInteraction();

            SaveLogToFile();
        }

        /// <summary>
        /// Creates the log directory if it is absent. Without it, file creation in SaveLogToFile
        /// fails and its catch hides the error, so entries pile up in the buffer unsaved.
        /// </summary>
        public static void InitLogger()
        {
            if (!QuickTransferLibV2.Configs.GlobalConfigInstance.m_IsolatedStorage.DirectoryExists(DirectoryConst.m_LogFileDir))
            {
                QuickTransferLibV2.Configs.GlobalConfigInstance.m_IsolatedStorage.CreateDirectory(DirectoryConst.m_LogFileDir);
            }
        }
    }
}
