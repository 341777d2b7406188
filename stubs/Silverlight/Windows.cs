// Stand-in for Silverlight: the value types, dependency properties, application and message box of
// System.Windows that WorkflowDesigner calls. Nothing is drawn; state is kept and events are raised.
using System;
using System.Collections.Generic;
using System.Windows.Interop;

namespace System.Windows
{
    /// <summary>
    /// Values, dependency properties and the application keep state and raise events with no checks
    /// beyond those shown. A Rect takes a negative width or height, and SetValue takes a value of
    /// any type, where Silverlight rejects both.
    /// </summary>
    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString()
        {
            return X + "," + Y;
        }
    }

    public struct Size
    {
        public Size(double dWidth, double dHeight) : this()
        {
            Width = dWidth;
            Height = dHeight;
        }
        public double Width { get; set; }
        public double Height { get; set; }
        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }

    public struct Rect
    {
        public Rect(double x, double y, double dWidth, double dHeight) : this()
        {
            X = x;
            Y = y;
            Width = dWidth;
            Height = dHeight;
        }
        public Rect(Point pt, Size sz) : this(pt.X, pt.Y, sz.Width, sz.Height)
        {
        }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
    }

    public struct Thickness
    {
        public Thickness(double dUniform) : this(dUniform, dUniform, dUniform, dUniform)
        {
        }
        public Thickness(double dLeft, double dTop, double dRight, double dBottom) : this()
        {
            Left = dLeft;
            Top = dTop;
            Right = dRight;
            Bottom = dBottom;
        }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Duration
    {
        public Duration(TimeSpan ts) : this()
        {
            TimeSpan = ts;
        }
        public TimeSpan TimeSpan { get; private set; }
        public static implicit operator Duration(TimeSpan ts)
        {
            return new Duration(ts);
        }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum TextWrapping { Wrap = 1, NoWrap = 2 }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel }

    public class DependencyProperty
    {
        internal readonly string m_strName;
        internal readonly object m_defaultValue;

        internal DependencyProperty(string strName, object defaultValue)
        {
            m_strName = strName;
            m_defaultValue = defaultValue;
        }
    }

    /// <summary>
    /// Keeps one value per dependency property; an unset property reads its default.
    /// </summary>
    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> m_values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return m_values.TryGetValue(dp, out value) ? value : dp.m_defaultValue;
        }

        /// <summary>
        /// No property-changed callback runs here, unlike a Silverlight dependency property.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            m_values[dp] = value;
        }
    }

    public class PropertyPath
    {
        public PropertyPath(string strPath)
        {
            Path = strPath;
        }
        public string Path { get; private set; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size sizePrevious, Size sizeNew)
        {
            PreviousSize = sizePrevious;
            NewSize = sizeNew;
        }
        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class StartupEventArgs : EventArgs
    {
    }
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        internal ApplicationUnhandledExceptionEventArgs(Exception ex)
        {
            ExceptionObject = ex;
        }
        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    /// <summary>
    /// The application the plug-in starts. The host raises Startup, lays out RootVisual at the
    /// plug-in's size and hands errors that escape its input to UnhandledException.
    /// </summary>
    public class Application
    {
        private UIElement m_rootVisual = null;

        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; private set; }

        public UIElement RootVisual
        {
            get { return m_rootVisual; }
            set
            {
                if (m_rootVisual != null)
                {
                    throw new InvalidOperationException("RootVisual can be set only once.");
                }
                m_rootVisual = value;
            }
        }

        public event StartupEventHandler Startup;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal void RaiseStartup()
        {
            if (Startup != null)
            {
                Startup(this, new StartupEventArgs());
            }
        }

        /// <summary>
        /// True where a handler marked the error handled.
        /// </summary>
        internal bool RaiseUnhandledException(Exception ex)
        {
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(ex);
            if (UnhandledException != null)
            {
                UnhandledException(this, e);
            }
            return e.Handled;
        }
    }

    /// <summary>
    /// Nothing is shown here: the box's caption and text are printed and OK is the answer.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string strText)
        {
            return Show(strText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string strText, string strCaption, MessageBoxButton button)
        {
            Console.WriteLine("[MessageBox] " + (string.IsNullOrEmpty(strCaption) ? "" : strCaption + ": ") + strText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Content = new Content();
        }
        public Content Content { get; private set; }
    }

    /// <summary>
    /// The plug-in's area on the page; the host sets its size and raises Resized.
    /// </summary>
    public class Content
    {
        public double ActualWidth { get; internal set; }
        public double ActualHeight { get; internal set; }
        public event EventHandler Resized;

        internal void RaiseResized()
        {
            if (Resized != null)
            {
                Resized(this, EventArgs.Empty);
            }
        }
    }
}

namespace System.Windows.Ink
{
    /// <summary>
    /// Present so that "using System.Windows.Ink;" compiles; WorkflowDesigner uses nothing of it.
    /// </summary>
    public class DrawingAttributes
    {
    }
}

namespace System.Windows.Documents
{
    /// <summary>
    /// Present so that "using System.Windows.Documents;" compiles; WorkflowDesigner uses nothing of it.
    /// </summary>
    public sealed class LineBreak
    {
    }
}
