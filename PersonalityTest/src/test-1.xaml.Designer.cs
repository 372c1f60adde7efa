#pragma warning disable 1591

namespace PersonalityTest {
    
    
    public partial class test_1 : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        /// <summary>
        /// LayoutRoot 是包含所有页面内容的根网格。
        /// </summary>
        internal System.Windows.Controls.Grid LayoutRoot;
        
        /// <summary>
        /// TitlePanel 包含应用程序的名称和页标题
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
        /// ContentPanel - 在此处放置其他内容
        /// </summary>
        internal System.Windows.Controls.Grid ContentPanel;
        
        /// <summary>
        /// btnPre
        /// </summary>
        internal System.Windows.Controls.Button btnPre;
        
        /// <summary>
        /// btnNex
        /// </summary>
        internal System.Windows.Controls.Button btnNex;
        
        /// <summary>
        /// tbkId
        /// </summary>
        internal System.Windows.Controls.TextBlock tbkId;
        
        /// <summary>
        /// tbkQuestion
        /// </summary>
        internal System.Windows.Controls.TextBlock tbkQuestion;
        
        /// <summary>
        /// gridAnswer
        /// </summary>
        internal System.Windows.Controls.Grid gridAnswer;
        
        /// <summary>
        /// rbtAns1
        /// </summary>
        internal System.Windows.Controls.RadioButton rbtAns1;
        
        /// <summary>
        /// rbtAns2
        /// </summary>
        internal System.Windows.Controls.RadioButton rbtAns2;
        
        /// <summary>
        /// rbtAns3
        /// </summary>
        internal System.Windows.Controls.RadioButton rbtAns3;
        
        /// <summary>
        /// rbtAns4
        /// </summary>
        internal System.Windows.Controls.RadioButton rbtAns4;
        
        /// <summary>
        /// rbtAns5
        /// </summary>
        internal System.Windows.Controls.RadioButton rbtAns5;
        
        /// <summary>
        /// rbtAns6
        /// </summary>
        internal System.Windows.Controls.RadioButton rbtAns6;
        
        /// <summary>
        /// psbNow
        /// </summary>
        internal System.Windows.Controls.ProgressBar psbNow;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/PersonalityTest;component/test-1.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.ApplicationTitle = ((System.Windows.Controls.TextBlock)(this.FindName("ApplicationTitle")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ContentPanel = ((System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.btnPre = ((System.Windows.Controls.Button)(this.FindName("btnPre")));
            this.btnNex = ((System.Windows.Controls.Button)(this.FindName("btnNex")));
            this.tbkId = ((System.Windows.Controls.TextBlock)(this.FindName("tbkId")));
            this.tbkQuestion = ((System.Windows.Controls.TextBlock)(this.FindName("tbkQuestion")));
            this.gridAnswer = ((System.Windows.Controls.Grid)(this.FindName("gridAnswer")));
            this.rbtAns1 = ((System.Windows.Controls.RadioButton)(this.FindName("rbtAns1")));
            this.rbtAns2 = ((System.Windows.Controls.RadioButton)(this.FindName("rbtAns2")));
            this.rbtAns3 = ((System.Windows.Controls.RadioButton)(this.FindName("rbtAns3")));
            this.rbtAns4 = ((System.Windows.Controls.RadioButton)(this.FindName("rbtAns4")));
            this.rbtAns5 = ((System.Windows.Controls.RadioButton)(this.FindName("rbtAns5")));
            this.rbtAns6 = ((System.Windows.Controls.RadioButton)(this.FindName("rbtAns6")));
            this.psbNow = ((System.Windows.Controls.ProgressBar)(this.FindName("psbNow")));
        }
    }
}

#pragma warning restore 1591
