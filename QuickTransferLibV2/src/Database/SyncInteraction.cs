/*
 * Serializes a begin/end section across every instance and subclass: one static auto-reset event
 * lets a single caller at a time run between BeginInteraction and EndInteraction.
 */
using System;
using System.Threading;

namespace QuickTransferLibV2.Database
{
    public class SyncInteraction
    {
        private static readonly AutoResetEvent r_SyncInteraction = new AutoResetEvent(true);
        private static bool m_IsBeginCalled;

        protected void BeginInteraction()
        {
            // The event starts signaled, so the first caller passes and resets it, and later
            // callers block until EndInteraction calls Set.
            r_SyncInteraction.WaitOne();
            m_IsBeginCalled = true;
        }

        protected void EndInteraction()
        {
            if (!m_IsBeginCalled)
                throw new InvalidOperationException("You must call BeginDatabaseInteraction before calling this method!");
            
            m_IsBeginCalled = false;

            r_SyncInteraction.Set();
        }
    }
}
