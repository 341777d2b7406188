/*
 * Draws a workflow condition node as a diamond with a blurred shadow, a faint centre handle and a
 * wrapped label, all built in code on LayoutRoot. Dragging the diamond, its shadow or the label
 * moves the node. Dragging the centre handle draws a dashed tracking line, and its release point
 * goes to the main view to try to create a straight link to another node. A 200 ms timer shared by
 * both press handlers turns a second press inside that window into a double-click. Resizing
 * rebuilds the diamond corners, re-centres the handle and label, and notifies the main view and
 * OnControlMove listeners.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Workflow.Silverlight.Controls;

namespace WorkflowDesigner.Workflow.Item
{
	public partial class FlowCondition : WorkflowBase
	{
		#region 变量

		protected Polygon sNode = null;
		protected Polygon sNodeShadow = null;
		protected Ellipse sNodeCenter = null;
		protected bool isMouseDown = false;
		/// <summary>
		/// Press point relative to the node, subtracted during a drag so the node keeps the spot
		/// where it was grabbed.
		/// </summary>
		protected Point offsetPosition = new Point ();
		protected TextBlock txtLable = null;
		protected ArrowLine lineTracking = null;
		/// <summary>
		/// Set by a press on the centre handle and cleared on its release; while set, mouse moves
		/// redraw the tracking line.
		/// </summary>
		protected bool trackingMouseMove = false;
		protected System.Windows.Threading.DispatcherTimer doubleClickTimer = null;
		protected string strComment = null;

		protected Color clrText = Colors.Black;
		//获得焦点时的颜色
		protected Color clrFocus = Colors.Yellow;
		protected Color clrMouseOver = Color.FromArgb(255, 240, 240, 240);
		//正常状态的颜色
		protected Color clrNormal = Colors.White;
		protected Color clrShardow = Color.FromArgb(255, 100, 100, 100);

		protected Color clrBorder = Colors.Black;

		/// <summary>
		/// When true, OnInit wires only the hover handlers, so the node cannot be dragged, linked
		/// or double-clicked.
		/// </summary>
		private bool isUsedForPreview = false;

		#endregion

		#region 构造

		public FlowCondition() {
			InitializeComponent ();
			OnInit ();
		}

		//构造函数，指示是否是用于预览
		public FlowCondition(bool isPreview) {
			InitializeComponent ();
			// Assigned before OnInit because OnInit reads the flag while wiring handlers; the
			// parameterless constructor leaves it false.
			isUsedForPreview = isPreview;
			OnInit ();
		}

		protected override void OnInit() {
			base.OnInit ();
			//判断节点的Dbclick计时器
			doubleClickTimer = new System.Windows.Threading.DispatcherTimer ();
			// A press that arrives while the timer still runs, within 200 ms of the first, counts
			// as a double-click.
			doubleClickTimer.Interval = new TimeSpan (0, 0, 0, 0, 200);
			doubleClickTimer.Tick += new EventHandler(DoubleClick_Timer);

			sNode = new Polygon ();
			LayoutRoot.Children.Add (sNode);

			sNode.Stroke = new SolidColorBrush (clrBorder);

			// Corners run top, right, bottom, left at edge midpoints; for Width 100 and Height 60
			// they are (50,0), (100,30), (50,60), (0,30).
			sNode.Points.Add (new Point (Width / 2.0, 0.0));
			sNode.Points.Add (new Point (Width, Height / 2.0));
			sNode.Points.Add (new Point (Width / 2.0, Height));
			sNode.Points.Add (new Point (0.0, Height / 2.0));
			
			sNode.StrokeThickness = 1;
			sNode.IsHitTestVisible = true;
			sNode.Width = Width;
			sNode.Height = Height;
			sNode.Fill = new SolidColorBrush (clrNormal);
			//鼠标事件
			sNode.MouseEnter += new MouseEventHandler (Node_OnMouseEnter);
			sNode.MouseLeave += new MouseEventHandler (Node_OnMouseLeave);
			if (!isUsedForPreview) {
				sNode.MouseLeftButtonDown += new MouseButtonEventHandler (Node_OnMouseLeftButtonDown);
				sNode.MouseLeftButtonUp += new MouseButtonEventHandler (Node_OnMouseLeftButtonUp);
				sNode.MouseMove += new MouseEventHandler (Node_OnMouseMove);
			}

			sNodeShadow = new Polygon ();
			LayoutRoot.Children.Add (sNodeShadow);

			sNodeShadow.Stroke = null;

			sNodeShadow.Points.Add (new Point (Width / 2.0, 0.0));
			sNodeShadow.Points.Add (new Point (Width, Height / 2.0));
			sNodeShadow.Points.Add (new Point (Width / 2.0, Height));
			sNodeShadow.Points.Add (new Point (0.0, Height / 2.0));

			// The shadow gets the same handlers as the diamond, so pressing on its blurred fringe
			// acts like pressing the node.
			sNodeShadow.IsHitTestVisible = true;
			sNodeShadow.Width = Width;
			sNodeShadow.Height = Height;
			BlurEffect myBlurEffect = new BlurEffect ();
			myBlurEffect.Radius = Utility.dBlurEffectRadius; // 模糊半径
			sNodeShadow.Effect = myBlurEffect;
			sNodeShadow.Fill = new SolidColorBrush (clrShardow);
			//鼠标事件
			sNodeShadow.MouseEnter += new MouseEventHandler (Node_OnMouseEnter);
			sNodeShadow.MouseLeave += new MouseEventHandler (Node_OnMouseLeave);
			if (!isUsedForPreview) {
				sNodeShadow.MouseLeftButtonDown += new MouseButtonEventHandler (Node_OnMouseLeftButtonDown);
				sNodeShadow.MouseLeftButtonUp += new MouseButtonEventHandler (Node_OnMouseLeftButtonUp);
				sNodeShadow.MouseMove += new MouseEventHandler (Node_OnMouseMove);
			}

			sNodeCenter = new Ellipse ();
			LayoutRoot.Children.Add (sNodeCenter);
			sNodeCenter.Stroke = new SolidColorBrush (Colors.Black);
			sNodeCenter.StrokeThickness = 1;
			sNodeCenter.IsHitTestVisible = true;
			sNodeCenter.Width = 15;
			sNodeCenter.Height = 15;
			sNodeCenter.Fill = new SolidColorBrush (Colors.Black);
			// The low opacity keeps the handle faint while it still takes hits for starting a
			// link.
			sNodeCenter.Opacity = 0.1;
			sNodeCenter.MouseEnter += new MouseEventHandler (Node_OnMouseEnter);
			sNodeCenter.MouseLeave += new MouseEventHandler (Node_OnMouseLeave);

			if (!isUsedForPreview) {
				sNodeCenter.MouseLeftButtonDown += new MouseButtonEventHandler (Center_OnMouseLeftButtonDown);
				sNodeCenter.MouseLeftButtonUp += new MouseButtonEventHandler (Center_OnMouseLeftButtonUp);
				sNodeCenter.MouseMove += new MouseEventHandler (Center_OnMouseMove);
			}

			// Centres the handle; with a 100 wide shadow and the 15 wide handle, Left is (100 -
			// 15) / 2 = 42.5.
			sNodeCenter.SetValue (Canvas.TopProperty, (sNodeShadow.Height - sNodeCenter.Height) / 2);
			sNodeCenter.SetValue (Canvas.LeftProperty, (sNodeShadow.Width - sNodeCenter.Width) / 2);

			txtLable = new TextBlock ();
			txtLable.MaxWidth = Width;
			txtLable.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			txtLable.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
			txtLable.TextAlignment = TextAlignment.Left;
			txtLable.TextWrapping = TextWrapping.Wrap;
			txtLable.FontSize = 12;
			txtLable.Foreground = new SolidColorBrush (clrText);
			txtLable.Text = "判定条件";
			LayoutRoot.Children.Add (txtLable);
			//鼠标事件
			txtLable.MouseEnter += new MouseEventHandler (Node_OnMouseEnter);
			txtLable.MouseLeave += new MouseEventHandler (Node_OnMouseLeave);
			if (!isUsedForPreview) {
				txtLable.MouseLeftButtonDown += new MouseButtonEventHandler (Node_OnMouseLeftButtonDown);
				txtLable.MouseLeftButtonUp += new MouseButtonEventHandler (Node_OnMouseLeftButtonUp);
				txtLable.MouseMove += new MouseEventHandler (Node_OnMouseMove);
			}

			// The label is centred by its actual size, and Node_SizeChanged and ResizeTo recompute
			// this whenever the size changes.
			txtLable.SetValue (Canvas.TopProperty, (Height - txtLable.ActualHeight) / 2);
			txtLable.SetValue (Canvas.LeftProperty, (Width - txtLable.ActualWidth) / 2);

			//! 重绘的事件
			this.SizeChanged += new SizeChangedEventHandler (Node_SizeChanged);

			// Stacking order is shadow, diamond, label, then handle, so the handle sits on top and
			// gets a press before the label or diamond beneath it.
			sNodeShadow.SetValue (Canvas.ZIndexProperty, 1);
			sNode.SetValue (Canvas.ZIndexProperty, 2);
			txtLable.SetValue (Canvas.ZIndexProperty, 3);
			sNodeCenter.SetValue(Canvas.ZIndexProperty, 4);
		}

		#endregion

		#region Attributes

		//! 对象的节点类型
		public override FlowItemType ItemType {
			get {
				return FlowItemType.Condition;
			}
		}

		//! 获得中心点
		public override Point CenterPoint {
			get {
				// Location is in parent coordinates, so Location (200,100) with size 100x60 gives
				// a centre of (250,130).
				Point pt = this.Location;
				return new Point (pt.X + this.Width / 2.0, pt.Y + this.Height / 2.0);				
			}
		}

		#endregion

		#region 操作虚线成功时的响应

		/// <summary>
		/// ptLinkTo is in the parent's coordinates; a link is added only if another item lies under
		/// it, the main view allows the pair, and the new line initialises between the two.
		/// </summary>
		private void TryAddLink(Point ptLinkTo) {
			WorkflowBase ctrl = App.theMainView.FindItemByPoint (ptLinkTo);
			if (ctrl != null && ctrl != this) {
				//检查连线是否合法的
				if (App.theMainView.CheckNodeLink (this, ctrl)) {
					FlowBeeline line = new FlowBeeline ();
					//节点判断成功，可以进行连接
					if (line.InitLine (this, ctrl)) {
						App.theMainView.AddFlowItem (line);
					}
				}
			}
		}

		#endregion

		#region 界面鼠标事件(变化大小之刷新界面，双击事件定时器)

		//! 界面上双击事件的时间定时器
		private void DoubleClick_Timer(object sender, EventArgs e)
		{
			// The timer stops itself after one tick, so IsEnabled is true only in the 200 ms after
			// a first press.
			doubleClickTimer.Stop();
		}

		//!< 重绘事件
		private void Node_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.sNode.Width = this.Width;
			this.sNode.Height = this.Height;

			this.sNodeShadow.Width = this.Width;
			this.sNodeShadow.Height = this.Height;

			// The diamond and its shadow take their corner points from the new size, so links
			// meet the outline that is drawn, and the handle and label are centred again.
			foreach (Polygon pg in new Polygon[] { this.sNode, this.sNodeShadow }) {
				// Both polygons are cleared before refilling, otherwise the old corners would
				// remain and the outline would get eight points.
				pg.Points.Clear ();
				pg.Points.Add (new Point (Width / 2.0, 0.0));
				pg.Points.Add (new Point (Width, Height / 2.0));
				pg.Points.Add (new Point (Width / 2.0, Height));
				pg.Points.Add (new Point (0.0, Height / 2.0));
			}
			this.sNodeCenter.SetValue (Canvas.TopProperty, (this.Height - this.sNodeCenter.Height) / 2);
			this.sNodeCenter.SetValue (Canvas.LeftProperty, (this.Width - this.sNodeCenter.Width) / 2);
			this.txtLable.MaxWidth = this.Width;
			this.txtLable.SetValue(Canvas.TopProperty, (this.Height - this.txtLable.ActualHeight) / 2);
			this.txtLable.SetValue(Canvas.LeftProperty, (this.Width - this.txtLable.ActualWidth) / 2);

			//通知关联的对象，本对象已经改变
			App.theMainView.TryResize ();
			if (OnControlMove != null) {
				OnControlMove (this);
			}
		}

		//! 操作虚线的鼠标事件
		private void Center_OnMouseMove(object sender, MouseEventArgs e)
		{
			if (trackingMouseMove)
			{
				// The tracking line is created on the first move of a drag and then reused, being
				// hidden on release instead of removed.
				if (lineTracking == null)
				{
					lineTracking = new ArrowLine ();
					LayoutRoot.Children.Add (lineTracking);

					lineTracking.Background = new SolidColorBrush (Colors.Green);
					lineTracking.StrokeThickness = 3;
					DoubleCollection dash = new DoubleCollection ();
					dash.Add (1);
					lineTracking.StrokeDashArray = dash;
					// The node is raised above other items so the dashed line inside it draws over
					// them.
					this.SetValue (Canvas.ZIndexProperty, App.NextMaxIndex);
					lineTracking.SetValue (Canvas.ZIndexProperty, 10);
				}
				//绘制虚线
				if (lineTracking != null)
				{
					lineTracking.Visibility = Visibility.Visible;

					// The point is node-relative, so the line starts where the segment from the
					// centre crosses the diamond edge and ends at the cursor.
					Point pt = e.GetPosition(this);
					lineTracking.StartPoint = GetCrossPoint(pt);
					lineTracking.EndPoint = pt;
				}
			}
		}

		private void Center_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (trackingMouseMove)
			{
				e.Handled = true;
				trackingMouseMove = false;
				// Capture was taken on the handle at the press, so it is released from the handle.
				sNodeCenter.ReleaseMouseCapture();
				//绘制结束
				if (lineTracking != null)
				{
					// The release point is taken relative to the parent, unlike the node-relative
					// drawing points, and TryAddLink searches for the target with it.
					Point pt = e.GetPosition(this.Parent as UIElement);
					lineTracking.Visibility = Visibility.Collapsed;
					//准备加入对象
					TryAddLink (pt);
				}
				this.IsFocus = true;
			}
		}

		private void Center_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			System.Diagnostics.Debug.WriteLine ("Center_OnMouseLeftButtonDown");
			this.IsFocus = true;
			// A second press inside the timer window shows the double-click message and does not
			// start a link drag.
			if (doubleClickTimer.IsEnabled)
			{
				doubleClickTimer.Stop();
				System.Windows.MessageBox.Show("[节点] 双击处理");
			}
			else
			{
				doubleClickTimer.Start();
				trackingMouseMove = true;
				this.Cursor = Cursors.Hand;
				// Capturing the mouse keeps move and release events arriving even after the cursor
				// leaves the small handle.
				sNodeCenter.CaptureMouse();
			}
		}

		private void Node_OnMouseMove(object sender, MouseEventArgs e)
		{
			if (isMouseDown)
			{
				this.Cursor = Cursors.Hand;
				// Parent-relative cursor minus grab offset gives the new top-left; pressed at
				// (20,10) with the cursor at (300,200), the node moves to (280,190).
				Point pt = e.GetPosition(this.Parent as UIElement);
				MoveTo(pt.X - offsetPosition.X, pt.Y - offsetPosition.Y);

				//变化大小了
				App.theMainView.TryResize ();
				// Listeners are told after every move so attached items can follow the node.
				if (OnControlMove != null) {
					OnControlMove (this);
				}
			}
		}

		private void Node_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (isMouseDown)
			{
				e.Handled = true;
				isMouseDown = false;
				this.Cursor = Cursors.Arrow;
				// Capture is taken on sNode in every press, whichever shape was pressed, so it is
				// released there too.
				sNode.ReleaseMouseCapture();

				this.IsFocus = true;

				//界面上刷新一下
				App.theMainView.ShowGridLine(App.theMainView.IsGridLineShow);
			}
		}

		private void Node_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			System.Diagnostics.Debug.WriteLine ("Node_OnMouseLeftButtonDown");
			this.IsFocus = true;
			this.Cursor = Cursors.Hand;

			if (doubleClickTimer.IsEnabled)
			{
				doubleClickTimer.Stop();
				System.Windows.MessageBox.Show("[节点] 双击处理");
			}
			else
			{
				doubleClickTimer.Start();
				offsetPosition = e.GetPosition(this);
				isMouseDown = true;
				sNode.CaptureMouse();
			}
		}

		private void Node_OnMouseLeave(object sender, MouseEventArgs e)
		{
			// Fills are reset only when unfocused, so a focused node keeps its focus colour after
			// the cursor leaves.
			if (!IsFocus) {
				this.sNodeShadow.Fill = new SolidColorBrush (clrShardow);
				this.sNode.Fill = new SolidColorBrush (clrNormal);
			}
			this.Cursor = Cursors.Arrow;
			IsMouseOver = false;
		}

		private void Node_OnMouseEnter(object sender, MouseEventArgs e)
		{
			// Hover fill is skipped for a focused node so the focus colour stays visible.
			if (!IsFocus) {
				this.sNodeShadow.Fill = new SolidColorBrush (clrMouseOver);
				this.sNode.Fill = new SolidColorBrush (clrMouseOver);
			}
			this.Cursor = Cursors.Hand;
			IsMouseOver = true;
		}
		#endregion

		#region 追加公共处理

		//!< 改变流程节点的大小
		public override void ResizeTo(double dWidth, double dHeight)
		{
			base.ResizeTo(dWidth, dHeight);
			// The label is re-centred from the control's actual size after the base class resizes
			// it.
			txtLable.SetValue(Canvas.TopProperty, (this.ActualHeight - txtLable.ActualHeight) / 2);
			txtLable.SetValue(Canvas.LeftProperty, (this.ActualWidth - txtLable.ActualWidth) / 2);
		}

		//! 设置节点显示的文字
		public void SetContent(string strText,string strComment) {
			txtLable.Text = strText;
			// The comment is only stored; nothing here displays it.
			this.strComment = strComment;
		}

		#endregion

		//! 获取对象与线的交叉点(线的起始点必须为对象的中心点)
		public override Point GetCrossPoint(Point ptOuterPoint)
		{
			// Centre and polygon points are node-local, so ptOuterPoint must be node-local as
			// well, as in Center_OnMouseMove.
			Point ptInner = new Point (this.Width / 2.0, this.Height / 2.0);
			Point ptCross = Utility.GetLozengeCrossPoint (sNode.Points, ptInner, ptOuterPoint);

			return ptCross;
		}

		//设置节点获得焦点
		public override bool IsFocus {
			get {
				return m_isFocus;
			}
			set {
				m_isFocus = value;
				// Gaining focus fills both shapes with the focus colour, reports the node to the
				// main view and brings it to the front; losing focus restores normal fills even if
				// the cursor is still over it.
				if (m_isFocus){
					this.sNodeShadow.Fill = new SolidColorBrush (clrFocus);
					this.sNode.Fill = new SolidColorBrush (clrFocus);
					App.theMainView.SetFlowItemFocus (this);
					this.SetValue (Canvas.ZIndexProperty, App.NextMaxIndex);
				} else {
					this.sNode.Fill = new SolidColorBrush (clrNormal);
					this.sNodeShadow.Fill = new SolidColorBrush (clrShardow);
				}
			}
		}
	}
}
