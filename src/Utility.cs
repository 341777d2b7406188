/*
 * Provides stateless helpers for a browser-hosted designer. They call the host page's
 * showModalDialog script function through the HTML bridge, read the plug-in content size, and turn
 * hex text into bytes and opaque colors. They also find where a line from an outer point toward a
 * shape's center meets a circle, a closed polygon or an axis-aligned rectangle. GetColor depends
 * on Hex2Byte, which maps each character through HexChar2Int, and the circle and polygon helpers
 * measure with GetDistance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;

namespace WorkflowDesigner
{
    public sealed class Utility
    {
        public const double dBlurEffectRadius = 20;
        public static object ShowModalDialog(string strURL, string strArguments, string strFeatures)
        {
            // The three values go to the page's script function unchanged, and its return value
            // comes back as the HTML bridge converts it.
            return HtmlPage.Window.Invoke("showModalDialog", strURL, strArguments, strFeatures);
        }
        public static object ShowModalDialog(string strURL, string strFeatures)
        {
            // Passes an empty argument string to the three-parameter overload.
            return ShowModalDialog(strURL, "", strFeatures);
        }
        public static double BrowserClientWidth
        {
            // This is the rendered width of the plug-in's content area, so it follows the
            // plug-in's size on the page.
            get { return Application.Current.Host.Content.ActualWidth; }
        }
        public static double BrowserClientHeight
        {
            get { return Application.Current.Host.Content.ActualHeight; }
        }
        /// <summary>
        /// Edges count as inside, so a point with X equal to rt.Right or Y equal to rt.Top returns
        /// true.
        /// </summary>
        public static bool PtInRect(Rect rt, Point pt)        {            if (pt.X >= rt.Left && pt.X <= rt.Right && pt.Y >= rt.Top && pt.Y <= rt.Bottom) {					return true; 			} 			return false;        }
        public static double GetDistance(Point ptFrom, Point ptTo)
        {
            // Squared Euclidean distance; from (0,0) to (3,4) this is 9 + 16 = 25, and the square
            // root gives 5.
            double dDistance = (ptFrom.X - ptTo.X) * (ptFrom.X - ptTo.X) + (ptFrom.Y - ptTo.Y) * (ptFrom.Y - ptTo.Y);
            return Math.Sqrt(dDistance);
        }

        /// <summary>
        /// Reads the text two characters per byte, high nibble first, so "FF8000" yields 255, 128,
        /// 0. ToUpper lets lowercase digits through, and a character outside 0-9 and A-F counts as
        /// zero, so "G1" gives 1. Text shorter than two characters returns an empty array.
        /// </summary>
        public static byte[] Hex2Byte(String strHex)
        {
            try
            {
                char[] arrayChar = strHex.ToUpper().ToCharArray();
                int nLen = arrayChar.Length / 2;
                byte[] btRet = new byte[nLen];
                if (nLen <= 0)
                {
                    return btRet;
                }
                int[] arrayInt = new int[2];
                for (int i = 0; i < arrayChar.Length; i += 2)
                {
                    // The first character of each pair is shifted into the upper four bits, and
                    // the mask keeps the result within 0xF0.
                    arrayInt[0] = (HexChar2Int(arrayChar[i]) << 4) & 0xf0;
                    arrayInt[1] = HexChar2Int(arrayChar[i + 1]);
                    btRet[i / 2] = (byte)(arrayInt[0] + arrayInt[1]);
                }
                return btRet;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A character that is not an uppercase hex digit maps to 0 instead of throwing, so bad
        /// input still produces bytes.
        /// </summary>
        private static int HexChar2Int(char hexChar)
        {
            switch (hexChar)
            {
                case '0': return 0x0;
                case '1': return 0x1;
                case '2': return 0x2;
                case '3': return 0x3;
                case '4': return 0x4;
                case '5': return 0x5;
                case '6': return 0x6;
                case '7': return 0x7;
                case '8': return 0x8;
                case '9': return 0x9;
                case 'A': return 0xa;
                case 'B': return 0xb;
                case 'C': return 0xc;
                case 'D': return 0xd;
                case 'E': return 0xe;
                case 'F': return 0xf;
                default: return 0;
            }
        }

        /// <summary>
        /// Converts RGB hex text, with or without a leading '#', into a color whose alpha is always
        /// 255. Bytes after the first three are converted but ignored. Null input, input under six
        /// characters, fewer than three bytes or any exception all give white. The length is
        /// checked before '#' is removed, so "#12345" passes the check, yields only two bytes and
        /// ends as white.
        /// </summary>
        public static Color GetColor(string strColor)
        {
            if (strColor != null && strColor.Length >= 6)
            {
                try
                {
                    if (strColor.StartsWith("#"))
                    {
                        strColor = strColor.Substring(1);
                    }
                    byte[] arrayByte = Utility.Hex2Byte(strColor);
                    if (arrayByte.Length >= 3)
                    {
                        return Color.FromArgb(255, arrayByte[0], arrayByte[1], arrayByte[2]);
                    }
                }
                catch { }
            }
            return Colors.White;
        }
        /// <summary>
        /// Scales the center-to-outer vector by dRadius / distance. Example: center (0,0), radius
        /// 10, outer (30,40) gives a distance of 50 and the point (6,8). An outer point inside or
        /// on the circle returns the center, so a zero distance is never used as a divisor.
        /// </summary>
        public static Point GetRoundCrossPoint(Point ptCenter, double dRadius, Point ptOuter)
        {
            Point ptRet = ptCenter;
            double dDistance = GetDistance(ptCenter, ptOuter);
            if (dDistance > dRadius)
            {
                ptRet.X = ptCenter.X + (ptOuter.X - ptCenter.X) * dRadius / dDistance;
                ptRet.Y = ptCenter.Y + (ptOuter.Y - ptCenter.Y) * dRadius / dDistance;
            }
            return ptRet;
        }

        /// <summary>
        /// Treats pc as a closed polygon, joining each point to the next and the last point to the
        /// first. It returns the first edge crossing that lies within the segment from ptCenter to
        /// ptOuter. If no edge qualifies, it returns the start vertex nearest to ptOuter among the
        /// non-parallel edges. An empty collection returns (0,0).
        /// </summary>
        public static Point GetLozengeCrossPoint(PointCollection pc, Point ptCenter, Point ptOuter)
        {
            double dMinDistance = double.MaxValue;
            Point pt2;
            Point ptRet = new Point();
            for (int nLoop = 0; nLoop < pc.Count; nLoop++)
            {
                Point pt1 = pc[nLoop];
                pt2 = pc[(nLoop + 1) % pc.Count];
                // d2 is the cross-product denominator of the edge line and the center-outer line,
                // and it is zero when the two are parallel.
                double d2 = (pt2.X * ptCenter.Y - pt2.X * ptOuter.Y - pt1.X * ptCenter.Y + pt1.X * ptOuter.Y) -
                    (pt2.Y * ptCenter.X - pt2.Y * ptOuter.X - pt1.Y * ptCenter.X + pt1.Y * ptOuter.X);
                if (0 == d2)
                {
                    continue;
                }
                double r = (pt1.Y * ptCenter.X - pt1.Y * ptOuter.X - ptOuter.Y * ptCenter.X + ptOuter.Y * ptOuter.X) -
                    (pt1.X * ptCenter.Y - pt1.X * ptOuter.Y - ptOuter.X * ptCenter.Y + ptOuter.X * ptOuter.Y);
                // r1 is the position along the edge, from 0 at pt1 to 1 at pt2. The crossing point
                // below is built from the same ratio.
                double r1 = r / d2;
                Point pt = new Point(pt1.X + (pt2.X - pt1.X) * r / d2, pt1.Y + (pt2.Y - pt1.Y) * r / d2);

                // The crossing must lie on the edge itself and, with its coordinates truncated to
                // int, inside the bounding box of the center and the outer point.
                if (r1 >= 0 && r1 <= 1 &&
                    (int)pt.X <= Math.Max(ptCenter.X, ptOuter.X) &&
                    (int)pt.X >= Math.Min(ptCenter.X, ptOuter.X) &&
                    (int)pt.Y <= Math.Max(ptCenter.Y, ptOuter.Y) &&
                    (int)pt.Y >= Math.Min(ptCenter.Y, ptOuter.Y))
                {
                    return pt;
                }
                double dDistance = GetDistance(pt1, ptOuter);
                if (dDistance < dMinDistance)
                {
                    dMinDistance = dDistance;
                    ptRet = pt1;
                }
            }
            return ptRet;
        }

        /// <summary>
        /// Finds where the line from ptOuter toward the center of a dWidth by dHeight rectangle
        /// crosses the rectangle's border. An outer point inside the rectangle or on its border
        /// returns the center.
        /// </summary>
        public static Point GetRectangleCrossPoint(Point ptCenter, double dWidth, double dHeight, Point ptOuter)
        {
            Point ptRet = ptCenter;
            double dHalfWidth = dWidth / 2.0;
            double dHalfHeight = dHeight / 2.0;

            if (ptOuter.X <= (ptCenter.X + dHalfWidth) && ptOuter.X >= (ptCenter.X - dHalfWidth) && ptOuter.Y <= (ptCenter.Y + dHalfHeight) && ptOuter.Y >= (ptCenter.Y - dHalfHeight))
            {
                ptRet = ptCenter;
            }
            else if (ptOuter.X == ptCenter.X)
            {
                // On a vertical line the crossing is the midpoint of the top or bottom edge. For
                // example, center (100,100) with height 40 and outer (100,300) gives (100,120).
                if (ptOuter.Y > (ptCenter.Y + dHalfHeight))
                {
                    ptRet = new Point(ptCenter.X, (ptCenter.Y + dHalfHeight));
                }
                else if (ptOuter.Y < (ptCenter.Y - dHalfHeight))
                {
                    ptRet = new Point(ptCenter.X, (ptCenter.Y - dHalfHeight));
                }
            }
            else if (ptOuter.Y == ptCenter.Y)
            {
                // On a horizontal line the crossing is the midpoint of the left or right edge.
                if (ptOuter.X > (ptCenter.X + dHalfWidth))
                {
                    ptRet = new Point((ptCenter.X + dHalfWidth), ptCenter.Y);
                }
                else if (ptOuter.X < (ptCenter.X - dHalfWidth))
                {
                    ptRet = new Point(ptCenter.X - dHalfWidth, ptCenter.Y);
                }
            }
            else
            {
                double x, y;
                x = 0;
                y = 0;

                // Neither difference is zero here because the vertical and horizontal cases were
                // handled above.
                double k1 = (ptOuter.Y - ptCenter.Y) / (ptOuter.X - ptCenter.X);
                // The left edge counts only when ptOuter lies to its left. Example: center
                // (100,100), size 80 by 40, outer (0,110) gives k1 = -0.1, so x = 60 and y = 110 -
                // 6 = 104, inside 80..120, and the result is (60,104).
                x = ptCenter.X - dHalfWidth;
                y = k1 * (x - ptOuter.X) + ptOuter.Y;
                if ((y <= (ptCenter.Y + dHalfHeight)) && (y >= (ptCenter.Y - dHalfHeight)) && (x > ptOuter.X))
                {
                    return new Point(x, y);
                }

                // The left and right crossings are symmetric about the center, so both are in
                // range or neither is. Reaching this point with y in range therefore means ptOuter
                // is on the right.
                x = ptCenter.X + dHalfWidth;
                y = k1 * (x - ptOuter.X) + ptOuter.Y;
                if ((y <= (ptCenter.Y + dHalfHeight)) && (y >= (ptCenter.Y - dHalfHeight)))
                {
                    return new Point(x, y);
                }

                // k0 is the inverse slope. The top edge counts only when ptOuter lies above it,
                // and by the same symmetry the bottom edge needs no side check.
                double k0 = (ptOuter.X - ptCenter.X) / (ptOuter.Y - ptCenter.Y);
                y = ptCenter.Y - dHalfHeight;
                x = k0 * (y - ptOuter.Y) + ptOuter.X;
                if ((x <= (ptCenter.X + dHalfWidth)) && (x >= (ptCenter.X - dHalfWidth)) && (y > ptOuter.Y))
                {
                    return new Point(x, y);
                }

                y = ptCenter.Y + dHalfHeight;
                x = k0 * (y - ptOuter.Y) + ptOuter.X;
                if ((x <= (ptCenter.X + dHalfWidth)) && (x >= (ptCenter.X - dHalfWidth)))
                {
                    return new Point(x, y);
                }
            }
            return ptRet;
        }

    }
}
