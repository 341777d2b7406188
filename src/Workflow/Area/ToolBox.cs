/*
 * Fills the palette with one preview instance each of the start, end, normal and condition node
 * controls, each followed by a centred caption, and reports which of those nodes the pointer is
 * over. The nodes are built with the preview flag, which in FlowStart leaves only the hover
 * handlers wired. Those handlers set IsMouseOver, and FindItemMouseOver reads that flag.
 */
using System.Windows;
using System.Windows.Controls;
using WorkflowDesigner.Workflow.Item;
using System.Windows.Media;

namespace WorkflowDesigner.Workflow.Area
{
    public partial class ToolBox : UserControl
    {
        public ToolBox()
        {
            InitializeComponent();
            // Set after InitializeComponent, because LayoutRoot exists only once the markup has
            // been loaded.
            LayoutRoot.Background = new SolidColorBrush(Color.FromArgb(255, 245, 245, 245));
            this.OnInit();
        }

        private void OnInit()
        {
            // The one variable is reused, but each block assigns a fresh TextBlock before adding
            // it, so the four captions are separate elements.
            TextBlock txtLable = null;

            // start
            FlowStart nodeStart = new FlowStart(true);
            // Only the first node gets a 20 top margin and the rest get 10; with each caption's
            // bottom margin of 10, every node sits 20 below the caption above it.
            nodeStart.Margin = new Thickness(0, 20, 0, 0);
            LayoutRoot.Children.Add(nodeStart);
            txtLable = new TextBlock();
            txtLable.Text = "开始";
            txtLable.FontSize = 12;
            txtLable.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txtLable.Margin = new Thickness(0, 0, 0, 10);
            LayoutRoot.Children.Add(txtLable);

            // end
            FlowEnd nodeEnd = new FlowEnd(true);
            nodeEnd.Margin = new Thickness(0, 10, 0, 0);
            LayoutRoot.Children.Add(nodeEnd);
            txtLable = new TextBlock();
            txtLable.Text = "结束";
            txtLable.FontSize = 12;
            txtLable.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txtLable.Margin = new Thickness(0, 0, 0, 10);
            LayoutRoot.Children.Add(txtLable);

            // normal
            FlowNormal nodeProcess = new FlowNormal(true);
            nodeProcess.Margin = new Thickness(0, 10, 0, 0);
            LayoutRoot.Children.Add(nodeProcess);
            txtLable = new TextBlock();
            txtLable.Text = "流程";
            txtLable.FontSize = 12;
            txtLable.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txtLable.Margin = new Thickness(0, 0, 0, 10);
            LayoutRoot.Children.Add(txtLable);

            // condition
            FlowCondition nodeCondition = new FlowCondition(true);
            nodeCondition.Margin = new Thickness(0, 10, 0, 0);
            LayoutRoot.Children.Add(nodeCondition);
            txtLable = new TextBlock();
            txtLable.Text = "判定";
            txtLable.FontSize = 12;
            txtLable.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txtLable.Margin = new Thickness(0, 0, 0, 10);
            LayoutRoot.Children.Add(txtLable);
        }

        /// <summary>
        /// Walks the children in order and returns the first WorkflowBase whose IsMouseOver is
        /// true. The as-cast skips the caption TextBlocks, and the result is null when no node is
        /// hovered.
        /// </summary>
        public WorkflowBase FindItemMouseOver()
        {
            WorkflowBase workflowInfo = null;
            foreach (UIElement item in LayoutRoot.Children)
            {
                WorkflowBase workflowItem = item as WorkflowBase;
                if (workflowItem != null)
                {
                    if (workflowItem.IsMouseOver)
                    {
                        workflowInfo = workflowItem;
                        break;
                    }
                }
            }
            return workflowInfo;
        }
    }
}
