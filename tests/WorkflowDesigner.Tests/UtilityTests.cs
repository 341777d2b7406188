/*
 * Checks Utility's helpers against worked values: colour and hex parsing, point-in-rectangle,
 * distance, the host call behind modal dialogs, and where a line from a shape's centre leaves a
 * circle, a diamond or a rectangle. The base class starts a plug-in, so ShowModalDialog's call
 * reaches the host and shows up in Output.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Xunit;

namespace WorkflowDesigner.Tests
{
    public class UtilityTests : PluginTest
    {
        [Fact]
        public void PublicHelpers_GiveWhatTheirCallersUse()
        {
            Assert.Equal(Color.FromArgb(255, 255, 128, 0), Utility.GetColor("#FF8000"));
            Assert.Equal(new byte[] { 0x1F, 0x80 }, Utility.Hex2Byte("1f80"));
            // The rectangle's right edge at x 30 counts as inside; half a pixel beyond it does
            // not.
            Assert.True(Utility.PtInRect(new Rect(10, 10, 20, 20), new Point(30, 10)));
            Assert.False(Utility.PtInRect(new Rect(10, 10, 20, 20), new Point(30.5, 10)));
            // A step of 3 across and 4 down gives a distance of 5.
            Assert.Equal(5, Utility.GetDistance(new Point(1, 1), new Point(4, 5)));

            // Under the host the dialog yields null, and the printed call shows an empty string
            // passed as the second argument.
            Assert.Null(Utility.ShowModalDialog("dialog.html", "width=300"));
            Assert.Contains("[Invoke] showModalDialog(\"dialog.html\", \"\", \"width=300\")", Output);
        }

        [Fact]
        public void GetColor_FallsBackToWhite_ForNullShortOrUnparsableText()
        {
            Assert.Equal(Colors.White, Utility.GetColor(null));
            // Four digits are too few for #RRGGBB.
            Assert.Equal(Colors.White, Utility.GetColor("#FF80"));
            // An odd count of digits leaves the last one without a pair.
            Assert.Equal(Colors.White, Utility.GetColor("#FF800"));
        }

        [Fact]
        public void RoundCrossPoint_ScalesToTheRadius_OrKeepsTheCentreWithin()
        {
            // The outer point is 50 away, so radius 10 scales the offset (30,40) by 1/5, giving
            // (6,8).
            Assert.Equal(new Point(6, 8), Utility.GetRoundCrossPoint(new Point(0, 0), 10, new Point(30, 40)));
            // (8,9) is 5 from (5,5), inside the radius, so the centre itself comes back.
            Assert.Equal(new Point(5, 5), Utility.GetRoundCrossPoint(new Point(5, 5), 10, new Point(8, 9)));
        }

        [Fact]
        public void LozengeCrossPoint_MeetsTheEdgeFacingTheOuterPoint()
        {
            PointCollection pc = new PointCollection { new Point(60, 0), new Point(120, 35), new Point(60, 70), new Point(0, 35) };
            Point ptCenter = new Point(60, 35);
            // The diamond spans 0 to 120 by 0 to 70 around (60,35), so a point straight to the
            // right or straight below crosses at that corner.
            Assert.Equal(new Point(120, 35), Utility.GetLozengeCrossPoint(pc, ptCenter, new Point(300, 35)));
            Assert.Equal(new Point(60, 70), Utility.GetLozengeCrossPoint(pc, ptCenter, new Point(60, 300)));
            // Towards (0,0) the line crosses the upper-left edge halfway, at (30,17.5).
            Point pt = Utility.GetLozengeCrossPoint(pc, ptCenter, new Point(0, 0));
            Assert.Equal(30, pt.X, 6);
            Assert.Equal(17.5, pt.Y, 6);
            // Towards (0,20) it crosses the same edge off its midpoint, at (18,24.5).
            pt = Utility.GetLozengeCrossPoint(pc, ptCenter, new Point(0, 20));
            Assert.Equal(18, pt.X, 6);
            Assert.Equal(24.5, pt.Y, 6);
        }

        [Fact]
        public void RectangleCrossPoint_PicksTheEdgeTheLineLeavesBy()
        {
            Point ptCenter = new Point(50, 33);
            // Inside: the centre; straight across; then the left, right, top and bottom edges.
            Assert.Equal(ptCenter, Utility.GetRectangleCrossPoint(ptCenter, 100, 66, new Point(60, 40)));
            Assert.Equal(new Point(50, 66), Utility.GetRectangleCrossPoint(ptCenter, 100, 66, new Point(50, 200)));
            // The rectangle spans 0 to 100 by 0 to 66; the offset (-100,-20) reaches x 0 at half
            // its length, giving (0,23), and the next case mirrors it.
            Assert.Equal(new Point(0, 23), Utility.GetRectangleCrossPoint(ptCenter, 100, 66, new Point(-50, 13)));
            Assert.Equal(new Point(100, 43), Utility.GetRectangleCrossPoint(ptCenter, 100, 66, new Point(150, 53)));
            // The offset (-20,-66) reaches y 0 at half its length, giving (40,0); the bottom case
            // mirrors it.
            Assert.Equal(new Point(40, 0), Utility.GetRectangleCrossPoint(ptCenter, 100, 66, new Point(30, -33)));
            Assert.Equal(new Point(60, 66), Utility.GetRectangleCrossPoint(ptCenter, 100, 66, new Point(70, 99)));
        }
    }
}
