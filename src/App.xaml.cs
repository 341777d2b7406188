using System;
using System.Globalization;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Input;
using WorkflowDesigner.Resources;
using WorkflowDesigner.Workflow.Area;

namespace WorkflowDesigner
{
    public partial class App : Application
    {
        /// <summary>
        /// 界面语言
        /// </summary>
        public enum UILanguage
        {
            Language_CHS,
            Language_ENU
        }

        /// <summary>
        /// 设计区域，活动与连线都在其中
        /// </summary>
        public static DesignView theMainView = null;

        /// <summary>
        /// The highest Z index given so far. Grid lines stay at 1, so every item is drawn above them.
        /// </summary>
        private static int m_nMaxIndex = 1;

        public App()
        {
            this.Startup += new StartupEventHandler(Application_Startup);
            this.UnhandledException += new EventHandler<ApplicationUnhandledExceptionEventArgs>(Application_UnhandledException);

            InitializeComponent();
        }

        /// <summary>
        /// The design view is known to the items before the page is laid out, because its first
        /// sizing adds the sample flow, whose items call back into it.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainPage page = new MainPage();
            theMainView = page.theDesignView;
            this.RootVisual = page;
            page.KeyDown += new KeyEventHandler(RootVisual_KeyDown);
            HtmlPage.RegisterScriptableObject("DesignView", theMainView);
        }

        private void RootVisual_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                theMainView.DeleteSelectedFlowItem();
            }
        }

        /// <summary>
        /// An error that escapes a handler is shown to the user in the chosen language.
        /// </summary>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            MessageBox.Show(string.Format(SR.UnhandledError, e.ExceptionObject.Message), SR.ProductName, MessageBoxButton.OK);
        }

        /// <summary>
        /// Ctrl 键是否按下，按下时保留其他活动的选中状态
        /// </summary>
        public static bool IsCtrlKeyDown
        {
            get
            {
                return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            }
        }

        /// <summary>
        /// 每次读取都返回比之前更高的层次
        /// </summary>
        public static int NextMaxIndex
        {
            get
            {
                return ++m_nMaxIndex;
            }
        }

        /// <summary>
        /// 切换界面语言
        /// </summary>
        public static void ChangeLangeuage(UILanguage lang)
        {
            if (lang == UILanguage.Language_ENU)
            {
                SR.Culture = new CultureInfo("en-US");
            }
            else
            {
                SR.Culture = new CultureInfo("zh-CN");
            }
        }
    }
}
