using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Silverlight.StandIn;
using Workflow.Silverlight.Controls;
using WorkflowDesigner;
using WorkflowDesigner.Workflow;
using WorkflowDesigner.Workflow.Area;
using WorkflowDesigner.Workflow.Item;
using Xunit;

// App's state is static: one plug-in at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WorkflowDesigner.Tests
{
    /// <summary>
    /// Starts App in a 1024 by 768 plug-in through the stand-in's host side, as the browser's
    /// plug-in does, and keeps what the message boxes and alerts print.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        protected readonly PluginHost m_host;
        private readonly StringWriter m_output = new StringWriter();
        private readonly TextWriter m_stdout = Console.Out;

        protected PluginTest()
        {
            Console.SetOut(m_output);
            m_host = new PluginHost(typeof(App), 1024, 768);
        }

        public void Dispose()
        {
            Console.SetOut(m_stdout);
        }

        protected string Output
        {
            get { return m_output.ToString(); }
        }

        protected static DesignView View
        {
            get { return App.theMainView; }
        }

        protected static List<WorkflowBase> Items
        {
            get { return View.LayoutRoot.Children.OfType<WorkflowBase>().ToList(); }
        }

        protected static List<FlowBeeline> Lines
        {
            get { return Items.OfType<FlowBeeline>().ToList(); }
        }

        /// <summary>
        /// The sample flow's item whose top-left corner is at x,y.
        /// </summary>
        protected static WorkflowBase ItemAt(double x, double y)
        {
            return Items.Single(i => i.ItemType != FlowItemType.Beeline && i.Location.X == x && i.Location.Y == y);
        }

        protected static ArrowLine Arrow(FlowBeeline line)
        {
            return line.LayoutRoot.Children.OfType<ArrowLine>().Single();
        }

        protected MainPage Page
        {
            get { return (MainPage)m_host.Application.RootVisual; }
        }

        // The design canvas starts right of the palette: these take canvas coordinates.
        protected void Down(double x, double y)
        {
            m_host.MouseDown(x + Page.theToolBox.ActualWidth, y);
        }

        protected void Move(double x, double y)
        {
            m_host.MouseMove(x + Page.theToolBox.ActualWidth, y);
        }

        protected void Up(double x, double y)
        {
            m_host.MouseUp(x + Page.theToolBox.ActualWidth, y);
        }

        protected void Click(double x, double y)
        {
            Down(x, y);
            Up(x, y);
        }

        protected void Drag(double xFrom, double yFrom, double xTo, double yTo)
        {
            Down(xFrom, yFrom);
            Move(xTo, yTo);
            Up(xTo, yTo);
        }
    }
}
