// Stand-in for Silverlight: mouse and key events of System.Windows.Input, and the input manager that
// routes what the host presses, moves and releases to the elements under the pointer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Input
{
    /// <summary>
    /// Only four keys exist in this stub, far fewer than in Silverlight's Key enum, so no other key
    /// can be sent.
    /// </summary>
    public enum Key { None = 0, Shift = 4, Ctrl = 5, Delete = 32 }

    [Flags]
    public enum ModifierKeys { None = 0, Alt = 1, Control = 2, Shift = 4, Windows = 8 }

    public static class Keyboard
    {
        public static ModifierKeys Modifiers { get; internal set; }
    }

    public sealed class Cursor
    {
        private readonly string m_strName;

        internal Cursor(string strName)
        {
            m_strName = strName;
        }

        public override string ToString()
        {
            return m_strName;
        }
    }

    public static class Cursors
    {
        public static readonly Cursor Arrow = new Cursor("Arrow");
        public static readonly Cursor Hand = new Cursor("Hand");
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point m_ptRoot;

        internal MouseEventArgs(Point ptRoot)
        {
            m_ptRoot = ptRoot;
        }

        /// <summary>
        /// The pointer in relativeTo's coordinates; null gives the root visual's.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            if (relativeTo == null)
            {
                return m_ptRoot;
            }
            Point ptOffset = relativeTo.RootOffset();
            return new Point(m_ptRoot.X - ptOffset.X, m_ptRoot.Y - ptOffset.Y);
        }
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point ptRoot) : base(ptRoot)
        {
        }
        public bool Handled { get; set; }
    }

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }
        public Key Key { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    /// <summary>
    /// Routes the host's mouse and keys: an event goes to the element holding capture, else to the
    /// hit element, and bubbles to the root until a handler sets Handled.
    /// </summary>
    internal static class InputManager
    {
        internal static UIElement m_captured = null;
        private static List<UIElement> m_entered = new List<UIElement>();
        private static Point? m_ptLast = null;

        internal static void Reset()
        {
            m_captured = null;
            m_entered = new List<UIElement>();
            m_ptLast = null;
            Keyboard.Modifiers = ModifierKeys.None;
        }

        private static UIElement Root
        {
            get { return Application.Current == null ? null : Application.Current.RootVisual; }
        }

        internal static void MouseMove(Point pt)
        {
            m_ptLast = pt;
            UIElement hit = Root == null ? null : Root.HitTest(pt);
            List<UIElement> entered = new List<UIElement>();
            for (UIElement e = hit; e != null; e = e.m_parent)
            {
                entered.Add(e);
            }
            MouseEventArgs args = new MouseEventArgs(pt);
            args.OriginalSource = hit;
            List<UIElement> left = m_entered.Where(e => !entered.Contains(e)).ToList();
            List<UIElement> came = entered.Where(e => !m_entered.Contains(e)).Reverse().ToList();
            m_entered = entered;
            foreach (UIElement e in left)
            {
                e.OnRoutedMouseEnterLeave(false, args);
            }
            foreach (UIElement e in came)
            {
                e.OnRoutedMouseEnterLeave(true, args);
            }
            for (UIElement e = m_captured ?? hit; e != null; e = e.m_parent)
            {
                e.OnRoutedMouseMove(args);
            }
        }

        internal static void MouseButton(bool bDown, Point pt)
        {
            if (m_ptLast == null || m_ptLast.Value.X != pt.X || m_ptLast.Value.Y != pt.Y)
            {
                MouseMove(pt);
            }
            UIElement target = m_captured ?? (Root == null ? null : Root.HitTest(pt));
            MouseButtonEventArgs args = new MouseButtonEventArgs(pt);
            args.OriginalSource = target;
            for (UIElement e = target; e != null && !args.Handled; e = e.m_parent)
            {
                e.OnRoutedMouseButton(bDown, args);
            }
        }

        internal static void KeyEvent(bool bDown, Key key)
        {
            // Modifiers change only with the Ctrl and Shift presses sent through here, whereas
            // Silverlight reads the real keyboard state, Alt included.
            ModifierKeys modifier = key == Key.Ctrl ? ModifierKeys.Control : key == Key.Shift ? ModifierKeys.Shift : ModifierKeys.None;
            Keyboard.Modifiers = bDown ? Keyboard.Modifiers | modifier : Keyboard.Modifiers & ~modifier;
            if (Root != null)
            {
                Root.OnRoutedKey(bDown, new KeyEventArgs(key));
            }
        }
    }
}
