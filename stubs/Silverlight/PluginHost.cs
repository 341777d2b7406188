// Stand-in for Silverlight: the host's side. PluginHost plays the browser page, the plug-in and the
// user for the example and the tests: it starts an application in a plug-in of a given size, resizes
// it, presses, moves and releases the mouse, presses keys, lets time pass and calls the objects that
// the application registered for the page's script. After each of these the layout is brought up to
// date, as Silverlight does before it takes the next input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Input;

namespace Silverlight.StandIn
{
    public sealed class PluginHost
    {
        /// <summary>
        /// Starts typeApplication as the plug-in does: creates it, raises Startup and lays out its
        /// RootVisual at the plug-in's size.
        /// </summary>
        public PluginHost(Type typeApplication, double dWidth, double dHeight)
        {
            InputManager.Reset();
            Clock.Reset();
            HtmlPage.m_scriptableObjects.Clear();
            Application = (Application)Activator.CreateInstance(typeApplication);
            Application.Host.Content.ActualWidth = dWidth;
            Application.Host.Content.ActualHeight = dHeight;
            Run(Application.RaiseStartup);
        }

        public Application Application { get; private set; }

        public void Resize(double dWidth, double dHeight)
        {
            Run(() =>
            {
                Application.Host.Content.ActualWidth = dWidth;
                Application.Host.Content.ActualHeight = dHeight;
                Application.Host.Content.RaiseResized();
            });
        }

        public void MouseDown(double x, double y)
        {
            Run(() => InputManager.MouseButton(true, new Point(x, y)));
        }

        public void MouseMove(double x, double y)
        {
            Run(() => InputManager.MouseMove(new Point(x, y)));
        }

        public void MouseUp(double x, double y)
        {
            Run(() => InputManager.MouseButton(false, new Point(x, y)));
        }

        public void KeyDown(Key key)
        {
            Run(() => InputManager.KeyEvent(true, key));
        }

        public void KeyUp(Key key)
        {
            Run(() => InputManager.KeyEvent(false, key));
        }

        public void Wait(double dMilliseconds)
        {
            Run(() => Clock.Advance(TimeSpan.FromMilliseconds(dMilliseconds)));
        }

        /// <summary>
        /// Calls a [ScriptableMember] method, or reads a property, of a registered object as the
        /// page's script would; an error goes back to the caller, as it would to the script.
        /// </summary>
        public object Call(string strMember, params object[] args)
        {
            foreach (object target in HtmlPage.m_scriptableObjects.Values)
            {
                MethodInfo mi = target.GetType().GetMethods().FirstOrDefault(m => m.Name == strMember &&
                    m.GetParameters().Length == args.Length && Attribute.IsDefined(m, typeof(ScriptableMemberAttribute), true));
                PropertyInfo pi = target.GetType().GetProperties().FirstOrDefault(p => p.Name == strMember &&
                    Attribute.IsDefined(p, typeof(ScriptableMemberAttribute), true));
                if (mi == null && pi == null)
                {
                    continue;
                }
                object result = null;
                try
                {
                    if (mi != null)
                    {
                        ParameterInfo[] parameters = mi.GetParameters();
                        result = mi.Invoke(target, args.Select((a, i) => Convert.ChangeType(a, parameters[i].ParameterType, CultureInfo.InvariantCulture)).ToArray());
                    }
                    else if (args.Length == 0)
                    {
                        result = pi.GetValue(target);
                    }
                    else
                    {
                        pi.SetValue(target, Convert.ChangeType(args[0], pi.PropertyType, CultureInfo.InvariantCulture));
                    }
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
                Run(() => { });
                return result;
            }
            throw new MissingMemberException("No registered object has a scriptable member " + strMember + ".");
        }

        /// <summary>
        /// Runs one piece of input, then the layout; an error that escapes goes to the application's
        /// UnhandledException, and on to the caller where no handler marks it handled.
        /// </summary>
        private void Run(Action action)
        {
            try
            {
                action();
                LayoutManager.Update();
            }
            catch (Exception ex)
            {
                if (!Application.RaiseUnhandledException(ex))
                {
                    throw;
                }
            }
        }
    }
}

namespace System.Windows
{
    /// <summary>
    /// An element's actual size is its Width and Height where set, else what its parent gives it.
    /// New sizes are given to the whole tree first, then SizeChanged is raised on each element that
    /// changed, parent before child, until nothing changes.
    /// </summary>
    internal static class LayoutManager
    {
        internal static void Update()
        {
            Application app = Application.Current;
            FrameworkElement root = app == null ? null : app.RootVisual as FrameworkElement;
            if (root == null)
            {
                return;
            }
            for (int nPass = 0; nPass < 100; nPass++)
            {
                List<KeyValuePair<FrameworkElement, Size>> changed = new List<KeyValuePair<FrameworkElement, Size>>();
                Measure(root, new Size(app.Host.Content.ActualWidth, app.Host.Content.ActualHeight), changed);
                if (changed.Count == 0)
                {
                    return;
                }
                foreach (KeyValuePair<FrameworkElement, Size> pair in changed)
                {
                    pair.Key.RaiseSizeChanged(pair.Value);
                }
            }
            throw new InvalidOperationException("Layout cycle detected.");
        }

        private static void Measure(FrameworkElement fe, Size sizeGiven, List<KeyValuePair<FrameworkElement, Size>> changed)
        {
            Size sizeNew = new Size(double.IsNaN(fe.Width) ? sizeGiven.Width : fe.Width, double.IsNaN(fe.Height) ? sizeGiven.Height : fe.Height);
            if (sizeNew.Width != fe.m_sizeActual.Width || sizeNew.Height != fe.m_sizeActual.Height)
            {
                changed.Add(new KeyValuePair<FrameworkElement, Size>(fe, fe.m_sizeActual));
                fe.m_sizeActual = sizeNew;
            }
            foreach (FrameworkElement child in fe.VisualChildren.OfType<FrameworkElement>())
            {
                Measure(child, fe.SizeForChild(child), changed);
            }
        }
    }
}
