using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WorkflowDesigner.Workflow;

namespace WorkflowDesigner
{
    /// <summary>
    /// The palette at the left and the design view filling the rest of the plug-in. A shape pressed
    /// in the palette and released over the design view adds an item of its kind there.
    /// </summary>
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// 正在从工具箱拖出的图元，没有拖动时为 null
        /// </summary>
        WorkflowBase m_itemDragging = null;

        public MainPage()
        {
            InitializeComponent();
            OnInit();
        }

        private void OnInit()
        {
            // The design view's own kind gives it no size, so it is sized here to the plug-in
            // beside the palette. Its first sizing draws the grid and the sample flow.
            theDesignView.ResizeTo(Math.Max(0, Utility.BrowserClientWidth - theToolBox.Width), Utility.BrowserClientHeight);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(MainPage_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(MainPage_MouseLeftButtonUp);
        }

        void MainPage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_itemDragging = theToolBox.FindItemMouseOver();
            if (m_itemDragging != null)
            {
                this.CaptureMouse();
            }
        }

        /// <summary>
        /// The drop point is taken in the design canvas's coordinates; a release outside the design
        /// view adds nothing.
        /// </summary>
        void MainPage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_itemDragging != null)
            {
                this.ReleaseMouseCapture();
                Point ptView = e.GetPosition(theDesignView);
                Rect rtView = new Rect(0, 0, theDesignView.ActualWidth, theDesignView.ActualHeight);
                if (Utility.PtInRect(rtView, ptView))
                {
                    App.theMainView.AddFlowItem(m_itemDragging, e.GetPosition(theDesignView.LayoutRoot));
                }
                m_itemDragging = null;
            }
        }
    }
}
