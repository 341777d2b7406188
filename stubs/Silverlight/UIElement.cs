// Stand-in for Silverlight: UIElement and FrameworkElement, with the tree, the plain size rules of
// the stand-in's layout, hit testing and the mouse and key events that the host routes to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace System.Windows
{
    /// <summary>
    /// An element's actual size comes only from its Width and Height or its parent's size. Margin,
    /// MaxWidth and the alignments are kept but ignored by the layout, unlike Silverlight, which
    /// measures and arranges with them.
    /// </summary>
    public class UIElement : DependencyObject
    {
        internal FrameworkElement m_parent = null;

        public UIElement()
        {
            Visibility = Visibility.Visible;
            Opacity = 1;
            IsHitTestVisible = true;
        }

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; }
        public bool IsHitTestVisible { get; set; }
        public Effect Effect { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;

        public bool CaptureMouse()
        {
            if (InputManager.m_captured != null && InputManager.m_captured != this)
            {
                return false;
            }
            InputManager.m_captured = this;
            return true;
        }

        public void ReleaseMouseCapture()
        {
            // No LostMouseCapture event is raised here, where Silverlight raises one when capture
            // ends.
            if (InputManager.m_captured == this)
            {
                InputManager.m_captured = null;
            }
        }

        internal virtual IEnumerable<UIElement> VisualChildren
        {
            get { return Enumerable.Empty<UIElement>(); }
        }

        /// <summary>
        /// Where a child's top-left corner sits in this element's coordinates.
        /// </summary>
        internal virtual Point ChildOffset(UIElement child)
        {
            return new Point();
        }

        /// <summary>
        /// This element's top-left corner in the root visual's coordinates.
        /// </summary>
        internal Point RootOffset()
        {
            Point pt = new Point();
            for (UIElement child = this; child.m_parent != null; child = child.m_parent)
            {
                Point ptOffset = child.m_parent.ChildOffset(child);
                pt.X += ptOffset.X;
                pt.Y += ptOffset.Y;
            }
            return pt;
        }

        internal virtual bool HitSelf(Point pt)
        {
            return false;
        }

        /// <summary>
        /// The deepest visible, hit-test-visible element under pt (in this element's coordinates):
        /// children before their parent, a higher ZIndex first, the later-added first among equals.
        /// </summary>
        internal UIElement HitTest(Point pt)
        {
            if (Visibility != Visibility.Visible || !IsHitTestVisible)
            {
                return null;
            }
            List<UIElement> children = VisualChildren.ToList();
            IEnumerable<UIElement> ordered = children
                .Select((child, nIndex) => new { child, nIndex })
                .OrderByDescending(x => (int)x.child.GetValue(System.Windows.Controls.Canvas.ZIndexProperty))
                .ThenByDescending(x => x.nIndex)
                .Select(x => x.child);
            foreach (UIElement child in ordered)
            {
                Point ptOffset = ChildOffset(child);
                UIElement hit = child.HitTest(new Point(pt.X - ptOffset.X, pt.Y - ptOffset.Y));
                if (hit != null)
                {
                    return hit;
                }
            }
            return HitSelf(pt) ? this : null;
        }

        internal virtual void OnRoutedMouseButton(bool bDown, MouseButtonEventArgs e)
        {
            MouseButtonEventHandler handler = bDown ? MouseLeftButtonDown : MouseLeftButtonUp;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnRoutedMouseMove(MouseEventArgs e)
        {
            if (MouseMove != null)
            {
                MouseMove(this, e);
            }
        }

        internal virtual void OnRoutedMouseEnterLeave(bool bEnter, MouseEventArgs e)
        {
            MouseEventHandler handler = bEnter ? MouseEnter : MouseLeave;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnRoutedKey(bool bDown, KeyEventArgs e)
        {
            KeyEventHandler handler = bDown ? KeyDown : KeyUp;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Size m_sizeActual = new Size();
        private Dictionary<string, object> m_names = null;

        public FrameworkElement()
        {
            Width = double.NaN;
            Height = double.NaN;
            MaxWidth = double.PositiveInfinity;
        }

        public double Width { get; set; }
        public double Height { get; set; }
        public double MaxWidth { get; set; }
        public double ActualWidth { get { return m_sizeActual.Width; } }
        public double ActualHeight { get { return m_sizeActual.Height; } }
        public Thickness Margin { get; set; }
        /// <summary>
        /// The alignments default to Left and Top here, where Silverlight's default for both is
        /// Stretch.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Cursor Cursor { get; set; }
        public string Name { get; set; }
        public DependencyObject Parent { get { return m_parent; } }

        public event SizeChangedEventHandler SizeChanged;

        public object FindName(string strName)
        {
            for (FrameworkElement fe = this; fe != null; fe = fe.m_parent)
            {
                object found;
                if (fe.m_names != null && fe.m_names.TryGetValue(strName, out found))
                {
                    return found;
                }
            }
            return null;
        }

        internal void RegisterName(string strName, object value)
        {
            if (m_names == null)
            {
                m_names = new Dictionary<string, object>();
            }
            m_names[strName] = value;
        }

        /// <summary>
        /// Makes child this element's child; an element has one parent at a time.
        /// </summary>
        internal void Adopt(UIElement child)
        {
            if (child == null)
            {
                return;
            }
            if (child.m_parent != null)
            {
                throw new InvalidOperationException("Element is already the child of another element.");
            }
            child.m_parent = this;
        }

        internal static void Orphan(UIElement child)
        {
            if (child != null)
            {
                child.m_parent = null;
            }
        }

        /// <summary>
        /// The size this element gives a child that sets no Width or Height of its own: its own
        /// size, as the content of a UserControl or ScrollViewer gets.
        /// </summary>
        internal virtual Size SizeForChild(UIElement child)
        {
            return m_sizeActual;
        }

        internal void RaiseSizeChanged(Size sizePrevious)
        {
            if (SizeChanged != null)
            {
                SizeChanged(this, new SizeChangedEventArgs(sizePrevious, m_sizeActual));
            }
        }
    }
}
