/*
 * Starts the application in the plug-in host and checks what the user first sees: a four-item
 * palette, a canvas filling the rest of the 1024 by 768 plug-in, the sample flow with its lines,
 * and visible grid lines. The other tests drive the page's script members to hide and show the
 * grid and to switch the UI language, which also changes the text of the box shown for an
 * unhandled error.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using WorkflowDesigner.Resources;
using WorkflowDesigner.Workflow;
using WorkflowDesigner.Workflow.Item;
using Xunit;

namespace WorkflowDesigner.Tests
{
    public class AppTests : PluginTest
    {
        [Fact]
        public void Start_ShowsPaletteBesideTheSampleFlowOnItsGrid()
        {
            // Both sequences are in child order, so the labels and the item types must come in the
            // same order.
            Assert.Equal(new[] { "开始", "结束", "流程", "判定" },
                Page.theToolBox.LayoutRoot.Children.OfType<TextBlock>().Select(t => t.Text));
            Assert.Equal(new[] { FlowItemType.Start, FlowItemType.End, FlowItemType.Normal, FlowItemType.Condition },
                Page.theToolBox.LayoutRoot.Children.OfType<WorkflowBase>().Select(i => i.ItemType));
            // The canvas takes whatever width the palette leaves, so a palette 200 px wide would
            // leave 824.
            Assert.Equal(1024 - Page.theToolBox.ActualWidth, View.ActualWidth);
            Assert.Equal(768, View.ActualHeight);

            // ItemAt throws unless exactly one non-line item has its top-left corner at the point,
            // so each lookup also checks the sample's layout.
            WorkflowBase fs = ItemAt(300, 100);
            WorkflowBase fn1 = ItemAt(100, 100);
            WorkflowBase fn2 = ItemAt(300, 300);
            WorkflowBase fn3 = ItemAt(500, 200);
            WorkflowBase fe = ItemAt(500, 100);
            Assert.Equal(FlowItemType.Start, fs.ItemType);
            Assert.Equal(FlowItemType.End, fe.ItemType);
            Assert.Equal(FlowItemType.Condition, ItemAt(300, 400).ItemType);
            Assert.All(new[] { fn1, fn2, fn3 }, i => Assert.Equal(FlowItemType.Normal, i.ItemType));
            // The four lines, in child order, chain the start, the three activities and the end;
            // the condition at (300,400) has no line.
            Assert.Equal(new[] { fs, fn1, fn2, fn3 }, Lines.Select(l => l.StartNode));
            Assert.Equal(new[] { fn1, fn2, fn3, fe }, Lines.Select(l => l.EndNode));
            Assert.DoesNotContain(Items, i => i.IsFocus);

            Assert.True(View.IsGridLineShow);
            Assert.NotEmpty(View.LayoutRoot.Children.OfType<Line>());
            Assert.All(View.LayoutRoot.Children.OfType<Line>(), l => Assert.Equal(Visibility.Visible, l.Visibility));
        }

        [Fact]
        public void PageScript_ShowGridLine_HidesAndShowsTheGrid()
        {
            m_host.Call("ShowGridLine", false);
            Assert.Equal(false, m_host.Call("IsGridLineShow"));
            Assert.All(View.LayoutRoot.Children.OfType<Line>(), l => Assert.Equal(Visibility.Collapsed, l.Visibility));

            m_host.Call("ShowGridLine", true);
            Assert.Equal(true, m_host.Call("IsGridLineShow"));
            Assert.All(View.LayoutRoot.Children.OfType<Line>(), l => Assert.Equal(Visibility.Visible, l.Visibility));
        }

        [Fact]
        public void Language_SwitchesSRAndTheUnhandledErrorBox()
        {
            m_host.Call("UseEnglishUI");
            Assert.Equal("Workflow Designer", SR.ProductName);
            // The handler stays attached, so the later mouse move throws too and is then reported
            // through the Chinese texts.
            m_host.Application.RootVisual.MouseMove += (s, e) => { throw new InvalidOperationException("boom"); };
            m_host.MouseMove(5, 5);
            Assert.Contains("[MessageBox] Workflow Designer: An unhandled error occurred: boom", Output);

            m_host.Call("UseChineseUI");
            Assert.Equal("工作流设计器", SR.ProductName);
            m_host.MouseMove(6, 6);
            // The expected text is built from SR.UnhandledError, so it follows whatever that
            // resource holds.
            Assert.Contains("[MessageBox] 工作流设计器: " + string.Format(SR.UnhandledError, "boom"), Output);
        }
    }
}
