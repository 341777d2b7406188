/*
 * Drives the designer the way a user would, through the host's mouse and key events: dropping from
 * the palette, selecting, hovering, dragging, linking from the centre dot, deleting with a fade,
 * double clicks and saving. Presses on the palette use host coordinates directly, while Click,
 * Drag and the like shift canvas coordinates right by the palette's width. Each test starts from
 * the sample flow, finds its items by their top-left corners, and checks positions, selection,
 * line ends and the printed boxes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WorkflowDesigner.Workflow;
using WorkflowDesigner.Workflow.Item;
using Xunit;

namespace WorkflowDesigner.Tests
{
    /// <summary>
    /// The user's mouse and keys on the palette and the design canvas.
    /// </summary>
    public class DesignTests : PluginTest
    {
        [Fact]
        public void PaletteDrop_AddsSelectedItemAtDropPoint_AndNothingOutsideTheCanvas()
        {
            // The palette's activity shape is its third, at 160 px from the top.
            m_host.MouseDown(30, 180);
            m_host.MouseMove(400, 400);
            // The release is given in host coordinates and lands at canvas point (400,500); the
            // earlier move to (400,400) does not decide where the item goes.
            m_host.MouseUp(Page.theToolBox.ActualWidth + 400, 500);

            WorkflowBase added = Items.Last();
            Assert.IsType<FlowNormal>(added);
            Assert.Equal(new Point(400, 500), added.Location);
            Assert.True(added.IsFocus);
            Assert.Equal(new[] { added }, Items.Where(i => i.IsFocus));

            int nCount = Items.Count;
            m_host.MouseDown(30, 180);
            // This release is short of the canvas, so the drop adds nothing.
            m_host.MouseUp(60, 400);
            Assert.Equal(nCount, Items.Count);
        }

        [Fact]
        public void Click_SelectsOne_CtrlKeepsOthers_EmptyCanvasClearsAll()
        {
            WorkflowBase fn1 = ItemAt(100, 100);
            WorkflowBase fn2 = ItemAt(300, 300);
            Click(110, 110);
            Assert.Equal(new[] { fn1 }, Items.Where(i => i.IsFocus));
            Click(310, 310);
            Assert.Equal(new[] { fn2 }, Items.Where(i => i.IsFocus));

            // Holding Ctrl adds the clicked item to the selection instead of replacing it.
            m_host.KeyDown(Key.Ctrl);
            Click(110, 110);
            m_host.KeyUp(Key.Ctrl);
            Assert.True(fn1.IsFocus && fn2.IsFocus);

            Click(20, 20);
            Assert.DoesNotContain(Items, i => i.IsFocus);
        }

        [Fact]
        public void HoverThenLeave_OnUnselectedStart_RestoresItsNormalColours()
        {
            FlowStart fs = (FlowStart)ItemAt(300, 100);
            Ellipse shadow = fs.LayoutRoot.Children.OfType<Ellipse>().Single(e => e.Effect != null);
            // The inner ellipse is the one 6 px narrower than the item.
            Ellipse inner = fs.LayoutRoot.Children.OfType<Ellipse>().Single(e => e.Width == fs.Width - 6);

            Move(305, 125);
            Assert.Equal(Color.FromArgb(255, 200, 200, 200), ((SolidColorBrush)shadow.Fill).Color);
            Move(20, 20);
            Assert.Equal(Color.FromArgb(255, 100, 100, 100), ((SolidColorBrush)shadow.Fill).Color);
            Assert.Equal(Color.FromArgb(255, 120, 190, 50), ((SolidColorBrush)inner.Fill).Color);
        }

        [Fact]
        public void Drag_MovesItemByTheDrag_AndItsLinesFollow()
        {
            WorkflowBase fn1 = ItemAt(100, 100);
            WorkflowBase fn2 = ItemAt(300, 300);
            FlowBeeline line = Lines.Single(l => l.EndNode == fn2);

            Drag(310, 310, 410, 360);
            // The press at (310,310) falls on fn2 and the release is 100 right and 50 down, so
            // (300,300) becomes (400,350).
            Assert.Equal(new Point(400, 350), fn2.Location);
            // Both arrow ends sit where the line between the centres leaves each 100 by 66
            // rectangle.
            Assert.Equal(Utility.GetRectangleCrossPoint(fn2.CenterPoint, 100, 66, fn1.CenterPoint), Arrow(line).EndPoint);
            Assert.Equal(Utility.GetRectangleCrossPoint(fn1.CenterPoint, 100, 66, fn2.CenterPoint), Arrow(line).StartPoint);

            // A negative coordinate leaves that axis where it was.
            m_host.Wait(300);
            Drag(410, 360, -50, 400);
            // Only y follows the drag: 350 plus the 40 moved gives 390, while x stays at 400.
            Assert.Equal(new Point(400, 390), fn2.Location);
        }

        [Fact]
        public void CentreDotDrag_LinksToAnotherItem_AndRefusesTheRest()
        {
            WorkflowBase fn3 = ItemAt(500, 200);
            WorkflowBase fc = ItemAt(300, 400);
            // fn3's centre dot is at (550,233), fc's at (355,434): both clear of the grid lines,
            // which lie above the sample items and are hit first.
            Drag(550, 233, 355, 434);
            // The new line is the last child, bringing the four sample lines to five.
            FlowBeeline line = Lines.Last();
            Assert.Same(fn3, line.StartNode);
            Assert.Same(fc, line.EndNode);
            Assert.Equal(5, Lines.Count);

            // On empty canvas, on the same item, onto a start item: nothing, and no box.
            foreach (Point pt in new[] { new Point(700, 600), new Point(520, 210), new Point(310, 110) })
            {
                // The wait keeps each press more than 200 ms after the previous one, which would
                // otherwise count as a double click and start no drag.
                m_host.Wait(300);
                Drag(550, 233, pt.X, pt.Y);
            }
            Assert.Equal(5, Lines.Count);
            Assert.DoesNotContain("[MessageBox]", Output);

            // A linked pair, either way round, is refused with the warning.
            m_host.Wait(300);
            Drag(550, 233, 355, 434);
            m_host.Wait(300);
            Drag(355, 434, 550, 233);
            Assert.Equal(5, Lines.Count);
            // Splitting on the warning and subtracting one counts how often it appears: once for
            // each refused drag.
            Assert.Equal(2, Output.Split("[MessageBox] 警告: 流程之间已经存在关联!").Length - 1);

            // Zoomed, a start, an activity and a condition keep their dots at their new centres,
            // and the condition's line leaves the new diamond where the line between the centres
            // crosses it.
            WorkflowBase fs = ItemAt(300, 100);
            WorkflowBase fn2 = ItemAt(300, 300);
            // Zoom 1.5 grows each item from its top-left corner: fc's diamond at (300,400) becomes
            // 180 by 105 with its centre at (390,452.5), as pc lists, and fn2 becomes 150 by 99
            // with its centre near (375,349).
            foreach (WorkflowBase wb in new[] { fs, fn2, fc })
            {
                wb.Zoom = 1.5;
            }
            m_host.Wait(300);
            // Three links from the zoomed centres: start to fn2, fn2 to fc, and fc to the end item
            // at (500,100).
            Drag(337, 137, 375, 349);
            m_host.Wait(300);
            Drag(375, 349, 390, 452);
            m_host.Wait(300);
            Drag(390, 452, 525, 125);
            Assert.Equal(new[] { fs, fn2, fc }, Lines.Skip(5).Select(l => l.StartNode));
            PointCollection pc = new PointCollection { new Point(390, 400), new Point(480, 452.5), new Point(390, 505), new Point(300, 452.5) };
            Point ptCross = Utility.GetLozengeCrossPoint(pc, fc.CenterPoint, ItemAt(500, 100).CenterPoint);
            // The comparison is to six decimal places because the crossing is computed in floating
            // point.
            Assert.Equal(ptCross.X, Arrow(Lines.Last()).StartPoint.X, 6);
            Assert.Equal(ptCross.Y, Arrow(Lines.Last()).StartPoint.Y, 6);
        }

        [Fact]
        public void DeleteKey_FadesOutSelectedItemWithItsLines_AndALineAlone()
        {
            WorkflowBase fn2 = ItemAt(300, 300);
            Click(310, 310);
            m_host.KeyDown(Key.Delete);
            m_host.KeyUp(Key.Delete);
            // After 350 ms the item is still a child at about half opacity; 400 ms later it is
            // gone.
            m_host.Wait(350);
            Assert.Contains(fn2, Items);
            Assert.InRange(fn2.Opacity, 0.4, 0.6);
            m_host.Wait(400);
            Assert.DoesNotContain(fn2, Items);
            // Its two lines, from fn1 and to fn3, go with it, leaving two of the four.
            Assert.Equal(2, Lines.Count);
            Assert.DoesNotContain(Lines, l => l.StartNode == fn2 || l.EndNode == fn2);

            FlowBeeline line = Lines.First();
            // A click at the arrow's midpoint selects only the line.
            Point ptMiddle = new Point((Arrow(line).StartPoint.X + Arrow(line).EndPoint.X) / 2, (Arrow(line).StartPoint.Y + Arrow(line).EndPoint.Y) / 2);
            Click(ptMiddle.X, ptMiddle.Y);
            Assert.Equal(new WorkflowBase[] { line }, Items.Where(i => i.IsFocus));
            m_host.KeyDown(Key.Delete);
            // No KeyUp is sent here; the press alone starts the delete.
            m_host.Wait(800);
            Assert.DoesNotContain(line, Items);
            // Five shapes remain: the sample's six less fn2.
            Assert.Equal(5, Items.Count(i => i.ItemType != FlowItemType.Beeline));
        }

        [Fact]
        public void SecondPressWithin200ms_ShowsDoubleClickBox_AndStartsNoDrag()
        {
            WorkflowBase fn1 = ItemAt(100, 100);
            Click(110, 110);
            // There is no wait after the click, so this second press comes within 200 ms and
            // counts as a double click; the drag that follows leaves fn1 at (100,100).
            Down(110, 110);
            Move(200, 200);
            Up(200, 200);
            Assert.Contains("[MessageBox] [节点] 双击处理", Output);
            Assert.Equal(new Point(100, 100), fn1.Location);
        }

        [Fact]
        public void Save_ClearsTheChangeThatAnAddedItemMade()
        {
            m_host.Call("Save", "name", "description");
            // Saving first clears any change made at start-up, so the flag set next comes only
            // from the drop.
            Assert.Equal(false, m_host.Call("IsWorkflowChanged"));
            m_host.MouseDown(30, 180);
            m_host.MouseUp(Page.theToolBox.ActualWidth + 400, 500);
            Assert.Equal(true, m_host.Call("IsWorkflowChanged"));

            m_host.Call("Save", "name", "description");
            Assert.Equal(false, m_host.Call("IsWorkflowChanged"));
            Assert.Contains("[Alert] 保存成功！", Output);
        }
    }
}
