// Stand-in for Silverlight: the controls and panels of System.Windows.Controls that WorkflowDesigner
// calls, with where each panel puts its children and what size it gives them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }

        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
        }

        protected virtual void OnMouseEnter(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseLeave(MouseEventArgs e)
        {
        }

        internal override bool HitSelf(Point pt)
        {
            return Background != null && pt.X >= 0 && pt.Y >= 0 && pt.X <= ActualWidth && pt.Y <= ActualHeight;
        }

        /// <summary>
        /// A control's own On... method runs before the handlers of the event.
        /// </summary>
        internal override void OnRoutedMouseButton(bool bDown, MouseButtonEventArgs e)
        {
            if (bDown)
            {
                OnMouseLeftButtonDown(e);
            }
            else
            {
                OnMouseLeftButtonUp(e);
            }
            base.OnRoutedMouseButton(bDown, e);
        }

        internal override void OnRoutedMouseEnterLeave(bool bEnter, MouseEventArgs e)
        {
            if (bEnter)
            {
                OnMouseEnter(e);
            }
            else
            {
                OnMouseLeave(e);
            }
            base.OnRoutedMouseEnterLeave(bEnter, e);
        }
    }

    public class UserControl : Control
    {
        private UIElement m_content = null;

        protected UIElement Content
        {
            get { return m_content; }
            set { SetContent(value); }
        }

        internal void SetContent(UIElement content)
        {
            Orphan(m_content);
            Adopt(content);
            m_content = content;
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return m_content == null ? Enumerable.Empty<UIElement>() : new UIElement[] { m_content }; }
        }
    }

    /// <summary>
    /// Its content sits at its origin (there is no scroll offset); the viewport is its own size.
    /// </summary>
    public class ScrollViewer : Control
    {
        private UIElement m_content = null;

        public object Content
        {
            get { return m_content; }
            set
            {
                Orphan(m_content);
                // A content that is not a UIElement throws InvalidCastException here, whereas
                // Silverlight's ScrollViewer accepts any object as content.
                Adopt((UIElement)value);
                m_content = (UIElement)value;
            }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        /// <summary>
        /// In this stub the viewport is the whole control and the scroll bar settings are only
        /// stored; in Silverlight the viewport leaves out visible scroll bars.
        /// </summary>
        public double ViewportWidth { get { return ActualWidth; } }
        public double ViewportHeight { get { return ActualHeight; } }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return m_content == null ? Enumerable.Empty<UIElement>() : new UIElement[] { m_content }; }
        }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly Panel m_owner;

        internal UIElementCollection(Panel owner)
        {
            m_owner = owner;
        }

        protected override void InsertItem(int nIndex, UIElement item)
        {
            m_owner.Adopt(item);
            base.InsertItem(nIndex, item);
        }

        protected override void SetItem(int nIndex, UIElement item)
        {
            m_owner.Adopt(item);
            FrameworkElement.Orphan(this[nIndex]);
            base.SetItem(nIndex, item);
        }

        protected override void RemoveItem(int nIndex)
        {
            FrameworkElement.Orphan(this[nIndex]);
            base.RemoveItem(nIndex);
        }

        protected override void ClearItems()
        {
            foreach (UIElement item in this)
            {
                FrameworkElement.Orphan(item);
            }
            base.ClearItems();
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return Children; }
        }

        internal override bool HitSelf(Point pt)
        {
            return Background != null && pt.X >= 0 && pt.Y >= 0 && pt.X <= ActualWidth && pt.Y <= ActualHeight;
        }
    }

    /// <summary>
    /// Children sit at Canvas.Left and Canvas.Top; one without a size of its own is 0 by 0.
    /// </summary>
    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = new DependencyProperty("Left", 0.0);
        public static readonly DependencyProperty TopProperty = new DependencyProperty("Top", 0.0);
        public static readonly DependencyProperty ZIndexProperty = new DependencyProperty("ZIndex", 0);

        internal override Point ChildOffset(UIElement child)
        {
            return new Point((double)child.GetValue(LeftProperty), (double)child.GetValue(TopProperty));
        }

        /// <summary>
        /// Every child gets zero size here, whereas Silverlight's Canvas arranges each child at its
        /// own desired size.
        /// </summary>
        internal override Size SizeForChild(UIElement child)
        {
            return new Size();
        }
    }

    /// <summary>
    /// Children follow each other by their margins and actual sizes and stretch across the panel.
    /// </summary>
    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }

        internal override Point ChildOffset(UIElement child)
        {
            double dPos = 0;
            foreach (UIElement item in Children)
            {
                FrameworkElement fe = (FrameworkElement)item;
                if (fe.Visibility == Visibility.Collapsed && item != child)
                {
                    continue;
                }
                if (item == child)
                {
                    return Orientation == Orientation.Vertical
                        ? new Point(fe.Margin.Left, dPos + fe.Margin.Top)
                        : new Point(dPos + fe.Margin.Left, fe.Margin.Top);
                }
                dPos += Orientation == Orientation.Vertical
                    ? fe.Margin.Top + fe.ActualHeight + fe.Margin.Bottom
                    : fe.Margin.Left + fe.ActualWidth + fe.Margin.Right;
            }
            return new Point();
        }

        internal override Size SizeForChild(UIElement child)
        {
            return Orientation == Orientation.Vertical ? new Size(ActualWidth, 0) : new Size(0, ActualHeight);
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }
}
