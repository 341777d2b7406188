/*
 * Builds a rounded-rectangle workflow activity from four children of LayoutRoot: a blurred shadow
 * rectangle, a bordered body rectangle, a centered wrapping label and a small, nearly transparent
 * circle. Pressing the shadow, body or label starts a drag that moves the activity so the grabbed
 * spot stays under the pointer. Pressing the circle instead draws a dashed tracking arrow; on
 * release, the main view is asked to link this activity to the item under the pointer. Both press
 * paths share one 200 ms DispatcherTimer, so a second press inside that window counts as a
 * double-click. In preview mode only the hover handlers are attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Workflow.Silverlight.Controls;
using System.Windows.Media.Effects;

namespace WorkflowDesigner.Workflow.Item
{
    public partial class FlowNormal : WorkflowBase
    {

        /// <summary>
        /// Body rectangle; every drag captures the mouse on it, so later moves and the release
        /// reach its handlers even when the press began on the shadow or label.
        /// </summary>
        protected Rectangle sNode = null; //用于逻辑拖拽的小方块
        protected Rectangle sNodeShadow = null; //用于显示的小方块
        protected Ellipse sNodeCenter = null;  //用于给活动画连接线的一个小圆圈
        protected bool isMouseDown = false;  //鼠标是否按下
        /// <summary>
        /// Pointer position relative to this activity at press time. Grabbing at (30,20) and moving
        /// to (230,120) in the parent places the activity at (200,100).
        /// </summary>
        protected Point offsetPosition = new Point();  //鼠标按下时的初始位置

        protected TextBlock txtLable = null;

        /// <summary>
        /// Dashed arrow from the activity edge to the pointer while a link is being dragged. It is
        /// created on the first tracking move, collapsed on release and reused on later drags.
        /// </summary>
        protected ArrowLine lineTracking = null;
        /// <summary>
        /// True between a single press on the circle and its release; Center_OnMouseMove and
        /// Center_OnMouseLeftButtonUp act only while it is set.
        /// </summary>
        protected bool trackingMouseMove = false;

        /// <summary>
        /// Enabled for 200 ms after a single press; a press arriving while it is enabled is treated
        /// as a double-click.
        /// </summary>
        protected DispatcherTimer doubleClickTimer = null;

        protected string strComment = null;

        protected Color clrText = Colors.Black;
        protected Color clrFocus = Colors.Yellow;
        protected Color clrMouseOver = Color.FromArgb(255, 240, 240, 240);
        protected Color clrNormal = Colors.White;
        protected Color clrShardow = Color.FromArgb(255, 100, 100, 100);
        protected Color clrBorder = Colors.Green;

        /// <summary>
        /// When true, OnInit attaches only the enter and leave handlers, so the activity cannot be
        /// dragged, linked or double-clicked.
        /// </summary>
        bool isUsedForPreview = false;
        public FlowNormal()
        {
            InitializeComponent();
            this.OnInit();
        }
        /// <summary>
        /// The flag must be set before OnInit runs, because OnInit reads it to decide which
        /// handlers to attach.
        /// </summary>
        public FlowNormal(bool isPreview)
        {
            InitializeComponent();
            isUsedForPreview = isPreview;
            this.OnInit();
        }

        protected override void OnInit()
        {
            // This call must come first: it sets Width and Height from ItemType (100 x 66 for
            // Normal), and every shape below copies base.Width and base.Height.
            base.OnInit();
            doubleClickTimer = new DispatcherTimer();
            doubleClickTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            doubleClickTimer.Tick += new EventHandler(DoubleClick_Timer);

            #region 初始化基本的小方块

            sNode = new Rectangle();
            this.LayoutRoot.Children.Add(sNode);

            sNode.Stroke = new SolidColorBrush(clrBorder);
            sNode.RadiusX = 10;
            sNode.RadiusY = 10;

            sNode.StrokeThickness = 2;
            sNode.IsHitTestVisible = true;
            sNode.Width = base.Width;
            sNode.Height = base.Height;
            sNode.Fill = new SolidColorBrush(clrNormal);
            sNode.MouseEnter += new MouseEventHandler(Node_OnMouseEnter);
            sNode.MouseLeave += new MouseEventHandler(Node_OnMouseLeave);
            // The shadow, body and label share the same press, move and release handlers, so a
            // drag can start on any of them.
            if (isUsedForPreview == false)
            {
                sNode.MouseLeftButtonDown += new MouseButtonEventHandler(Node_OnMouseLeftButtonDown);
                sNode.MouseLeftButtonUp += new MouseButtonEventHandler(Node_OnMouseLeftButtonUp);
                sNode.MouseMove += new MouseEventHandler(Node_OnMouseMove);
            }

            sNodeShadow = new Rectangle();
            this.LayoutRoot.Children.Add(sNodeShadow);
            sNodeShadow.Stroke = null;

            sNodeShadow.RadiusX = 10;
            sNodeShadow.RadiusY = 10;
            // The shadow has the same size as the body and takes hits and starts drags too. It
            // sits below the body at ZIndex 1.
            sNodeShadow.IsHitTestVisible = true;
            sNodeShadow.Width = base.Width;
            sNodeShadow.Height = base.Height;
            BlurEffect blurEffect = new BlurEffect();
            blurEffect.Radius = Utility.dBlurEffectRadius;
            sNodeShadow.Effect = blurEffect;
            sNodeShadow.Fill = new SolidColorBrush(clrShardow);
            sNodeShadow.MouseEnter += new MouseEventHandler(Node_OnMouseEnter);
            sNodeShadow.MouseLeave += new MouseEventHandler(Node_OnMouseLeave);
            if (isUsedForPreview == false)
            {
                sNodeShadow.MouseLeftButtonDown += new MouseButtonEventHandler(Node_OnMouseLeftButtonDown);
                sNodeShadow.MouseLeftButtonUp += new MouseButtonEventHandler(Node_OnMouseLeftButtonUp);
                sNodeShadow.MouseMove += new MouseEventHandler(Node_OnMouseMove);
            }

            sNodeCenter = new Ellipse();
            this.LayoutRoot.Children.Add(sNodeCenter);
            sNodeCenter.Stroke = new SolidColorBrush(Colors.Black);
            sNodeCenter.StrokeThickness = 1;
            sNodeCenter.IsHitTestVisible = true;
            sNodeCenter.Width = 15;
            sNodeCenter.Height = 15;
            sNodeCenter.Fill = new SolidColorBrush(Colors.Black);
            // The circle stays hit-testable at opacity 0.1, so it can still be grabbed to start a
            // link.
            sNodeCenter.Opacity = 0.1;
            sNodeCenter.MouseEnter += new MouseEventHandler(Node_OnMouseEnter);
            sNodeCenter.MouseLeave += new MouseEventHandler(Node_OnMouseLeave);
            if (isUsedForPreview == false)
            {
                sNodeCenter.MouseLeftButtonDown += new MouseButtonEventHandler(Center_OnMouseLeftButtonDown);
                sNodeCenter.MouseLeftButtonUp += new MouseButtonEventHandler(Center_OnMouseLeftButtonUp);
                sNodeCenter.MouseMove += new MouseEventHandler(Center_OnMouseMove);

            }
            // Centers the 15 x 15 circle. For a 100 x 66 activity, Top = (66 - 15) / 2 = 25.5 and
            // Left = (100 - 15) / 2 = 42.5.
            sNodeCenter.SetValue(Canvas.TopProperty, (sNodeShadow.Height - sNodeCenter.Height) / 2);
            sNodeCenter.SetValue(Canvas.LeftProperty, (sNodeShadow.Width - sNodeCenter.Width) / 2);

            #endregion

            #region 初始化基本的文字大小

            txtLable = new TextBlock();

            // The label wraps at the activity width, so long names grow downward instead of
            // overflowing sideways.
            txtLable.MaxWidth = base.Width;

            txtLable.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtLable.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txtLable.TextAlignment = TextAlignment.Left;
            txtLable.TextWrapping = System.Windows.TextWrapping.Wrap;
            txtLable.FontSize = 12;
            txtLable.Foreground = new SolidColorBrush(clrText);
            txtLable.Text = "未命名的活动";

            this.LayoutRoot.Children.Add(txtLable);
            txtLable.MouseEnter += new MouseEventHandler(Node_OnMouseEnter);
            txtLable.MouseLeave += new MouseEventHandler(Node_OnMouseLeave);
            if (isUsedForPreview == false)
            {
                txtLable.MouseLeftButtonDown += new MouseButtonEventHandler(Node_OnMouseLeftButtonDown);
                txtLable.MouseLeftButtonUp += new MouseButtonEventHandler(Node_OnMouseLeftButtonUp);
                txtLable.MouseMove += new MouseEventHandler(Node_OnMouseMove);

            }
            // Centers the label from its current measured size; Node_SizeChanged and ResizeTo
            // repeat this when the size changes.
            txtLable.SetValue(Canvas.TopProperty, (this.Height - txtLable.ActualHeight) / 2);
            txtLable.SetValue(Canvas.LeftProperty, (this.Width - txtLable.ActualWidth) / 2);

            #endregion

            // Keeps the shapes, circle and label in step whenever Width or Height changes, for
            // example through Zoom or ResizeTo.
            this.SizeChanged += new SizeChangedEventHandler(Node_SizeChanged);

            //层次控制，目的是保证虽然文字在中间部位，仍然不影响活动的缩放操作
            sNodeShadow.SetValue(Canvas.ZIndexProperty, 1);
            sNode.SetValue(Canvas.ZIndexProperty, 2);
            txtLable.SetValue(Canvas.ZIndexProperty, 3);
            // The circle is topmost, so a press at the center hits it rather than the label or
            // body and starts a link instead of a drag.
            sNodeCenter.SetValue(Canvas.ZIndexProperty, 4);
        }

        

        #region override wrappers

        public override FlowItemType ItemType
        {
            get
            {
                // Returning Normal makes the base OnInit and RealSize use the 100 x 66 size from
                // GetRealSize.
                return FlowItemType.Normal;
            }
        }

        public override bool IsFocus
        {
            get
            {
                return m_isFocus;
            }
            set
            {
                // Setting true paints both rectangles in the focus color, reports this item to the
                // main view and raises it above other items. Setting false only restores the
                // normal colors.
                m_isFocus = value;
                if (m_isFocus)
                {
                    sNodeShadow.Fill = new SolidColorBrush(clrFocus);
                    sNode.Fill = new SolidColorBrush(clrFocus);
                    App.theMainView.SetFlowItemFocus(this);
                    this.SetValue(Canvas.ZIndexProperty, App.NextMaxIndex);
                }
                else
                {
                    sNode.Fill = new SolidColorBrush(clrNormal);
                    sNodeShadow.Fill = new SolidColorBrush(clrShardow);
                }
            }
        }

        public void SetContent(string strText, string strComment)
        {
            // Replaces the label text and keeps the comment in strComment.
            txtLable.Text = strText;
            this.strComment = strComment;
        }

        public override Point GetCrossPoint(Point ptOuterPoint)
        {
            // Works in this activity's own coordinates: the center is (Width/2, Height/2), and
            // ptOuterPoint must also be relative to the activity, as Center_OnMouseMove supplies
            // it. The result becomes the tracking arrow's start point.
            Point ptCenter = new Point(base.Width / 2, base.Height/2);
            Point crossPoint = Utility.GetRectangleCrossPoint(ptCenter, base.Width, base.Height, ptOuterPoint);
            return crossPoint;
        }
        #endregion


        /// <summary>
        /// 双击判断的计时结束时停止计时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoubleClick_Timer(object sender, EventArgs e)
        {
            // Ends the double-click window, so the next press starts a fresh drag or link.
            doubleClickTimer.Stop();
        }

        /// <summary>
        /// 重载属性，返回当前活动的中心点
        /// </summary>
        public override Point CenterPoint
        {
            get
            {
                // Unlike the base version, this is in parent-canvas coordinates. At Location
                // (200,100) with a 100 x 66 size it gives (250,133).
                Point ptLocation = Location;

                return new Point(ptLocation.X + base.Width / 2, ptLocation.Y + base.Height / 2);
            }
        }

        /// <summary>
        /// 用于实现两个活动间连线的功能
        /// </summary>
        /// <param name="ptLinkTo"></param>
        private void TryAddLink(Point ptLinkTo)
        {
            // ptLinkTo is in the parent's coordinates. Releasing over nothing, or back over this
            // activity, adds no link. Otherwise CheckNodeLink must approve the pair, and the
            // FlowBeeline is added only if InitLine succeeds.
            WorkflowBase objWorkflow = App.theMainView.FindItemByPoint(ptLinkTo);
            if (objWorkflow != null && objWorkflow != this)
            {
                if (App.theMainView.CheckNodeLink(this, objWorkflow))
                {
                    FlowBeeline objLine = new FlowBeeline();
                    if (objLine.InitLine(this, objWorkflow))
                    {
                        App.theMainView.AddFlowItem(objLine);
                    }
                }
            }
        }

        private void Node_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The rectangles take the new size first, because the centering below depends on it.
            this.sNode.Width = base.Width;
            this.sNode.Height = base.Height;
            this.sNodeShadow.Width = base.Width;
            this.sNodeShadow.Height = base.Height;
            // The link circle and the label's wrap width follow the new size.
            sNodeCenter.SetValue(Canvas.TopProperty, (base.Height - sNodeCenter.Height) / 2);
            sNodeCenter.SetValue(Canvas.LeftProperty, (base.Width - sNodeCenter.Width) / 2);
            txtLable.MaxWidth = base.Width;

            txtLable.SetValue(Canvas.TopProperty, (this.Height - txtLable.ActualHeight) / 2);
            txtLable.SetValue(Canvas.LeftProperty, (this.Width - txtLable.ActualWidth) / 2);
            

            // OnControlMove is raised even though Location is unchanged, because a size change
            // moves CenterPoint and the edge points.
            App.theMainView.TryResize();
            if (OnControlMove != null) OnControlMove(this);
        }

        private void Center_OnMouseMove(object sender, MouseEventArgs e)
        {
            // The circle captured the mouse on press, so moves keep arriving here even outside the
            // activity.
            if (trackingMouseMove)
            {   
                if (lineTracking == null)
                {
                    lineTracking = new ArrowLine();
                    this.LayoutRoot.Children.Add(lineTracking);
                    lineTracking.Background = new SolidColorBrush(Colors.Green);
                    lineTracking.StrokeThickness = 3;
                    DoubleCollection doubleColle = new DoubleCollection();
                    doubleColle.Add(1);
                    lineTracking.StrokeDashArray = doubleColle;

                    // Raising this activity above other items keeps the arrow, a child of
                    // LayoutRoot, drawn over them.
                    this.SetValue(Canvas.ZIndexProperty, App.NextMaxIndex);
                    lineTracking.SetValue(Canvas.ZIndexProperty, 10);
                }
                if (lineTracking != null)
                {
                    lineTracking.Visibility = System.Windows.Visibility.Visible;
                    // Both ends are relative to this control: the start is the edge point facing
                    // the pointer, and the end is the pointer itself.
                    Point ptMousePos = e.GetPosition(this);
                    lineTracking.StartPoint = GetCrossPoint(ptMousePos);
                    lineTracking.EndPoint = ptMousePos;
                }
            }
        }

        private void Center_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (trackingMouseMove)
            {
                // Marking the event handled keeps the release from bubbling further.
                e.Handled = true;
                trackingMouseMove = false;
                sNodeCenter.ReleaseMouseCapture();

                if (lineTracking != null)
                {
                    // The drop point is taken relative to the parent, while the arrow used
                    // coordinates relative to this control.
                    Point ptMousePos = e.GetPosition(this.Parent as UIElement);
                    lineTracking.Visibility = System.Windows.Visibility.Collapsed;
                    TryAddLink(ptMousePos);
                }
                this.IsFocus = true;
            }

        }

        /// <summary>
        /// A press while the timer is enabled, whether the earlier press was on the circle or the
        /// body, stops the timer, shows a message box and starts no link. Otherwise it starts the
        /// timer, enables tracking and captures the mouse on the circle.
        /// </summary>
        private void Center_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Center_OnMouseLeftButtonDown");
            this.IsFocus = true;

            if (doubleClickTimer.IsEnabled)
            {
                doubleClickTimer.Stop();
                MessageBox.Show("[节点] 双击处理");
            }
            else
            {
                doubleClickTimer.Start();
                trackingMouseMove = true;
                Cursor = Cursors.Hand;
                sNodeCenter.CaptureMouse();
            }
        }

        /// <summary>
        /// Acts only during a drag. MoveTo ignores a negative coordinate on each axis separately,
        /// so the activity stops at the canvas's left or top edge while the other axis keeps
        /// following the pointer.
        /// </summary>
        private void Node_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseDown)
            {
                Cursor = Cursors.Hand;
                Point pos = e.GetPosition(this.Parent as UIElement);
                this.MoveTo(pos.X - offsetPosition.X, pos.Y - offsetPosition.Y);
                // The main view is asked to resize, so a drag toward the right or bottom can
                // extend the canvas.
                App.theMainView.TryResize();

                if (OnControlMove != null)
                {
                    OnControlMove(this);
                }

            }
        }

        /// <summary>
        /// Ends a drag: it releases the capture taken on sNode, refocuses, and calls ShowGridLine
        /// with the main view's current IsGridLineShow value.
        /// </summary>
        private void Node_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isMouseDown)
            {
                e.Handled = true;
                isMouseDown = false;
                Cursor = Cursors.Arrow;
                sNode.ReleaseMouseCapture();
                this.IsFocus = true; 
                App.theMainView.ShowGridLine(App.theMainView.IsGridLineShow);
            }
        }

        /// <summary>
        /// Uses the same double-click rule as the circle. A first press records the grab offset and
        /// captures the mouse on sNode, whichever child was pressed.
        /// </summary>
        private void Node_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Node_OnMouseLeftButtonDown");
            this.IsFocus = true;

            this.Cursor = Cursors.Hand;
            if (doubleClickTimer.IsEnabled)
            {
                doubleClickTimer.Stop();
                MessageBox.Show("[节点] 双击处理");
            }
            else
            {
                doubleClickTimer.Start();
                offsetPosition = e.GetPosition(this);
                isMouseDown = true;
                sNode.CaptureMouse();
            }

        }

        /// <summary>
        /// Colors are restored only when the activity is not focused, so the focus color survives
        /// hovering.
        /// </summary>
        private void Node_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!IsFocus)
            {
                sNodeShadow.Fill = new SolidColorBrush(clrShardow);
                sNode.Fill = new SolidColorBrush(clrNormal);

            }

            Cursor = Cursors.Arrow;
            this.IsMouseOver = false;
        }

        private void Node_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (!IsFocus)
            {
                // On hover, both the shadow and the body take the light hover color.
                sNodeShadow.Fill = new SolidColorBrush(clrMouseOver);
                sNode.Fill = new SolidColorBrush(clrMouseOver);

            }
            Cursor = Cursors.Hand;
            this.IsMouseOver = true;
        }


        /// <summary>
        /// After the base sets Width and Height, the label is re-centered using ActualWidth and
        /// ActualHeight, whereas Node_SizeChanged uses Width and Height.
        /// </summary>
        public override void ResizeTo(double dWidth, double dHeight)
        {
            base.ResizeTo(dWidth, dHeight);
            txtLable.SetValue(Canvas.TopProperty, (this.ActualHeight - txtLable.ActualHeight) / 2);
            txtLable.SetValue(Canvas.LeftProperty, (this.ActualWidth - txtLable.ActualWidth) / 2);
        }
    }
}
