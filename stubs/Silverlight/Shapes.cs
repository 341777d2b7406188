// Stand-in for Silverlight: the shapes of System.Windows.Shapes that WorkflowDesigner calls. A shape
// is hit inside its Width by Height box, a line within a few pixels of its segment.
using System;
using System.Windows.Media;

namespace System.Windows.Shapes
{
    /// <summary>
    /// Every shape but Line is hit anywhere in its Width by Height box, so an ellipse's corners
    /// count, where Silverlight tests the drawn shape. A Line is hit within three pixels of its
    /// segment.
    /// </summary>
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public DoubleCollection StrokeDashArray { get; set; }

        internal override bool HitSelf(Point pt)
        {
            double dWidth = double.IsNaN(Width) ? 0 : Width;
            double dHeight = double.IsNaN(Height) ? 0 : Height;
            return pt.X >= 0 && pt.Y >= 0 && pt.X <= dWidth && pt.Y <= dHeight;
        }
    }

    public sealed class Ellipse : Shape
    {
    }

    public sealed class Rectangle : Shape
    {
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public sealed class Polygon : Shape
    {
        public Polygon()
        {
            Points = new PointCollection();
        }
        public PointCollection Points { get; set; }
    }

    public sealed class Line : Shape
    {
        private const double dHitDistance = 3;

        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }

        internal override bool HitSelf(Point pt)
        {
            double dx = X2 - X1;
            double dy = Y2 - Y1;
            double dLength2 = dx * dx + dy * dy;
            double t = dLength2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((pt.X - X1) * dx + (pt.Y - Y1) * dy) / dLength2));
            double ex = X1 + t * dx - pt.X;
            double ey = Y1 + t * dy - pt.Y;
            return Math.Sqrt(ex * ex + ey * ey) <= Math.Max(dHitDistance, StrokeThickness / 2);
        }
    }
}
