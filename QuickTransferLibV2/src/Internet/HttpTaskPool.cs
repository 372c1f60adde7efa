/*
 * Keeps one process-wide queue of HTTP transfer tasks and caps how many run at once. A create call
 * queues a task unless one with the same server URL and transfer type is already queued, then asks
 * the scheduler to start work. Each finished task removes itself and schedules again, so queued
 * tasks start one by one as running slots free up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.Internet
{
    public class HttpTaskPool
    {
        private static ObservableCollection<HttpTransferTask> m_TaskCollection = new ObservableCollection<HttpTransferTask>();
        /// <summary>
        /// Read once when the type is first used, so later config changes do not alter the limit.
        /// </summary>
        private static readonly int m_MaxTaskRunning = GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.MaxTransferThread;


        public static void CreateHttpTransferTask(TransferType taskType, string serverURL, string isolatedPaht, 
            long contentId = -1, ProgressChangedEventHandler onProgressChanged = null, RunWorkerCompletedEventHandler onWorkComleted = null)
        {
            // A repeat request for the same URL and transfer type adds nothing but still triggers
            // scheduling below.
            var queryColl = (from v in m_TaskCollection where v.TaskContext.ServerURL == serverURL && v.TaskContext.TransferType == taskType select v);
            if (!queryColl.Any())
            {
                HttpTransferTask httpTask = new HttpTransferTask(taskType, serverURL, isolatedPaht, contentId, 
                    onProgressChanged, OnTaskComleted + onWorkComleted);
                m_TaskCollection.Add(httpTask);
            }

            HttpTaskPool.SheduleTask();
        }

        public static void StopHttpTransferTask(int taskId)
        {
            var queryColl = (from v in m_TaskCollection where v.TaskContext.TransferContextId == taskId select v);
            if (queryColl.Any())
            {
                queryColl.First().StopTask();
                // Stopping does not schedule, so the freed slot stays idle until the next create
                // or completion.
                m_TaskCollection.Remove(queryColl.First());
            }
        }

        public static void SheduleTask()
        {
            var runTasks = (from v in m_TaskCollection where v.TaskContext.TransferState == TransferStatus.TaskStatusRunning select v);
            if (runTasks.Count() < m_MaxTaskRunning)
            {
                // At most one task starts per call, and the most recently created new task goes
                // first.
                var nextTask = (from v in m_TaskCollection where v.TaskContext.TransferState == TransferStatus.TaskStatusNew orderby v.TaskContext.CreateTime descending select v);
                if (nextTask.Any()) { nextTask.First().RunTask(); }
            }
        }

        private static void OnTaskComleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            // 先将任务移出任务池，然后任务再调用调用者的回调
            HttpTransferTask httpTask = sender as HttpTransferTask;
            m_TaskCollection.Remove(httpTask);
            HttpTaskPool.SheduleTask();
        }
    }
}
