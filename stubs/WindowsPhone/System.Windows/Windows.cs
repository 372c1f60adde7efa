// Stand-in of the Windows Phone platform (not the real platform): the application, its dispatcher and
// message boxes. There is no screen: the dispatcher runs what it is given on one thread of its own, as the
// phone's UI thread would, and a message box prints its text and answers OK.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Phone.Controls;

namespace System.Windows
{
    public class DependencyObject
    {
        public Dispatcher Dispatcher
        {
            get { return Deployment.Current.Dispatcher; }
        }
    }

    public class UIElement : DependencyObject
    {
    }

    public class Deployment : DependencyObject
    {
        static readonly Deployment m_Current = new Deployment();
        readonly Dispatcher m_Dispatcher = new Dispatcher();

        public static Deployment Current
        {
            get { return m_Current; }
        }

        public new Dispatcher Dispatcher
        {
            get { return m_Dispatcher; }
        }
    }

    public class Content
    {
        // The phone's screen size in portrait.
        public double ActualWidth
        {
            get { return 480; }
        }

        public double ActualHeight
        {
            get { return 800; }
        }
    }

    public class SilverlightHost
    {
        readonly Content m_Content = new Content();

        public Content Content
        {
            get { return m_Content; }
        }
    }

    public class Application
    {
        static readonly Application m_Current = new Application();
        readonly SilverlightHost m_Host = new SilverlightHost();

        public static Application Current
        {
            get { return m_Current; }
        }

        public SilverlightHost Host
        {
            get { return m_Host; }
        }

        // The host program sets the root visual; until then it is a frame that keeps where it was navigated.
        public UIElement RootVisual { get; set; } = new PhoneApplicationFrame();
    }

    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[MessageBox] " + caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public enum TextWrapping
    {
        NoWrap = 1,
        Wrap = 2,
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();

        internal Dispatcher()
        {
            var thread = new Thread(() =>
            {
                foreach (Action action in m_Queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[Dispatcher] " + ex);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Name = "Dispatcher";
            thread.Start();
        }

        public void BeginInvoke(Action a)
        {
            m_Queue.Add(a);
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Media
{
    // No visual tree exists without a screen: an element has no children.
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            throw new ArgumentOutOfRangeException("childIndex");
        }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool
        {
            get { return false; }
        }
    }
}
