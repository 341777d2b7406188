/*
 * Runs WorkflowDesigner without a browser: a PluginHost of the given size is driven by commands
 * read from standard input until it ends. Each line's first word picks a mouse, key, wait, script
 * call or print action, and the words after it are its arguments. A line with an unknown word or
 * with missing or unparsable arguments prints a skip notice, and the loop goes on. Printing reads
 * App.theMainView, so it comes only after the host is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Silverlight.StandIn;
using WorkflowDesigner;
using WorkflowDesigner.Workflow;
using WorkflowDesigner.Workflow.Item;

namespace BrowserHost
{
    /// <summary>
    /// Plays the browser page and the Silverlight plug-in: starts App in a plug-in of the given size
    /// through the stand-in's host side, prints the diagram, then takes one action a line from
    /// standard input.
    /// </summary>
    internal static class Program
    {
        static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            // Sizes are read only when at least two arguments are given; with none or one the
            // plug-in is 1024 by 768.
            double dWidth = args.Length >= 2 ? ParseNumber(args[0]) : 1024;
            double dHeight = args.Length >= 2 ? ParseNumber(args[1]) : 768;
            PluginHost host = new PluginHost(typeof(App), dWidth, dHeight);
            PrintDiagram();

            string strLine;
            while ((strLine = Console.ReadLine()) != null)
            {
                // Runs of spaces or tabs count as one separator, so a blank or whitespace-only
                // line gives no parts and is passed over.
                string[] arrayPart = strLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (arrayPart.Length == 0)
                {
                    continue;
                }
                try
                {
                    // The action word is matched case-sensitively, so "Down" falls to the default
                    // case.
                    switch (arrayPart[0])
                    {
                        case "down":
                            host.MouseDown(ParseNumber(arrayPart[1]), ParseNumber(arrayPart[2]));
                            break;
                        case "move":
                            host.MouseMove(ParseNumber(arrayPart[1]), ParseNumber(arrayPart[2]));
                            break;
                        case "up":
                            host.MouseUp(ParseNumber(arrayPart[1]), ParseNumber(arrayPart[2]));
                            break;
                        case "key":
                            // Key names are matched against the Key enum ignoring case, so
                            // "delete" works; Enum.Parse also accepts a plain number here.
                            host.KeyDown((Key)Enum.Parse(typeof(Key), arrayPart[1], true));
                            break;
                        case "keyup":
                            host.KeyUp((Key)Enum.Parse(typeof(Key), arrayPart[1], true));
                            break;
                        case "wait":
                            host.Wait(ParseNumber(arrayPart[1]));
                            break;
                        case "call":
                            // The words after the member name are converted one by one, so "call
                            // Name 2 true big" passes 2.0, true and "big"; a null result prints
                            // nothing.
                            object result = host.Call(arrayPart[1], arrayPart.Skip(2).Select(ParseArgument).ToArray());
                            if (result != null)
                            {
                                Console.WriteLine(arrayPart[1] + " = " + result);
                            }
                            break;
                        case "show":
                            PrintDiagram();
                            break;
                        default:
                            Console.WriteLine("unknown action, skipped: " + strLine);
                            break;
                    }
                }
                catch (Exception ex) when (ex is IndexOutOfRangeException || ex is FormatException || ex is ArgumentException || ex is MissingMemberException)
                {
                    Console.WriteLine("unknown action, skipped: " + strLine);
                }
            }
        }

        static double ParseNumber(string strText)
        {
            return double.Parse(strText, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// true/false, a number, or else text, as the page's script would pass them.
        /// </summary>
        static object ParseArgument(string strText)
        {
            bool bValue;
            double dValue;
            // Tried first and ignoring case, so "TRUE" is passed as a bool rather than as text.
            if (bool.TryParse(strText, out bValue))
            {
                return bValue;
            }
            // NumberStyles.Float takes a sign, a decimal point and an exponent but no group
            // separator, so "1e3" gives 1000.0 while "1,000" stays text.
            if (double.TryParse(strText, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
            {
                return dValue;
            }
            return strText;
        }

        /// <summary>
        /// Whether the grid is shown, then each item of the design canvas in canvas order.
        /// </summary>
        static void PrintDiagram()
        {
            Console.WriteLine("grid: " + (App.theMainView.IsGridLineShow ? "shown" : "hidden"));
            // Only WorkflowBase children are listed and numbered from 1 in child order, so any
            // other element on the canvas is left out.
            List<WorkflowBase> listItem = App.theMainView.LayoutRoot.Children.OfType<WorkflowBase>().ToList();
            for (int nIndex = 0; nIndex < listItem.Count; nIndex++)
            {
                WorkflowBase wb = listItem[nIndex];
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} at ({2},{3}) size {4}x{5}", nIndex + 1, wb.ItemType,
                    wb.Location.X, wb.Location.Y, wb.RealSize.Width, wb.RealSize.Height);
                FlowBeeline fb = wb as FlowBeeline;
                if (fb != null)
                {
                    // Each end is shown by its number in this list; an end that is null or not on
                    // the canvas has index -1 and prints as 0.
                    sb.AppendFormat(" from {0} to {1}", listItem.IndexOf(fb.StartNode) + 1, listItem.IndexOf(fb.EndNode) + 1);
                }
                if (wb.IsFocus)
                {
                    sb.Append(" selected");
                }
                Console.WriteLine(sb.ToString());
            }
        }
    }
}
