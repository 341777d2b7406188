/*
 * Draws the end node of a workflow diagram as a round control made of a blurred shadow, a bordered
 * white outer ellipse, a smaller coloured inner ellipse and a centred text label, all stacked on
 * LayoutRoot. OnInit builds these shapes and wires each of them to the same mouse handlers, so
 * hovering, pressing, dragging and releasing act the same whichever layer the pointer hits. A
 * press focuses the node and starts a drag that MoveTo follows until the button is released. A
 * second press inside a short timer window counts as a double click instead. Size changes keep the
 * control square and re-lay the shapes, and GetCrossPoint treats the node as a circle so
 * connecting lines stop at its edge.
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
using System.Windows.Threading;
using WorkflowDesigner.Workflow;

namespace WorkflowDesigner.Workflow.Item
{
	public partial class FlowEnd : WorkflowBase
	{
		protected Ellipse sNodeInner = null;
		protected Ellipse sNodeOutter = null;
		protected Ellipse sNodeShadow = null;
		/// <summary>
		/// True only between a press that starts a drag and the matching release; MouseMove does
		/// nothing while it is false.
		/// </summary>
		protected bool isMouseDown = false;
		/// <summary>
		/// Point inside this control where the press happened, subtracted during a drag so that the
		/// grabbed spot stays under the cursor.
		/// </summary>
		protected Point offsetPosition = new Point();

		protected TextBlock txtLable = null;
		/// <summary>
		/// Running while a second press still counts as a double click; its Tick stops it, which
		/// closes that window.
		/// </summary>
		protected DispatcherTimer doubleClickTimer = null;

		protected string strComment = null;

		// 颜色分别为焦点、文本、节点上放、节点正常、阴影、外边框颜色
		protected Color clrText = Colors.Black;
		protected Color clrFocus = Colors.Yellow;
		protected Color clrMouseOver = Color.FromArgb(255, 200, 200, 200);
		protected Color clrNormal = Colors.Red;
		protected Color clrShardow = Color.FromArgb(255, 100, 100, 100);
		protected Color clrBorder = Colors.Black;

		/// <summary>
        /// 是否用作流程预览图
        /// </summary>
        private bool isUsedForPreview = false;

		/// <summary>
		/// The editor form of the node: all drag and click handlers are wired because
		/// isUsedForPreview stays false.
		/// </summary>
		public FlowEnd()
		{
			this.InitializeComponent();

			OnInit();
		}

		/// <summary>
        /// 初始化流作为预览图
        /// </summary>
        /// <param name="isPreview"></param>
		public FlowEnd(bool isPreview)
		{
			this.InitializeComponent();
            // This has to be set before OnInit, which reads it when wiring the handlers.
            isUsedForPreview = isPreview;

			OnInit();
		}

		/// <summary>
		/// Must run after InitializeComponent, since it adds children to LayoutRoot, and it reads
		/// base.Width and base.Height to size every shape.
		/// </summary>
		protected override void OnInit()
		{
			base.OnInit();
			doubleClickTimer = new DispatcherTimer();
			// 200 ms window: a second press within this time of the first is treated as a double
			// click.
			doubleClickTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
			doubleClickTimer.Tick += new EventHandler(DoubleClick_Timer);

			sNodeInner = new Ellipse();
			LayoutRoot.Children.Add(sNodeInner);

			sNodeInner.Stroke = null;
			sNodeInner.IsHitTestVisible = true;
			// The inner ellipse is 6 smaller and offset by 3, leaving a 3-pixel white ring of the
			// outer ellipse visible; for a 50×50 node it is 44×44 at (3,3).
			sNodeInner.Width = base.Width - 6;
			sNodeInner.Height = base.Height - 6;
			sNodeInner.SetValue(Canvas.TopProperty, 3.0);
			sNodeInner.SetValue(Canvas.LeftProperty, 3.0);
            sNodeInner.Fill = new SolidColorBrush(clrNormal);
            sNodeInner.MouseEnter += new MouseEventHandler(Node_OnMouseEnter);
			sNodeInner.MouseLeave += new MouseEventHandler(Node_OnMouseLeave);
			// Preview nodes get hover colouring only, so they cannot be pressed, dragged or double
			// clicked.
			if (!isUsedForPreview)
			{
                sNodeInner.MouseLeftButtonDown += new MouseButtonEventHandler(Node_OnMouseLeftButtonDown);
                sNodeInner.MouseLeftButtonUp += new MouseButtonEventHandler(Node_OnMouseLeftButtonUp);
                sNodeInner.MouseMove += new MouseEventHandler(Node_OnMouseMove);
			}

			sNodeOutter = new Ellipse();
			LayoutRoot.Children.Add(sNodeOutter);

			sNodeOutter.Stroke = new SolidColorBrush(clrBorder);
			sNodeOutter.StrokeThickness = 1;
			sNodeOutter.IsHitTestVisible = true;
			sNodeOutter.Width = base.Width;
			sNodeOutter.Height = base.Height;
            sNodeOutter.Fill = new SolidColorBrush(Colors.White);
            sNodeOutter.MouseEnter += new MouseEventHandler(Node_OnMouseEnter);
            sNodeOutter.MouseLeave += new MouseEventHandler(Node_OnMouseLeave);
			if (!isUsedForPreview)
			{
                sNodeOutter.MouseLeftButtonDown += new MouseButtonEventHandler(Node_OnMouseLeftButtonDown);
                sNodeOutter.MouseLeftButtonUp += new MouseButtonEventHandler(Node_OnMouseLeftButtonUp);
                sNodeOutter.MouseMove += new MouseEventHandler(Node_OnMouseMove);
			}

			sNodeShadow = new Ellipse();
			LayoutRoot.Children.Add(sNodeShadow);

			sNodeShadow.Stroke = null;
			sNodeShadow.IsHitTestVisible = true;
			// Same size as the outer ellipse; the blur spreads it past the outer edge, which gives
			// the shadow look.
			sNodeShadow.Width = base.Width;
			sNodeShadow.Height = base.Height;
			BlurEffect blurEffect = new BlurEffect();
			blurEffect.Radius = Utility.dBlurEffectRadius;
			sNodeShadow.Effect = blurEffect;
			sNodeShadow.Fill = new SolidColorBrush(clrShardow);
			sNodeShadow.MouseEnter += new MouseEventHandler(Node_OnMouseEnter);
			sNodeShadow.MouseLeave += new MouseEventHandler(Node_OnMouseLeave);
			if (!isUsedForPreview)
			{
				sNodeShadow.MouseLeftButtonDown += new MouseButtonEventHandler(Node_OnMouseLeftButtonDown);
				sNodeShadow.MouseLeftButtonUp += new MouseButtonEventHandler(Node_OnMouseLeftButtonUp);
				sNodeShadow.MouseMove += new MouseEventHandler(Node_OnMouseMove);
			}

			txtLable = new TextBlock();
			txtLable.MaxWidth = base.Width;
			txtLable.VerticalAlignment = VerticalAlignment.Center;
			txtLable.HorizontalAlignment = HorizontalAlignment.Center;
			txtLable.TextAlignment = TextAlignment.Center;
			txtLable.TextWrapping = TextWrapping.Wrap;
			txtLable.FontSize = 12;
            txtLable.Foreground = new SolidColorBrush(clrText);
            txtLable.Text = "归档";
            LayoutRoot.Children.Add(txtLable);
			txtLable.MouseEnter += new MouseEventHandler(Node_OnMouseEnter);
			txtLable.MouseLeave += new MouseEventHandler(Node_OnMouseLeave);
			if (!isUsedForPreview)
			{
				txtLable.MouseLeftButtonDown += new MouseButtonEventHandler(Node_OnMouseLeftButtonDown);
				txtLable.MouseLeftButtonUp += new MouseButtonEventHandler(Node_OnMouseLeftButtonUp);
				txtLable.MouseMove += new MouseEventHandler(Node_OnMouseMove);
			}

			// 设置文本内容在节点内垂直且水平剧中
			txtLable.SetValue(Canvas.TopProperty,
														(base.Height - txtLable.ActualHeight) / 2);
			txtLable.SetValue(Canvas.LeftProperty,
														(base.Width - txtLable.ActualWidth) / 2);

			base.SizeChanged += new SizeChangedEventHandler(Node_SizeChanged);

			// Fixed stacking from back to front: shadow, outer ring, inner fill, then the label on
			// top so the text is never covered.
			sNodeShadow.SetValue(Canvas.ZIndexProperty, 1);
			sNodeOutter.SetValue(Canvas.ZIndexProperty, 2);
			sNodeInner.SetValue(Canvas.ZIndexProperty, 3);
			txtLable.SetValue(Canvas.ZIndexProperty, 4);
		}

		/// <summary>
		///  UserControl的大小发生变化的处理操作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Node_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// A non-square size is first squared to the larger side, so 40×60 becomes 60×60. The
			// shapes are only re-laid on the size change that follows, when width and height
			// match.
			if (base.Width != base.Height)
			{
				double width = Math.Max(base.Height, base.Width);
				base.Height = base.Width = width;
				return;
			}

			sNodeOutter.Width = base.Width;
			sNodeOutter.Height = base.Height;

			sNodeInner.Width = base.Width - 6;
			sNodeInner.Height = base.Height - 6;
			sNodeInner.SetValue(Canvas.TopProperty, 3.0);
			sNodeInner.SetValue(Canvas.LeftProperty, 3.0);

			sNodeShadow.Width = base.Width;
			sNodeShadow.Height = base.Height;
			txtLable.MaxWidth = base.Width;

			// 设置文本内容在节点内垂直且水平剧中
			txtLable.SetValue(Canvas.TopProperty,
														(base.Height - txtLable.ActualHeight) / 2);
			txtLable.SetValue(Canvas.LeftProperty,
														(base.Width - txtLable.ActualWidth) / 2);

			// After resizing, the main view may need to grow, and listeners such as attached lines
			// are told the node changed through OnControlMove.
			App.theMainView.TryResize();
			// 触发移动事件
			if (this.OnControlMove != null)
			{
				this.OnControlMove(this);
			}
		}

		/// <summary>
		/// 获取或设置节点焦点
		/// </summary>
		public override bool IsFocus
		{
			get
			{
				return m_isFocus;
			}

			set
			{
				// Focus paints both shadow and inner fill in the focus colour, tells the main view
				// this item is focused and lifts the node above other items via App.NextMaxIndex.
				// Losing focus restores the normal and shadow colours.
				m_isFocus = value;
				if (m_isFocus)
				{
                    sNodeShadow.Fill = new SolidColorBrush(clrFocus);
                    sNodeInner.Fill = new SolidColorBrush(clrFocus);
					App.theMainView.SetFlowItemFocus(this);

					base.SetValue(System.Windows.Controls.Canvas.ZIndexProperty, App.NextMaxIndex);
				}
				else
				{
					sNodeInner.Fill = new SolidColorBrush(clrNormal);
					sNodeShadow.Fill = new SolidColorBrush(clrShardow);
				}
			}
		}
		/// <summary>
		/// 双击计时器时间到
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DoubleClick_Timer(Object sender, EventArgs e)
		{
			doubleClickTimer.Stop();
		}

		/// <summary>
		/// 鼠标移动事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Node_OnMouseMove(Object sender, MouseEventArgs e)
		{
			// The new top-left is the cursor position in the parent minus the grab offset. For
			// example, a press at (10,15) inside the node and the cursor at (200,100) in the
			// parent give MoveTo(190,85).
			if (isMouseDown)
			{
				this.Cursor = Cursors.Hand;
				Point ptNow = e.GetPosition((UIElement)this.Parent);
				MoveTo(ptNow.X - offsetPosition.X, ptNow.Y - offsetPosition.Y);
				App.theMainView.TryResize();

				// 触发移动事件
				if (this.OnControlMove != null)
				{
					this.OnControlMove(this);
				}
			}
		}

		/// <summary>
		/// 鼠标左键弹起事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Node_OnMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
		{
			if (isMouseDown)
			{
				e.Handled = true;
				isMouseDown = false;
				this.Cursor = Cursors.Arrow;
				// Capture is always taken and released on the outer ellipse, whichever shape was
				// pressed, so moves keep arriving even when the cursor leaves the node during a
				// fast drag.
				sNodeOutter.ReleaseMouseCapture();
				IsFocus = true;

				// Called with the current grid setting, so the grid is redrawn in its existing
				// state after a drag ends.
				App.theMainView.ShowGridLine(App.theMainView.IsGridLineShow);
			}
		}

		/// <summary>
		/// 鼠标左键按下事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Node_OnMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
		{
			System.Diagnostics.Debug.WriteLine("Node_OnMouseLeftButtonDown");

			IsFocus = true;

			this.Cursor = Cursors.Hand;
			// While the timer from the previous press is still running, this press becomes a
			// double click and shows a message box. No drag starts, so the release that follows is
			// ignored because isMouseDown is false.
			if (doubleClickTimer.IsEnabled)
			{
				doubleClickTimer.Stop();
				MessageBox.Show("[节点] 双击处理");
			}
			else
			{
				doubleClickTimer.Start();
				isMouseDown = true;
				offsetPosition = e.GetPosition(this);
				sNodeOutter.CaptureMouse();
			}
		}

		/// <summary>
		/// 鼠标离开事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Node_OnMouseLeave(Object sender, MouseEventArgs e)
		{
			// Hover colours are only applied or cleared when the node is not focused, so the focus
			// highlight survives the pointer entering and leaving.
			if (!IsFocus)
			{
				sNodeShadow.Fill = new SolidColorBrush(clrShardow);
				sNodeInner.Fill = new SolidColorBrush(clrNormal);
			}
			this.Cursor = Cursors.Arrow;
			IsMouseOver = false;
		}

		/// <summary>
		/// 鼠标进入事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Node_OnMouseEnter(Object sender, MouseEventArgs e)
		{
			if (!IsFocus)
			{
				sNodeShadow.Fill = new SolidColorBrush(clrMouseOver);
				sNodeInner.Fill = new SolidColorBrush(clrMouseOver);
			}

			this.Cursor = Cursors.Hand;
			IsMouseOver = true;
		}

		public override FlowItemType ItemType
		{
			get
			{
				return FlowItemType.End;
			}
		}

		/// <summary>
		/// [改写]获取外点指向本点直线与本图形交点位置
		/// </summary>
		/// <param name="ptOuterPoint">外点</param>
		/// <returns></returns>
		public override Point GetCrossPoint(Point ptOuterPoint)
		{
			// Squares the control first, the same way as Node_SizeChanged, so that half the width
			// is a valid radius for the circle.
			if (base.Width != base.Height)
			{
				double width = Math.Max(base.Height, base.Width);
				base.Height = base.Width = width;
			}

			// The centre here is in the control's own coordinates, unlike CenterPoint, which adds
			// Location to place it in the parent.
			Point ptCenter = new Point(base.Width / 2, base.Height / 2);
			Point ptIntersection = Utility.GetRoundCrossPoint(ptCenter, base.Width / 2, ptOuterPoint);

			return ptIntersection;
		}

		/// <summary>
		/// 节点自身中心点
		/// </summary>
		public override Point CenterPoint
		{
			get
			{
				Point ptNodeLocation = this.Location;
				// The centre is Location plus half the size; a node at (100,40) that is 50 wide
				// gives (125,65).
				return new Point(ptNodeLocation.X + base.Width / 2, ptNodeLocation.Y + base.Height / 2);
			}
		}
	}
}
