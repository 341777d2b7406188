/*
 * Draws a round start node for the workflow canvas from four ellipses and a centred caption. It
 * handles hover highlighting, focus colours, dragging, double-click detection and drawing links to
 * other nodes. Pressing the body captures the mouse on the outer ellipse and moves the node with
 * MoveTo, raising OnControlMove. Pressing the small centre circle instead draws a dashed tracking
 * line; on release it asks App.theMainView for the item under the pointer and adds a FlowBeeline
 * to it. A 200 ms DispatcherTimer turns a second press inside that window into a double-click.
 * Node_SizeChanged keeps the node square and lays out every part again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Workflow.Silverlight.Controls;
using System.Diagnostics;
using System.Windows.Threading;

namespace WorkflowDesigner.Workflow.Item
{
    public partial class FlowStart : WorkflowBase
    {
        /// <summary>
        /// The layers are ordered by ZIndex at the end of OnInit: shadow 1, outer 2, inner 3,
        /// caption 4, centre 5. The centre is topmost, so a press on it reaches the link-drawing
        /// handlers rather than the drag handlers.
        /// </summary>
        protected Ellipse sNodeInner = null;
        protected Ellipse sNodeOutter = null;
        protected Ellipse sNodeShadow = null;
        protected Ellipse sNodeCenter = null;

        /// <summary>
        /// Drag state: set by a body press and cleared on release. offsetPosition is the press
        /// point relative to the node, so the node keeps that grip while it moves.
        /// </summary>
        protected bool isMouseDown = false;
        protected Point offsetPosition = new Point();
        protected TextBlock txtLable = null;
        /// <summary>
        /// lineTracking is created on the first link-drag move and then only hidden and shown
        /// again. trackingMouseMove is true from a centre press until its release.
        /// </summary>
        protected ArrowLine lineTracking = null;
        protected bool trackingMouseMove = false;
        /// <summary>
        /// While this timer is running, which lasts 200 ms after a first press, the next press
        /// counts as a double-click.
        /// </summary>
        protected DispatcherTimer doubleClickTimer = null;

        protected string strComment = null;

        /// <summary>
        /// Hover uses clrMouseOver only while the node is unfocused. Focus paints both the shadow
        /// and the inner fill with clrFocus. clrNormal and clrShardow bring the normal look back.
        /// </summary>
        protected Color clrText = Colors.Black;
        protected Color clrFocus = Colors.Yellow;
        protected Color clrMouseOver = Color.FromArgb(255, 200, 200, 200);
        protected Color clrNormal = Color.FromArgb(255, 120, 190, 50);
        protected Color clrShardow = Color.FromArgb(255, 100, 100, 100);
        protected Color clrBorder = Colors.Black;
        /// <summary>
        /// OnInit reads this flag, so the constructor must set it before calling OnInit; the
        /// parameterless constructor leaves it false, which wires every handler.
        /// </summary>
        private bool isUsedForPreview = false;

        public FlowStart()
        {
            this.InitializeComponent();
            this.OnInit();
        }

        /// <summary>
        /// Palette instance when isPreview is true: only hover highlighting is wired.
        /// </summary>
        public FlowStart(bool isPreview)
        {
            this.InitializeComponent();
            this.isUsedForPreview = isPreview;
            this.OnInit();
        }

        protected override void OnInit()
        {
            base.OnInit();
            doubleClickTimer = new DispatcherTimer();
            // The 200 ms window; DoubleClick_Timer stops the timer on its first tick, so the
            // window closes after one interval.
            doubleClickTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            doubleClickTimer.Tick += new EventHandler(DoubleClick_Timer);

            sNodeInner = new Ellipse();
            LayoutRoot.Children.Add(sNodeInner);
            sNodeInner.Stroke = null;
            sNodeInner.IsHitTestVisible = true;
            // The inner ellipse is inset by 3 on every side. At a width of 50 it is 44 wide and
            // placed at (3,3), leaving a 3-pixel ring of the white outer ellipse visible.
            sNodeInner.Width = Width - 6;
            sNodeInner.Height = Height - 6;
            sNodeInner.SetValue(Canvas.TopProperty, 3.0);
            sNodeInner.SetValue(Canvas.LeftProperty, 3.0);
            sNodeInner.Fill = new SolidColorBrush(clrNormal);
            sNodeInner.MouseEnter += new MouseEventHandler(this.Node_OnMouseEnter);
            sNodeInner.MouseLeave += new MouseEventHandler(this.Node_OnMouseLeave);
            // Only non-preview nodes react to presses and moves, so palette copies can be hovered
            // but not dragged or linked.
            if (!isUsedForPreview)
            {
                sNodeInner.MouseLeftButtonDown += new MouseButtonEventHandler(this.Node_OnMouseLeftButtonDown);
                sNodeInner.MouseLeftButtonUp += new MouseButtonEventHandler(this.Node_OnMouseLeftButtonUp);
                sNodeInner.MouseMove += new MouseEventHandler(this.Node_OnMouseMove);
            }

            sNodeOutter = new Ellipse();
            LayoutRoot.Children.Add(sNodeOutter);
            sNodeOutter.Stroke = new SolidColorBrush(clrBorder);
            sNodeOutter.StrokeThickness = 1;
            sNodeOutter.IsHitTestVisible = true;
            sNodeOutter.Width = Width;
            sNodeOutter.Height = Height;
            sNodeOutter.Fill = new SolidColorBrush(Colors.White);
            sNodeOutter.MouseEnter += new MouseEventHandler(this.Node_OnMouseEnter);
            sNodeOutter.MouseLeave += new MouseEventHandler(this.Node_OnMouseLeave);
            if (!isUsedForPreview)
            {
                sNodeOutter.MouseLeftButtonDown += new MouseButtonEventHandler(this.Node_OnMouseLeftButtonDown);
                sNodeOutter.MouseLeftButtonUp += new MouseButtonEventHandler(this.Node_OnMouseLeftButtonUp);
                sNodeOutter.MouseMove += new MouseEventHandler(this.Node_OnMouseMove);
            }

            sNodeCenter = new Ellipse();
            LayoutRoot.Children.Add(sNodeCenter);
            sNodeCenter.Stroke = new SolidColorBrush(Colors.Black);
            sNodeCenter.StrokeThickness = 1;
            sNodeCenter.IsHitTestVisible = true;
            sNodeCenter.Width = 15;
            sNodeCenter.Height = 15;
            sNodeCenter.Fill = new SolidColorBrush(Colors.Black);
            // The centre is a faint 15x15 dot. Its press, release and move handlers are the
            // Center_ ones, which start a link instead of a drag.
            sNodeCenter.Opacity = 0.1;
            sNodeCenter.MouseEnter += new MouseEventHandler(this.Node_OnMouseEnter);
            sNodeCenter.MouseLeave += new MouseEventHandler(this.Node_OnMouseLeave);
            if (!isUsedForPreview)
            {
                sNodeCenter.MouseLeftButtonDown += new MouseButtonEventHandler(this.Center_OnMouseLeftButtonDown);
                sNodeCenter.MouseLeftButtonUp += new MouseButtonEventHandler(this.Center_OnMouseLeftButtonUp);
                sNodeCenter.MouseMove += new MouseEventHandler(this.Center_OnMouseMove);
            }
            // Centres the dot: with a width of 50 it sits at (50-15)/2 = 17.5 on both axes.
            sNodeCenter.SetValue(Canvas.TopProperty, (Height - sNodeCenter.Height) / 2);
            sNodeCenter.SetValue(Canvas.LeftProperty, (Width - sNodeCenter.Width) / 2);
            

            sNodeShadow = new Ellipse();
            LayoutRoot.Children.Add(sNodeShadow);
            sNodeShadow.Stroke = null;
            sNodeShadow.IsHitTestVisible = true;
            // The shadow is the same size as the outer ellipse but sits lowest in the stack, so
            // only its blurred edge shows around the outline.
            sNodeShadow.Width = Width;
            sNodeShadow.Height = Height;
            // 当形状需要模糊时
            BlurEffect myBlurEffect = new BlurEffect();
            myBlurEffect.Radius = Utility.dBlurEffectRadius;
            sNodeShadow.Effect = myBlurEffect;
            sNodeShadow.Fill = new SolidColorBrush(clrShardow);
            sNodeShadow.MouseEnter += new MouseEventHandler(this.Node_OnMouseEnter);
            sNodeShadow.MouseLeave += new MouseEventHandler(this.Node_OnMouseLeave);
            if (!isUsedForPreview)
            {
                sNodeShadow.MouseLeftButtonDown += new MouseButtonEventHandler(this.Node_OnMouseLeftButtonDown);
                sNodeShadow.MouseLeftButtonUp += new MouseButtonEventHandler(this.Node_OnMouseLeftButtonUp);
                sNodeShadow.MouseMove += new MouseEventHandler(this.Node_OnMouseMove);
            }

            txtLable = new TextBlock();
            txtLable.MaxWidth = Width;
            txtLable.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtLable.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txtLable.TextAlignment = System.Windows.TextAlignment.Center;
            txtLable.TextWrapping = System.Windows.TextWrapping.Wrap;
            txtLable.FontSize = 12;
            txtLable.Foreground = new SolidColorBrush( clrText);
            txtLable.Text = "申请";
            LayoutRoot.Children.Add(txtLable);
            txtLable.MouseEnter += new MouseEventHandler(this.Node_OnMouseEnter);
            txtLable.MouseLeave += new MouseEventHandler(this.Node_OnMouseLeave);
            if (!isUsedForPreview)
            {
                txtLable.MouseLeftButtonDown += new MouseButtonEventHandler(this.Node_OnMouseLeftButtonDown);
                txtLable.MouseLeftButtonUp += new MouseButtonEventHandler(this.Node_OnMouseLeftButtonUp);
                txtLable.MouseMove += new MouseEventHandler(this.Node_OnMouseMove);
            }
            // This runs right after the caption is added and before any layout pass, so
            // ActualWidth and ActualHeight can still be 0 here; Node_SizeChanged recomputes the
            // position.
            txtLable.SetValue(Canvas.TopProperty, (Height - txtLable.ActualHeight) / 2);
            txtLable.SetValue(Canvas.LeftProperty, (Width - txtLable.ActualWidth) / 2);

            this.SizeChanged += new SizeChangedEventHandler(this.Node_SizeChanged);

            // These ZIndex values only order the parts inside LayoutRoot. The node's own ZIndex
            // among canvas items is raised separately through App.NextMaxIndex.
            sNodeShadow.SetValue(Canvas.ZIndexProperty, 1);
            sNodeOutter.SetValue(Canvas.ZIndexProperty, 2);
            sNodeInner.SetValue(Canvas.ZIndexProperty, 3);
            txtLable.SetValue(Canvas.ZIndexProperty, 4);
            sNodeCenter.SetValue(Canvas.ZIndexProperty, 5);
        }
        /// <summary>
        /// Takes a point in the parent's coordinates. It adds a line only when there is an item at
        /// that point, the item is not this node, CheckNodeLink allows the pair, and InitLine
        /// succeeds; in any other case nothing changes.
        /// </summary>
        private void TryAddLink(Point ptLinkTo)
        {
            WorkflowBase workflowItem = App.theMainView.FindItemByPoint(ptLinkTo);
            if (workflowItem != null && workflowItem != this)
            {
                if (App.theMainView.CheckNodeLink(this, workflowItem))
                {
                    FlowBeeline workflowLine = new FlowBeeline();
                    if (workflowLine.InitLine(this, workflowItem))
                    {
                        App.theMainView.AddFlowItem(workflowLine);
                    }
                }
            }
        }

        /// <summary>
        /// Does anything only after a centre press. The first move builds a green line dashed with
        /// the pattern [1], raises the node to App.NextMaxIndex, and gives the line ZIndex 10 so it
        /// draws over the node's parts, which top out at 5. The line runs from the circle's edge
        /// toward the pointer to the pointer itself, both in node-local coordinates.
        /// </summary>
        private void Center_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (trackingMouseMove == true)
            {
                if (lineTracking == null)
                {
                    lineTracking = new ArrowLine();
                    LayoutRoot.Children.Add(lineTracking);
                    lineTracking.Background = new SolidColorBrush(Colors.Green);
                    lineTracking.StrokeThickness = 3;
                    DoubleCollection arrayDash = new DoubleCollection();
                    arrayDash.Add(1);
                    lineTracking.StrokeDashArray = arrayDash;
                    this.SetValue(Canvas.ZIndexProperty, App.NextMaxIndex);
                    lineTracking.SetValue(Canvas.ZIndexProperty, 10);
                }

                if (lineTracking != null)
                {
                    lineTracking.Visibility = Visibility.Visible;
                    Point ptOuter = e.GetPosition(this);
                    lineTracking.StartPoint = GetCrossPoint(ptOuter);
                    lineTracking.EndPoint = ptOuter;
                }
            }
        }

        /// <summary>
        /// Ends a link drag. The line is hidden rather than removed so the next drag can reuse it.
        /// The drop point is re-read relative to Parent, because TryAddLink looks items up in the
        /// parent's coordinates and not the node-local ones used for drawing.
        /// </summary>
        private void Center_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (trackingMouseMove == true)
            {
                e.Handled = true;
                trackingMouseMove = false;
                sNodeCenter.ReleaseMouseCapture();

                if (lineTracking != null)
                {
                    Point ptPos = e.GetPosition((UIElement)this.Parent);
                    lineTracking.Visibility = Visibility.Collapsed;
                    TryAddLink(ptPos);
                }

                IsFocus = true;
            }
        }

        /// <summary>
        /// A second press inside the timer window shows the double-click message and starts no
        /// link. A first press starts the window and begins tracking. It captures the mouse on the
        /// centre, so moves and the release reach the Center_ handlers even outside the dot.
        /// </summary>
        private void Center_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Debug.WriteLine("Center_OnMouseLeftButtonDown");
            IsFocus = true;
            if (doubleClickTimer.IsEnabled)
            {
                doubleClickTimer.Stop();
                MessageBox.Show("[节点] 双击处理");
            }
            else
            {
                doubleClickTimer.Start();
                trackingMouseMove = true;
                this.Cursor = Cursors.Hand;
                sNodeCenter.CaptureMouse();
            }
        }

        /// <summary>
        /// A non-square size is corrected to the larger side, so 60x40 becomes 60x60. That change
        /// causes another size change, which takes the else branch and resizes and re-centres every
        /// part. The else branch then asks the main view to resize and raises OnControlMove.
        /// </summary>
        private void Node_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Width != Height)
            {
                double len = Math.Max(Height, Width);
                Width = Height = len;
            }
            else
            {
                sNodeOutter.Width = Width;
                sNodeOutter.Height = Height;
                sNodeInner.Width = Width - 6;
                sNodeInner.Height = Height - 6;
                sNodeInner.SetValue(Canvas.TopProperty, 3.0);
                sNodeInner.SetValue(Canvas.LeftProperty, 3.0);
                sNodeShadow.Width = Width;
                sNodeShadow.Height = Height;
                sNodeCenter.SetValue(Canvas.TopProperty, (Height - sNodeCenter.Height) / 2);
                sNodeCenter.SetValue(Canvas.LeftProperty, (Width - sNodeCenter.Width) / 2);
                txtLable.MaxWidth = Width;
                txtLable.SetValue(Canvas.TopProperty, (Height - txtLable.ActualHeight) / 2);
                txtLable.SetValue(Canvas.LeftProperty, (Width - txtLable.ActualWidth) / 2);
                App.theMainView.TryResize();
                if (OnControlMove != null)
                {
                    OnControlMove(this);
                }
            }
        }

        /// <summary>
        /// Setting true paints the focus colours, reports the node to SetFlowItemFocus and raises
        /// it above other items. Setting false restores the normal colours. Every press sets it to
        /// true.
        /// </summary>
        public override Boolean IsFocus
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
                    sNodeShadow.Fill = new SolidColorBrush(clrFocus);
                    sNodeInner.Fill = new SolidColorBrush(clrFocus);
                    App.theMainView.SetFlowItemFocus(this);
                    this.SetValue(Canvas.ZIndexProperty, App.NextMaxIndex);
                }
                else
                {
                    sNodeInner.Fill = new SolidColorBrush(clrNormal);
                    sNodeShadow.Fill = new SolidColorBrush(clrShardow);
                }
            }
        }

        /// <summary>
        /// Closing the window here means a later press starts a new single click instead of
        /// counting as a double-click.
        /// </summary>
        private void DoubleClick_Timer(object sender, System.EventArgs e)
        {
            doubleClickTimer.Stop();
        }

        /// <summary>
        /// The node's new position is the pointer in parent coordinates minus the grip offset. For
        /// example, a press at (10,12) inside the node with the pointer at (200,150) gives
        /// MoveTo(190,138).
        /// </summary>
        private void Node_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseDown)
            {
                this.Cursor = Cursors.Hand;
                Point ptPos = e.GetPosition((UIElement)this.Parent);
                MoveTo(ptPos.X - offsetPosition.X, ptPos.Y - offsetPosition.Y);
                App.theMainView.TryResize();
                if (OnControlMove != null)
                {
                    OnControlMove(this);
                }
            }
        }

        /// <summary>
        /// The capture was taken on sNodeOutter whichever part was pressed, so it is released
        /// there. The grid lines are redrawn with the main view's current setting.
        /// </summary>
        private void Node_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isMouseDown)
            {
                e.Handled = true;
                isMouseDown = false;
                this.Cursor = Cursors.Arrow;
                sNodeOutter.ReleaseMouseCapture();
                IsFocus = true;
                App.theMainView.ShowGridLine(App.theMainView.IsGridLineShow);
            }
        }

        /// <summary>
        /// Focus and the hand cursor are set before the branch, so even a double-click focuses the
        /// node. A second press inside the window shows the message and starts no drag.
        /// </summary>
        private void Node_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Debug.WriteLine("Node_OnMouseLeftButtonDown");
            IsFocus = true;
            this.Cursor = Cursors.Hand;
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
        /// While focused, the focus colours are kept and hover changes nothing. Otherwise, on leave
        /// the normal colours come back: the shadow colour on the shadow, the normal one inside.
        /// </summary>
        private void Node_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!IsFocus)
            {
                sNodeShadow.Fill = new SolidColorBrush(clrShardow);
                sNodeInner.Fill = new SolidColorBrush(clrNormal);
            }
            this.Cursor = Cursors.Arrow;
            IsMouseOver = false;
        }

        /// <summary>
        /// Hover recolours the node only while it is unfocused, so a focused node keeps its focus
        /// colours; the IsMouseOver flag is updated either way.
        /// </summary>
        private void Node_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (!IsFocus)
            {
                sNodeShadow.Fill = new SolidColorBrush(clrMouseOver);
                sNodeInner.Fill = new SolidColorBrush(clrMouseOver);
            }
            this.Cursor = Cursors.Hand;
            IsMouseOver = true;
        }

        /// <summary>
        /// If the node is not square it is squared first, the same way Node_SizeChanged does. The
        /// circle's centre (Width/2, Height/2) and radius Width/2 in node-local coordinates then go
        /// to Utility.GetRoundCrossPoint. For a width of 50 that is centre (25,25) and radius 25.
        /// </summary>
        public override Point GetCrossPoint(Point ptOuterPoint)
        {
            if (this.Width != Height)
            {
                double len = Math.Max(Height, Width);
                Width = Height = len;
            }
            Point ptThis = new Point(this.Width / 2, this.Height / 2);
            Point ptCross = Utility.GetRoundCrossPoint(ptThis, this.Width / 2, ptOuterPoint);
            return ptCross;
        }

        /// <summary>
        /// Adds half the size to Location: Location (100,40) with a size of 50 gives (125,65).
        /// </summary>
        public override Point CenterPoint
        {
            get
            {
                Point pt = Location;
                return new Point(pt.X+Width/2, pt.Y+Height/2);
            }
        }

        public override FlowItemType ItemType
        {
            get
            {
                return FlowItemType.Start;
            }
        }
    }
}
