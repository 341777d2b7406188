using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Workflow.Silverlight.Controls;

namespace WorkflowDesigner.Workflow.Item
{
    /// <summary>
    /// The arrow line between two items. It sits at the canvas origin with no size of its own and
    /// draws in canvas coordinates, from the start item's outline to the end item's.
    /// </summary>
    public partial class FlowBeeline : WorkflowBase
    {
        protected ArrowLine sLine = null; //连线
        protected WorkflowBase m_startNode = null; //起始活动
        protected WorkflowBase m_endNode = null; //结束活动

        protected Color clrFocus = Colors.Yellow;
        protected Color clrNormal = Colors.Black;

        public FlowBeeline()
        {
            InitializeComponent();
            OnInit();
        }

        protected override void OnInit()
        {
            base.OnInit();
            sLine = new ArrowLine();
            this.LayoutRoot.Children.Add(sLine);
            sLine.Background = new SolidColorBrush(clrNormal);
            sLine.StrokeThickness = 2;
            sLine.MouseLeftButtonDown += new MouseButtonEventHandler(Line_OnMouseLeftButtonDown);
        }

        public override FlowItemType ItemType
        {
            get
            {
                return FlowItemType.Beeline;
            }
        }

        /// <summary>
        /// 连线的起始活动
        /// </summary>
        public WorkflowBase StartNode
        {
            get
            {
                return m_startNode;
            }
        }

        /// <summary>
        /// 连线的结束活动
        /// </summary>
        public WorkflowBase EndNode
        {
            get
            {
                return m_endNode;
            }
        }

        /// <summary>
        /// Links itemStart to itemEnd and follows both as they move, resize or are deleted. A
        /// missing item, the same item at both ends, or a line at either end is refused.
        /// </summary>
        public bool InitLine(WorkflowBase itemStart, WorkflowBase itemEnd)
        {
            if (itemStart == null || itemEnd == null || itemStart == itemEnd ||
                itemStart.ItemType == FlowItemType.Beeline || itemEnd.ItemType == FlowItemType.Beeline)
            {
                return false;
            }
            m_startNode = itemStart;
            m_endNode = itemEnd;
            m_startNode.OnControlMove += new ControlMoveNotify(Node_OnControlMove);
            m_endNode.OnControlMove += new ControlMoveNotify(Node_OnControlMove);
            m_startNode.OnControlDelete += new ControlDeleteNotify(Node_OnControlDelete);
            m_endNode.OnControlDelete += new ControlDeleteNotify(Node_OnControlDelete);
            DrawLine();
            return true;
        }

        /// <summary>
        /// 根据两端活动的位置重绘连线
        /// </summary>
        private void DrawLine()
        {
            sLine.StartPoint = GetNodeCrossPoint(m_startNode, m_endNode.CenterPoint);
            sLine.EndPoint = GetNodeCrossPoint(m_endNode, m_startNode.CenterPoint);
        }

        /// <summary>
        /// GetCrossPoint works in the item's own coordinates, so the outer point is moved into them
        /// and the crossing back into the canvas's.
        /// </summary>
        private static Point GetNodeCrossPoint(WorkflowBase node, Point ptOuter)
        {
            Point ptLocation = node.Location;
            Point ptCross = node.GetCrossPoint(new Point(ptOuter.X - ptLocation.X, ptOuter.Y - ptLocation.Y));
            return new Point(ptCross.X + ptLocation.X, ptCross.Y + ptLocation.Y);
        }

        private void Node_OnControlMove(WorkflowBase theChangedControl)
        {
            DrawLine();
        }

        /// <summary>
        /// 连线一端的活动被删除时，连线随之删除
        /// </summary>
        private void Node_OnControlDelete(WorkflowBase theChangedControl)
        {
            OnDelete();
        }

        /// <summary>
        /// A line fades once, even when it was selected and its item is deleted with it, and stops
        /// listening to both of its items.
        /// </summary>
        public override void OnDelete()
        {
            if (IsDeleted)
            {
                return;
            }
            m_startNode.OnControlMove -= new ControlMoveNotify(Node_OnControlMove);
            m_endNode.OnControlMove -= new ControlMoveNotify(Node_OnControlMove);
            m_startNode.OnControlDelete -= new ControlDeleteNotify(Node_OnControlDelete);
            m_endNode.OnControlDelete -= new ControlDeleteNotify(Node_OnControlDelete);
            base.OnDelete();
        }

        /// <summary>
        /// Selecting a line works as for an item: the others lose focus unless Ctrl is held, and the
        /// line comes to the top in the focus colour.
        /// </summary>
        public override bool IsFocus
        {
            get
            {
                return m_isFocus;
            }
            set
            {
                m_isFocus = value;
                if (m_isFocus)
                {
                    sLine.Background = new SolidColorBrush(clrFocus);
                    App.theMainView.SetFlowItemFocus(this);
                    this.SetValue(Canvas.ZIndexProperty, App.NextMaxIndex);
                }
                else
                {
                    sLine.Background = new SolidColorBrush(clrNormal);
                }
            }
        }

        private void Line_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled here, so the design view does not take the press for a click on empty canvas
            // and clear the selection again.
            e.Handled = true;
            this.IsFocus = true;
        }
    }
}
