// Stand-in for Silverlight: the HTML bridge of System.Windows.Browser. No page or script runs here:
// alerts and script calls are printed, and registered objects are kept for the host to call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Browser
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class ScriptableMemberAttribute : Attribute
    {
    }

    public sealed class HtmlWindow
    {
        public void Alert(string strAlertText)
        {
            Console.WriteLine("[Alert] " + strAlertText);
        }

        /// <summary>
        /// No browser script runs here: the call is printed and null returned.
        /// </summary>
        public object Invoke(string strName, params object[] args)
        {
            Console.WriteLine("[Invoke] " + strName + "(" + string.Join(", ", args.Select(a => a == null ? "null" : "\"" + a + "\"")) + ")");
            return null;
        }
    }

    public static class HtmlPage
    {
        internal static Dictionary<string, object> m_scriptableObjects = new Dictionary<string, object>();

        static HtmlPage()
        {
            Window = new HtmlWindow();
        }

        public static HtmlWindow Window { get; private set; }

        public static void RegisterScriptableObject(string strScriptKey, object instance)
        {
            m_scriptableObjects[strScriptKey] = instance;
        }
    }
}
