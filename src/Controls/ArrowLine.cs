using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using WorkflowDesigner;

namespace Workflow.Silverlight.Controls
{
    /// <summary>
    /// A straight line from StartPoint to EndPoint with an arrowhead at EndPoint, drawn in the
    /// Background brush with StrokeThickness and StrokeDashArray. Both points are in the
    /// coordinates of the panel that holds the control.
    /// </summary>
    public class ArrowLine : UserControl
    {
        protected Canvas LayoutRoot = null;
        protected Line sLine = null;
        protected Polygon sArrow = null;

        private Point m_ptStart = new Point();
        private Point m_ptEnd = new Point();

        public ArrowLine()
        {
            LayoutRoot = new Canvas();
            this.Content = LayoutRoot;

            sLine = new Line();
            sLine.StrokeThickness = 1;
            LayoutRoot.Children.Add(sLine);

            sArrow = new Polygon();
            LayoutRoot.Children.Add(sArrow);
        }

        /// <summary>
        /// 线和箭头的颜色
        /// </summary>
        public new Brush Background
        {
            get
            {
                return base.Background;
            }
            set
            {
                base.Background = value;
                sLine.Stroke = value;
                sArrow.Fill = value;
            }
        }

        public double StrokeThickness
        {
            get
            {
                return sLine.StrokeThickness;
            }
            set
            {
                sLine.StrokeThickness = value;
                Redraw();
            }
        }

        public DoubleCollection StrokeDashArray
        {
            get
            {
                return sLine.StrokeDashArray;
            }
            set
            {
                sLine.StrokeDashArray = value;
            }
        }

        public Point StartPoint
        {
            get
            {
                return m_ptStart;
            }
            set
            {
                m_ptStart = value;
                Redraw();
            }
        }

        public Point EndPoint
        {
            get
            {
                return m_ptEnd;
            }
            set
            {
                m_ptEnd = value;
                Redraw();
            }
        }

        /// <summary>
        /// The arrowhead is a triangle with its tip at EndPoint, as long as four strokes plus 6 px
        /// and half as wide on each side. A line of no length gets no arrowhead.
        /// </summary>
        private void Redraw()
        {
            sLine.X1 = m_ptStart.X;
            sLine.Y1 = m_ptStart.Y;
            sLine.X2 = m_ptEnd.X;
            sLine.Y2 = m_ptEnd.Y;

            sArrow.Points.Clear();
            double dLength = Utility.GetDistance(m_ptStart, m_ptEnd);
            if (dLength <= 0)
            {
                return;
            }
            double dArrowLength = sLine.StrokeThickness * 4 + 6;
            double dx = (m_ptEnd.X - m_ptStart.X) / dLength;
            double dy = (m_ptEnd.Y - m_ptStart.Y) / dLength;
            Point ptBase = new Point(m_ptEnd.X - dx * dArrowLength, m_ptEnd.Y - dy * dArrowLength);
            sArrow.Points.Add(m_ptEnd);
            sArrow.Points.Add(new Point(ptBase.X - dy * dArrowLength / 2, ptBase.Y + dx * dArrowLength / 2));
            sArrow.Points.Add(new Point(ptBase.X + dy * dArrowLength / 2, ptBase.Y - dx * dArrowLength / 2));
        }
    }
}
