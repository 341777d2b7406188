/*
 * Provides the common base for workflow items placed on a Canvas. Each item's unscaled size comes
 * from its ItemType through GetRealSize, and Zoom multiplies that size into Width and Height.
 * Position is stored in the Canvas.Left and Canvas.Top attached properties: Location reads them,
 * and MoveTo writes them and raises OnControlMove. OnDelete marks the item deleted, raises
 * OnControlDelete and fades the item out; when the fade completes, the main view removes it. The
 * Color-based styling methods are empty here, and their browser-scriptable string overloads
 * convert with Utility.GetColor and call them, so subclasses override only the Color versions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;

namespace WorkflowDesigner.Workflow
{
    public delegate void ControlMoveNotify(WorkflowBase theChangedControl);
    public delegate void ControlDeleteNotify(WorkflowBase theChangedControl);

    /// <summary>
    /// Derived items override ItemType so that OnInit and RealSize pick up their size, and they
    /// call OnInit themselves, as FlowNormal does from its constructors.
    /// </summary>
    public abstract class WorkflowBase : UserControl
    {
        /// <summary>
        /// 实例化对象
        /// </summary>
        protected virtual void OnInit()
        {
            //初始化大小
            Size rSize = WorkflowBase.GetRealSize(this.ItemType);
            // An item type without a size in GetRealSize, such as Unknown, becomes 0 x 0 here.
            this.Width = rSize.Width;
            this.Height = rSize.Height;
        }

        /// <summary>
        /// 流程图的类型
        /// </summary>
        public virtual FlowItemType ItemType
        {
            get
            {
                return FlowItemType.Unknown;
            }
        }
        /// <summary>
        /// Protected so that overriding IsFocus setters can store the value directly.
        /// </summary>
        protected bool m_isFocus = false;
        /// <summary>
        /// 获取或设置活动是否为激活状态，活动处于激活状态时，背景色会发生改变
        /// </summary>
        public virtual bool IsFocus
        {
            get
            {
                return this.m_isFocus;
            }
            set
            {
                this.m_isFocus = value;
            }
        }

        /// <summary>
        /// 活动图表的中心点坐标,返回活动的相对坐标
        /// </summary>
        public virtual Point CenterPoint
        {
            get
            {
                // Relative to the item itself and based on the type's size, not the current Width
                // and Height. A Condition item (120 x 70) at zoom 1.5 gives (90, 52.5).
                Size rSize = GetRealSize(this.ItemType);
                double x = rSize.Width * dZoom / 2;
                double y = rSize.Height * dZoom / 2;

                return new Point(x, y);
            }
        }

        /// <summary>
        /// 获取当前活动的位置坐标
        /// </summary>
        public virtual Point Location
        {
            get
            {
                // Canvas.Top and Canvas.Left default to 0, so an item that has never been placed
                // reports (0,0).
                double Top = (double)this.GetValue(Canvas.TopProperty);
                double Left = (double)this.GetValue(Canvas.LeftProperty);
                return new Point(Left, Top);
            }
        }

        /// <summary>
        /// 活动的实际大小
        /// </summary>
        public virtual Size RealSize
        {
            get
            {
                Size rSize = GetRealSize(this.ItemType);
                // A Condition item at zoom 2 gives 240 x 140.
                double x = rSize.Width * dZoom;
                double y = rSize.Height * dZoom;
                return new Size(x, y);
            }
        }

        /// <summary>
        /// Scale factor, starting at 1; the setter applies no bounds, so 0 produces a 0 x 0 item.
        /// </summary>
        private double dZoom = 1;
        /// <summary>
        /// 暴露一个缩放属性
        /// </summary>
        [ScriptableMemberAttribute]
        public virtual double Zoom
        {
            get
            {
                return dZoom;
            }
            set
            {
                // Setting Zoom replaces any size set by ResizeTo with the type's size times the
                // factor; FlowNormal's SizeChanged handler then refits its shapes.
                dZoom = value;
                Size rSize = RealSize;
                this.Width = rSize.Width;
                this.Height = rSize.Height;
            }
        }
        /// <summary>
        /// 返回连接两个活动时，活动外线的中心点
        /// </summary>
        /// <param name="ptOuterPoint">活动外不与活动相交的点</param>
        /// <returns></returns>
        public virtual Point GetCrossPoint(Point ptOuterPoint)
        {
            // Ignores ptOuterPoint and returns the item's own relative center; FlowNormal
            // overrides this with an edge point.
            return CenterPoint;
        }

        /// <summary>
        /// 活动移动与删除时的通知
        /// </summary>
        public ControlMoveNotify OnControlMove = null;
        public ControlDeleteNotify OnControlDelete = null;

        private bool isDeleted = false;
        /// <summary>
        /// 活动删除时播放的动画，处理同时显示删除动画，以及进行扫尾处理
        /// 如果不同的活动具有不同的删除动画效果时，可以进行重载
        /// </summary>
        public virtual void OnDelete()
        {
            // The flag is set before the fade starts, so IsDeleted is already true for the whole
            // 0.7 s animation.
            isDeleted = true;
            DoubleAnimation animationOpacity = new DoubleAnimation();
            animationOpacity.From = 1;
            animationOpacity.To = 0;
            animationOpacity.Duration = TimeSpan.FromSeconds(0.7);
            Storyboard.SetTargetProperty(animationOpacity, new PropertyPath("Opacity"));

            Storyboard sbDelete = new Storyboard();
            sbDelete.Children.Add(animationOpacity);
            // The target is set on the storyboard, and its child animation inherits it; the
            // animation fades Opacity from 1 to 0.
            Storyboard.SetTarget(sbDelete, this);
            sbDelete.Completed += new EventHandler(sbDelete_Completed);
            sbDelete.Begin();
            // Listeners are notified right after the fade begins, while the item is still on
            // screen; removal waits for sbDelete_Completed.
            if (OnControlDelete != null) 
                OnControlDelete(this);            
        }

        /// <summary>
        /// 动态删除完毕后回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void sbDelete_Completed(object sender, EventArgs e)
        {
            // Runs once the fade finishes, which is the only point where the main view removes the
            // item.
            App.theMainView.DeleteFlowItem(this);           
        }
        /// <summary>
        /// 活动是否已被删除
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return this.isDeleted;
            }
        }

        /// <summary>
        /// 将当前活动放到指定的坐标
        /// </summary>
        /// <param name="dTop"></param>
        /// <param name="dLeft"></param>
        public virtual void MoveTo(double dLeft, double dTop)
        {
            // Each coordinate is checked separately, so MoveTo(-5, 40) changes only Top.
            // OnControlMove is raised even when neither coordinate was applied.
            if (dTop >= 0) this.SetValue(Canvas.TopProperty, dTop);
            if (dLeft >= 0) this.SetValue(Canvas.LeftProperty, dLeft);

            if (OnControlMove != null)
            {
                OnControlMove(this);
            }
        }
        /// <summary>
        /// 设置当前活动的大小
        /// </summary>
        /// <param name="dWidth"></param>
        /// <param name="dHeight"></param>
        public virtual void ResizeTo(double dWidth, double dHeight)
        {
            // Sets the size directly without changing Zoom, so RealSize and the base CenterPoint
            // still report the type's zoomed size.
            this.Width = dWidth;
            this.Height = dHeight;
            
        }
        /// <summary>
        /// 将当前活动放到活动最高的层次
        /// </summary>
        public virtual void BringToTop()
        {
            // Takes the next z-index from App.NextMaxIndex, the same source FlowNormal uses when
            // it gains focus.
            this.SetValue(Canvas.ZIndexProperty, App.NextMaxIndex);

        }

        /// <summary>
        /// 根据活动类型返回活动不含缩放因子时的实际大小
        /// </summary>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static Size GetRealSize(FlowItemType itemType)
        {
            Size objSize = new Size();
            // Types without a case, including Unknown, fall to default and return 0 x 0; Start and
            // End share 50 x 50.
            switch (itemType)
            {
                case FlowItemType.Condition:
                    objSize.Width = 120;
                    objSize.Height = 70;
                    break;
                case FlowItemType.Start:
                    objSize.Width = 50;
                    objSize.Height = 50;
                    break;
                case FlowItemType.End:
                    objSize.Width = 50;
                    objSize.Height = 50;
                    break;
                case FlowItemType.Normal:
                    objSize.Width = 100;
                    objSize.Height = 66;
                    break;
                default:
                    break;
            }

            return objSize;
        }

        /// <summary>
        /// Written both by the OnMouseEnter and OnMouseLeave overrides below and through the public
        /// setter, which FlowNormal's child-shape handlers use.
        /// </summary>
        private bool m_isMouseOver = false;
        /// <summary>
        /// 鼠标是否处于本活动上方
        /// </summary>
        public bool IsMouseOver
        {
            get
            {
                return m_isMouseOver;
            }
            set
            {
                m_isMouseOver = value;
            }
        }
        /// <summary>
        /// 当鼠标经过时记录对应的状态
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            m_isMouseOver = true;
            base.OnMouseEnter(e);
        }
        /// <summary>
        /// 当鼠标离开时记录对应的状态
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            m_isMouseOver = false;
            base.OnMouseLeave(e);
        }

        #region Interface
        /// <summary>
        /// 设置字体为粗体
        /// </summary>
        public virtual void SetFontBold()
        {
        }
        /// <summary>
        /// 设置字体为斜体
        /// </summary>
        public virtual void SetFontItalics()
        {
        }
        /// <summary>
        /// 设置字体为下划线
        /// </summary>
        public virtual void SetFontUnderline()
        {
        }

        /// <summary>
        /// 设置字体大小
        /// </summary>
        /// <param name="dFontSize"></param>
        public virtual void SetFontSize(double dFontSize)
        {
        }

        /// <summary>
        /// 设置字体的名称
        /// </summary>
        /// <param name="strFontName"></param>
        public virtual void SetFontName(string strFontName)
        {
        }

        /// <summary>
        /// 设置字体的颜色
        /// </summary>
        /// <param name="clrFont"></param>
        public virtual void SetFontColor(Color clrFont)
        {
        }

        /// <summary>
        /// 设置图元内部的填充颜色
        /// </summary>
        /// <param name="clrFill"></param>
        public virtual void SetFillColor(Color clrFill)
        {
        }

        /// <summary>
        /// 设置图元边线的样式
        /// </summary>
        /// <param name="clrBorder"></param>
        public virtual void SetBorderLineStyle(Color clrBorder, double dBorderWidth)
        {
        }

        /// <summary>
        /// 设置图元阴影的样式
        /// </summary>
        /// <param name="clrBorder"></param>
        public virtual void SetShadowStyle(Color clrShadow, Thickness offset)
        {
        }


        /// <summary>
        /// 设置图元的字体颜色 - 给 JS 提供的接口
        /// </summary>
        /// <param name="clrFont"></param>
        [ScriptableMemberAttribute]
        public virtual void SetFontColor(string clrFont)
        {
            // Converts the script-supplied string with Utility.GetColor and passes the result to
            // the Color overload, which is empty unless a subclass overrides it.
            Color clrF = Utility.GetColor(clrFont);
            this.SetFontColor(clrF);
        }

        /// <summary>
        /// 设置活动内部填充颜色 - 给JS 提供的接口
        /// </summary>
        /// <param name="clrFill"></param>
        [ScriptableMemberAttribute]
        public virtual void SetFillColor(string clrFill)
        {
            Color clrF = Utility.GetColor(clrFill);
            this.SetFillColor(clrF);
        }

        /// <summary>
        /// 设置活动边线颜色 - 给 JS 提供的接口
        /// </summary>
        /// <param name="clrBorder"></param>
        /// <param name="dBorderWidth"></param>
        [ScriptableMemberAttribute]
        public virtual void SetBorderLineStyle(string clrBorder, double dBorderWidth)
        {
            // The width is passed through unchanged; only the color string is converted.
            Color clr = Utility.GetColor(clrBorder);
            this.SetBorderLineStyle(clr, dBorderWidth);
        }

        /// <summary>
        /// 设置活动阴影的样式 - 给 JS 提供的接口
        /// </summary>
        /// <param name="clrShadow"></param>
        /// <param name="offset"></param>
        [ScriptableMemberAttribute]
        public virtual void SetShadowStyle(string clrShadow, Thickness offset)
        {
            Color clr = Utility.GetColor(clrShadow);
            this.SetShadowStyle(clr, offset);
        }
        #endregion
    }
}
