/*
 * Opens a LINQ to SQL database in the phone's isolated storage and sends every write through one
 * process-wide gate. DatabaseTable declares the six tables, and DatabaseContent adds a lazily
 * built singleton that creates the database or upgrades its schema on first access. The static
 * Insert and Delete helpers queue changes while holding an AutoResetEvent, release it, and only
 * then optionally call SubmitChanges, which takes the same event again for the write. That
 * release-before-submit order matters because the event is not reentrant: a thread that submits
 * while still holding it would wait on itself forever.
 */
using System;
using System.Data.Linq;
using System.Threading;
using System.Collections.Generic;

using Microsoft.Phone.Data.Linq;

using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Database
{
    /// <summary>
    /// The DataContext base fills in each public Table&lt;T&gt; field when an instance is
    /// constructed, so none of them is assigned here.
    /// </summary>
    public class DatabaseTable : DataContext
    {
        // 用户配置信息数据库
        public Table<AdminConfigInfo> tab_ConfigInfo;

        // HTTP文件传输数据库
        public Table<HttpFileTransfer> tab_HttpFileTransfer;

        // 表情符号数据库
        public Table<FaceContent> tab_FaceList;

        // 用户信息数据库
        public Table<UserInfo> tab_UserInfo;

        // 本地消息数据库
        public Table<MessageContent> tab_SendMsgContent;

        // 朋友列表
        public Table<FriendContacts> tab_FriendContacts;

        public DatabaseTable(string fileOrConnection) : base(fileOrConnection)
        {

        }

        public DatabaseTable(string fileOrConnection, System.Data.Linq.Mapping.MappingSource mapping) : base(fileOrConnection, mapping)
        {

        }
    }

    public class DatabaseContent : DatabaseTable
    {
        /// <summary>
        /// Puts the .sdf file in a Database folder of the app's isolated storage; LoadDatabase
        /// builds the singleton from this string.
        /// </summary>
        private const string m_DBConnString = "Data Source=isostore:/Database/QuickTransferV2.sdf";

        private static readonly object r_syncLoad = new object();
        /// <summary>
        /// Starts signalled so the first BeginDatabaseInteraction passes at once. Each WaitOne
        /// consumes the signal and each Set lets one waiter through, so the gate has one holder at
        /// a time.
        /// </summary>
        private static readonly AutoResetEvent m_DatabaseMutex = new AutoResetEvent(true);
        /// <summary>
        /// A single flag shared by all threads. It is set by whoever takes the gate and cleared on
        /// release.
        /// </summary>
        private static bool m_IsBeginCalled;
        private static bool m_IsInitialized;

        private static DatabaseContent m_SingletonInstance;

        /// <summary>
        ///     Gets the singleton instance for the app database.
        /// </summary>
        public static DatabaseContent GlobalDatabaseInstance
        {
            // The first read calls InitializeDatabase, which reads this property again; that
            // nested read returns straight away because the initialized flag is already set by
            // then.
            get
            {
                if (!m_IsInitialized)
                {
                    InitializeDatabase();
                }

                return m_SingletonInstance;
            }
        }


        public DatabaseContent(string fileOrConnection) : base(fileOrConnection)
        {
            
        }

        public  DatabaseContent(string fileOrConnection, System.Data.Linq.Mapping.MappingSource mapping) : base(fileOrConnection, mapping)
        {
            
        }


        private static bool IsNeedReInitDatabase()
        {
            return false;
        }

        private static void LoadDatabase()
        {
            // The lock stops two threads that both see a null instance from building two contexts.
            // The null check inside it makes later calls do nothing.
            lock (r_syncLoad)
            {
                if (m_SingletonInstance == null)
                {
                    m_SingletonInstance = new DatabaseContent(m_DBConnString);
                }
            }
        }


        /// <summary>
        /// 每次启动的时候都会走这里
        /// </summary>
        private static void InitializeDatabase()
        {
            if (m_IsInitialized)
            {
                return;
            }

            LoadDatabase();

            // Set before any use of GlobalDatabaseInstance below, because that getter calls back
            // into this method while the flag is false and would otherwise recurse without end.
            m_IsInitialized = true;

            // 追踪所有的变化
            GlobalDatabaseInstance.ObjectTrackingEnabled = true;

            // 如果数据库存在之前的版本，更新数据库 否则创建数据库
            if (GlobalDatabaseInstance.DatabaseExists())
            {
                var updater = GlobalDatabaseInstance.CreateDatabaseSchemaUpdater();
                var databaseSchemaVersion = updater.DatabaseSchemaVersion;

                // Only a database stamped below 1 is migrated. A stored version of 0 gains the
                // PushNotifySwitch column on UserInfo and is restamped 1 in the same Execute, so
                // the step runs once; a version of 1 or more is left alone.
                if (databaseSchemaVersion < 1)
                {
                    switch (databaseSchemaVersion)
                    {
                        // 版本号改为1 新加的用户推送消息开启关闭字段，放在用户信息里面
                        case 0:
                            updater.AddColumn<UserInfo>("PushNotifySwitch");
                            updater.DatabaseSchemaVersion = 1;
                            updater.Execute();
                            break;
                    }
                }

                // When no rebuild is wanted the method returns here. CreateNewDatabase therefore
                // runs only for a missing database or after the old one is deleted and a fresh
                // context loaded.
                if (IsNeedReInitDatabase())
                {
                    m_SingletonInstance.DeleteDatabase();
                    m_SingletonInstance.Dispose();
                    m_SingletonInstance = null;

                    LoadDatabase();
                }
                else
                    return;
            }

            CreateNewDatabase();
        }

        /// <summary>
        /// 创建新的数据库
        /// </summary>
        private static void CreateNewDatabase()
        {
            try
            {
                GlobalDatabaseInstance.CreateDatabase();
                GlobalDatabaseInstance.SubmitChanges();

                // 设置数据库版本
                var updater = GlobalDatabaseInstance.CreateDatabaseSchemaUpdater();

                // A new database is stamped with ParamConst.DatabaseVersion so the upgrade path
                // above skips it on the next start. Any failure while creating or stamping is
                // logged and not rethrown.
                updater.DatabaseSchemaVersion = ParamConst.DatabaseVersion;
                updater.Execute();
            }
            catch (Exception exp)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, exp.Message);
            }
        }

        /// <summary>
        ///     Submits all pending operations in the database, except when a change can not be resolved, 
        ///     in which case all pending operations performed on this instance are cancelled.
        /// </summary>
        public void SubmitChanges()
        {
            // Stays true whenever the first submit throws, whether from a conflict or any other
            // exception, so a second submit follows in both cases.
            bool tryToResubmit = true;

            // 数据库操作
            try
            {
                BeginDatabaseInteraction();
                // ContinueOnConflict tries every pending change and reports all conflicts together
                // instead of stopping at the first.
                base.SubmitChanges(ConflictMode.ContinueOnConflict);
                tryToResubmit = false;
            }
            catch (ChangeConflictException conflictException)
            {
                // 如果没办法解决那么久把所有的东西丢了啊 
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, conflictException.Message);

                // Each conflicting member first takes the database's current value. Any object
                // conflict still open after that keeps the in-memory values, so every reported
                // conflict is marked resolved before the retry.
                foreach (var currentConflict in this.ChangeConflicts)
                {
                    foreach (var objectConflict in currentConflict.MemberConflicts)
                    {
                        objectConflict.Resolve(RefreshMode.OverwriteCurrentValues);
                    }

                    if (!currentConflict.IsResolved)
                    {
                        currentConflict.Resolve(RefreshMode.KeepCurrentValues);
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, exp.Message);
            }

            // The retry runs while this call still holds the gate. A NullReferenceException is
            // logged and shown to the user as a fatal-error message box on the UI dispatcher, and
            // the gate is released before returning. Other exceptions are only logged and fall
            // through to the release at the end.
            if (tryToResubmit)
            {
                // 在冲突解决之后可以重传就重传 其他情况重启 
                try
                {
                    base.SubmitChanges(ConflictMode.ContinueOnConflict);
                }
                catch (Exception exp)
                {
                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, exp.Message);
                    if (exp is NullReferenceException)
                    {
                        Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, "当前数据库操作产生了一个无法挽回的错误，应用程序将退出，请尝试重新启动应用程序。如果还是不能解决问题，请卸载重新安装应用程序.");
                        
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => 
                        { 
                             System.Windows.MessageBox.Show("当前数据库操作产生了一个无法挽回的错误，应用程序将退出，请尝试重新启动应用程序。如果还是不能解决问题，请卸载重新安装应用程序.", "致命错误", System.Windows.MessageBoxButton.OK); 
                        });
                        
                        // 结束当前的数据库事务
                        EndDatabaseInteraction();
                        return;
                    }
                }
            }

            EndDatabaseInteraction();
        }

        /// <summary>
        /// Queues all items under the gate and releases it before submitting, because SubmitChanges
        /// takes the gate again. With saveNow false the rows stay pending until a later
        /// SubmitChanges on the singleton.
        /// </summary>
        public static void InsertCollectionIntoStore<T>(IEnumerable<T> items, Table<T> table, bool saveNow = true) where T : class
        {
            try
            {
                BeginDatabaseInteraction();

                table.InsertAllOnSubmit(items);
            }
            catch (Exception exp)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, exp.Message);
            }
            
            EndDatabaseInteraction();

            if (saveNow)
            {
                GlobalDatabaseInstance.SubmitChanges();
            }
        }

        /// <summary>
        /// Follows the same steps for one item. An exception from InsertOnSubmit is logged, and the
        /// submit still runs when saveNow is true.
        /// </summary>
        public static void Insert<T>(T item, Table<T> table, bool saveNow = true) where T : class
        {
            try
            {
                BeginDatabaseInteraction();

                table.InsertOnSubmit(item);
            }
            catch (Exception exp)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, exp.Message);
            }

            EndDatabaseInteraction();
            if (saveNow)
            {
                GlobalDatabaseInstance.SubmitChanges();
            }
        }

        public static void DeleteCollectionFromStore<T>(IEnumerable<T> items, Table<T> table, bool saveNow = true) where T : class
        {
            try
            {
                BeginDatabaseInteraction();

                table.DeleteAllOnSubmit(items);
            }
            catch (Exception exp)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, exp.Message);
            }

            EndDatabaseInteraction();
            if (saveNow)
            {
                GlobalDatabaseInstance.SubmitChanges();
            }
        }

        public static void Delete<T>(T item, Table<T> table, bool saveNow = true) where T : class
        {
            try
            {
                BeginDatabaseInteraction();

                table.DeleteOnSubmit(item);
            }
            catch (Exception exp)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, exp.Message);
            }
            EndDatabaseInteraction();

            if (saveNow)
            {
                GlobalDatabaseInstance.SubmitChanges();
            }
        }

        private static void BeginDatabaseInteraction()
        {
            // Waits with no timeout, so every Begin has to be paired with an End on every path, as
            // the helpers above do after their catch blocks.
            m_DatabaseMutex.WaitOne();

            m_IsBeginCalled = true;
        }

        private static void EndDatabaseInteraction()
        {
            // Throws InvalidOperationException on a release with no acquire before it. The check
            // reads the shared flag, not which thread took the gate.
            if (!m_IsBeginCalled)
            {
                throw new InvalidOperationException("You must call BeginDatabaseInteraction before calling this method!");
            }

            m_IsBeginCalled = false;
            m_DatabaseMutex.Set();
        }
    }
}
