#pragma warning disable 1591

namespace PersonalityTest {
    
    
    /// <summary>
    /// MainPage
    /// </summary>
    public partial class MainPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        /// <summary>
        /// LayoutRoot 是包含所有页面内容的根网格。
        /// </summary>
        internal System.Windows.Controls.Grid LayoutRoot;
        
        /// <summary>
        /// TitlePanel 包含应用程序的名称和页标题。
        /// </summary>
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        /// <summary>
        /// ApplicationTitle
        /// </summary>
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        
        /// <summary>
        /// PageTitle
        /// </summary>
        internal System.Windows.Controls.TextBlock PageTitle;
        
        /// <summary>
        /// ContentPanel - 在此处放置其他内容。
        /// </summary>
        internal System.Windows.Controls.Grid ContentPanel;
        
        /// <summary>
        /// lsbMain
        /// </summary>
        internal System.Windows.Controls.ListBox lsbMain;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/PersonalityTest;component/MainPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.ApplicationTitle = ((System.Windows.Controls.TextBlock)(this.FindName("ApplicationTitle")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ContentPanel = ((System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.lsbMain = ((System.Windows.Controls.ListBox)(this.FindName("lsbMain")));
        }
    }
}

#pragma warning restore 1591
