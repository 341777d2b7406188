/*
 * Checks design-view rules on a fresh App that holds its sample flow: which pairs may be linked,
 * how many grid lines the canvas size yields, and how the canvas grows and shrinks around a
 * dragged item. Drag takes canvas coordinates, which PluginTest shifts past the palette.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Shapes;
using WorkflowDesigner.Workflow;
using WorkflowDesigner.Workflow.Item;
using Xunit;

namespace WorkflowDesigner.Tests
{
    public class DesignViewRuleTests : PluginTest
    {
        [Fact]
        public void LinkRules_RefuseLinesAndUnknownKinds()
        {
            WorkflowBase fn1 = ItemAt(100, 100);
            WorkflowBase fc = ItemAt(300, 400);
            Assert.True(View.CheckNodeLink(fn1, fc));
            // Lines[0] is one of the sample flow's lines, so a line is never a valid end.
            Assert.False(View.CheckNodeLink(fn1, Lines[0]));
            Assert.False(View.CheckNodeLink(fn1, View));

            Assert.False(new FlowBeeline().InitLine(fn1, null));
            Assert.False(new FlowBeeline().InitLine(fn1, fn1));
            Assert.False(new FlowBeeline().InitLine(Lines[0], fc));
            Assert.False(new FlowBeeline().InitLine(fn1, Lines[0]));
            // No refusal may escape as an error to App's handler, which would print a message box.
            Assert.DoesNotContain("[MessageBox]", Output);
        }

        [Fact]
        public void GridLines_PairUpForEachPositionOfTheLongerSide()
        {
            // 884 by 768: max(884 / 40, 768 / 40) + 1 = 23 positions, a vertical and a horizontal
            // line each.
            Assert.Equal(884, View.LayoutRoot.Width);
            Assert.Equal(46, View.LayoutRoot.Children.OfType<Line>().Count());

            // Hidden and shown again, the lines built are reused.
            View.ShowGridLine(false);
            View.ShowGridLine(true);
            Assert.Equal(46, View.LayoutRoot.Children.OfType<Line>().Count());
        }

        [Fact]
        public void TryResize_GrowsPastTheViewport_AndShrinksBack()
        {
            // The condition's bottom passes the 768 px viewport: the canvas grows to it plus 20 px,
            // with a vertical scroll bar, and the grid is rebuilt for it.
            Drag(310, 410, 310, 910);
            // The drag moves the item 500 px down, so its top goes from y 400 to 900.
            Assert.Equal(900 + 70 + 20, View.LayoutRoot.Height);
            Assert.Equal(ScrollBarVisibility.Visible, View.ScrollView.VerticalScrollBarVisibility);
            Assert.Equal(884, View.LayoutRoot.Width);
            // Only the height passed the viewport, so the width and the horizontal bar stay as
            // they were.
            Assert.Equal(ScrollBarVisibility.Hidden, View.ScrollView.HorizontalScrollBarVisibility);
            // The height 990 is now the longer side: 990 / 40 = 24.75, truncated to 24, plus 1
            // gives 25 positions and 50 lines.
            Assert.Equal(2 * ((int)(990 / 40.0) + 1), View.LayoutRoot.Children.OfType<Line>().Count());

            m_host.Wait(300);
            Drag(310, 910, 310, 410);
            // With the item back inside, the canvas returns to the viewport height.
            Assert.Equal(768, View.LayoutRoot.Height);
            Assert.Equal(ScrollBarVisibility.Hidden, View.ScrollView.VerticalScrollBarVisibility);
        }
    }
}
