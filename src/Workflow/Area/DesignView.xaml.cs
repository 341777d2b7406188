/*
 * Runs the design canvas: flow nodes and connecting lines live as WorkflowBase children of
 * LayoutRoot inside ScrollView, next to a grid of Line elements. Adding, deleting, focusing,
 * hit-testing and link checks all walk LayoutRoot.Children and act only on WorkflowBase entries,
 * using Canvas.ZIndex to choose the topmost match. When the view or canvas size changes, the grid
 * is redrawn, and TryResize fits the canvas to the items, which in turn fires the canvas resize
 * handler. Members marked ScriptableMember can be called from page script to save, check the
 * changed and grid state, switch language or toggle the grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Windows.Browser;
using System.IO.IsolatedStorage;
using WorkflowDesigner.Workflow.Item;

namespace WorkflowDesigner.Workflow.Area
{
    public partial class DesignView : WorkflowBase
    {
        /// <summary>
        /// Set true where an item is added or removed and false by Save, and exposed to the hosting
        /// page through IsWorkflowChanged.
        /// </summary>
        bool m_isWorkflowChanged = false;
        /// <summary>
        /// Starts true, so the first size change draws the grid. ShowGridLine keeps this flag in
        /// step with the lines' visibility.
        /// </summary>
        bool m_isGridLineShow = true;
        /// <summary>
        /// Holds the grid lines in pairs, a vertical line then a horizontal line for each index, so
        /// Count / 2 is the number of grid positions already built. It stays null until the first
        /// ShowGridLine(true).
        /// </summary>
        List<Line> lsGridLine = null;
        /// <summary>
        /// Distance between grid lines in canvas units. With 40, an 800 by 600 canvas uses
        /// positions 0 through 20.
        /// </summary>
        double dGridLineSpace = 40;
        Color clrGridLine = Color.FromArgb(255, 160, 160, 160);

        public DesignView()
        {
            InitializeComponent();
            // OnInit runs after InitializeComponent because it uses LayoutRoot, which exists only
            // once the XAML is loaded.
            OnInit();
        }

        protected override void OnInit()
        {
            base.OnInit();
            // A painted background lets clicks on empty canvas areas hit the canvas, which the
            // focus-clearing mouse handler relies on.
            this.LayoutRoot.Background = new SolidColorBrush(Colors.White);
            this.SizeChanged += new SizeChangedEventHandler(DesignView_SizeChanged);
            this.LayoutRoot.SizeChanged += new SizeChangedEventHandler(LayoutRoot_SizeChanged);
        }

        /// <summary>
        /// Grid lines keep the canvas size they had when created. Each resize removes them from
        /// Children and from the list and rebuilds them from index 0, which happens only if the
        /// grid has been built once. If the grid is hidden, ShowGridLine(false) adds nothing, and a
        /// later show rebuilds it.
        /// </summary>
        void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (lsGridLine != null)
            {
                foreach (Line l in lsGridLine)
                {
                    LayoutRoot.Children.Remove(l);
                }
                lsGridLine.Clear();
                ShowGridLine(IsGridLineShow);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            Debug.WriteLine("DesignView OnMouseLeftButtonDown");

            // A click on the canvas clears focus from every item unless Ctrl is held, which keeps
            // the current multi-selection.
            if (!App.IsCtrlKeyDown)
            {
                foreach (UIElement wbui in this.LayoutRoot.Children)
                {
                    WorkflowBase wb = wbui as WorkflowBase;
                    if (wb != null)
                    {
                        wb.IsFocus = false;
                    }
                }
            }
        }

        /// <summary>
        /// Fixes LayoutRoot to its rendered size because ShowGridLine reads Width and Height, which
        /// are NaN until assigned. It then adds a fixed sample chart on every size change of the
        /// view: a start node, three normal nodes, an end node and a condition node at set
        /// positions. Lines join start, the normal nodes and end in a chain, and each line is added
        /// only when InitLine accepts its two nodes.
        /// </summary>
        void DesignView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LayoutRoot.Width = LayoutRoot.ActualWidth;
            LayoutRoot.Height = LayoutRoot.ActualHeight;
            ShowGridLine(IsGridLineShow);

            FlowNormal fn1 = new FlowNormal();
            this.LayoutRoot.Children.Add(fn1);
            fn1.MoveTo(100, 100);

            FlowNormal fn2 = new FlowNormal();
            this.LayoutRoot.Children.Add(fn2);
            fn2.MoveTo(300, 300);

            FlowNormal fn3 = new FlowNormal();
            this.LayoutRoot.Children.Add(fn3);
            fn3.MoveTo(500, 200);

            FlowEnd fe = new FlowEnd();
            this.LayoutRoot.Children.Add(fe);
            fe.MoveTo(500, 100);

            FlowStart fs = new FlowStart();
            this.LayoutRoot.Children.Add(fs);
            fs.MoveTo(300, 100);

            FlowCondition fc = new FlowCondition();
            this.LayoutRoot.Children.Add(fc);
            fc.MoveTo(300, 400);

            FlowBeeline fb = new FlowBeeline();
            if (fb.InitLine(fs, fn1)) 
            {
                App.theMainView.AddFlowItem(fb);
            }
            fb = new FlowBeeline();
            if (fb.InitLine(fn1, fn2)) 
            {
                App.theMainView.AddFlowItem(fb);
            }
            fb = new FlowBeeline();
            if (fb.InitLine(fn2, fn3)) 
            {
                App.theMainView.AddFlowItem(fb);
            }
            fb = new FlowBeeline();            
            if (fb.InitLine(fn3, fe)) 
            {                
                App.theMainView.AddFlowItem(fb);
            }

            // No item equals null, so every focused item loses focus unless Ctrl is held.
            SetFlowItemFocus(null);
        }

        /// <summary>
        /// Takes the right and bottom extents of all items from Location plus RealSize; grid lines
        /// are not WorkflowBase and are skipped. Where an extent exceeds the viewport, the canvas
        /// grows to that extent plus 20 and the scroll bar shows. Otherwise the canvas matches the
        /// viewport and the bar is hidden. Example: an item at (700,50) sized 120 by 60 in a
        /// 780-wide viewport gives 820, so Width becomes 840.
        /// </summary>
        public void TryResize()
        {
            double dWidth = 0;
            double dHeight = 0;
            foreach (UIElement wbui in this.LayoutRoot.Children)
            {
                WorkflowBase wb = wbui as WorkflowBase;
                if (wb != null)
                {
                    Point pt = wb.Location;
                    Size sz = wb.RealSize;
                    dWidth = Math.Max(dWidth, (pt.X + sz.Width));
                    dHeight = Math.Max(dHeight, (pt.Y + sz.Height));
                }
            }
            double dSpace = 20;
            if (dWidth > ScrollView.ViewportWidth)
            {
                ScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                LayoutRoot.Width = dWidth + dSpace;
            }
            else
            {
                ScrollView.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                LayoutRoot.Width = ScrollView.ViewportWidth;
            }
            if (dHeight > ScrollView.ViewportHeight)
            {
                ScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                LayoutRoot.Height = dHeight + dSpace;
            }
            else
            {
                ScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                LayoutRoot.Height = ScrollView.ViewportHeight;
            }
        }

        /// <summary>
        /// OnDelete only starts the fade; the item leaves the Children collection enumerated here
        /// when the fade has completed.
        /// </summary>
        public void DeleteSelectedFlowItem()
        {
            foreach (UIElement wbui in this.LayoutRoot.Children)
            {
                WorkflowBase wb = wbui as WorkflowBase;
                if (wb != null)
                {
                    if (wb.IsFocus)
                    {
                        wb.OnDelete();
                    }
                }
            }
        }

        public void DeleteFlowItem(WorkflowBase item)
        {
            // Marks the workflow changed even when the item was not a child of the canvas.
            this.LayoutRoot.Children.Remove(item);
            m_isWorkflowChanged = true;
        }
        /// <summary>
        /// Leaves the given item's own focus as it is; callers set it. With Ctrl held nothing
        /// changes, so focus builds up into a multi-selection.
        /// </summary>
        public void SetFlowItemFocus(WorkflowBase item)
        {
            if (!App.IsCtrlKeyDown)
            {
                foreach (UIElement wbui in this.LayoutRoot.Children)
                {
                    WorkflowBase wb = wbui as WorkflowBase;
                    if (wb != null)
                    {
                        if (wb.IsFocus && item != wb)
                        {
                            wb.IsFocus = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The new item becomes focused and topmost and the canvas is refitted. Other items keep
        /// their focus.
        /// </summary>
        public void AddFlowItem(WorkflowBase item)
        {
            this.LayoutRoot.Children.Add(item);
            item.IsFocus = true;
            item.BringToTop();
            this.TryResize();
            m_isWorkflowChanged = true;
        }

        /// <summary>
        /// Creates a fresh node of the same ItemType as itemForCopy at ptAdd, without taking any
        /// other property from it. Beeline and Unknown types match no case, so nothing is added and
        /// the changed flag is left alone.
        /// </summary>
        public void AddFlowItem(WorkflowBase itemForCopy, Point ptAdd)
        {
            WorkflowBase wb = null;
            switch (itemForCopy.ItemType)
            {
                case FlowItemType.Condition:
                    {
                        wb = new FlowCondition();
                        Debug.WriteLine("AddFlowItem FlowCondition");
                        break;
                    }
                case FlowItemType.End:
                    {
                        wb = new FlowEnd();
                        Debug.WriteLine("AddFlowItem FlowEnd");
                        break;
                    }
                case FlowItemType.Normal:
                    {
                        wb = new FlowNormal();
                        Debug.WriteLine("AddFlowItem FlowNormal");
                        break;
                    }
                case FlowItemType.Start:
                    {
                        wb = new FlowStart();
                        Debug.WriteLine("AddFlowItem FlowStart");
                        break;
                    }
            }
            if (wb != null)
            {
                this.LayoutRoot.Children.Add(wb);
                wb.MoveTo(ptAdd.X, ptAdd.Y);
                wb.IsFocus = true;
                wb.BringToTop();
                this.TryResize();
                m_isWorkflowChanged = true;
            }
        }

        /// <summary>
        /// Among items that report IsMouseOver, returns the one with the highest ZIndex, or null if
        /// none does. Only a strictly greater value replaces the current pick, so on a tie the item
        /// earliest in Children wins.
        /// </summary>
        public WorkflowBase FindItemMouseOver()
        {
            WorkflowBase wb = null;
            foreach (UIElement wbui in this.LayoutRoot.Children)
            {
                WorkflowBase wbItem = wbui as WorkflowBase;
                if (wbItem != null && wbItem.IsMouseOver)
                {
                    if (wb != null)
                    {
                        double dNew = (int)wbItem.GetValue(Canvas.ZIndexProperty);
                        double dPrew = (int)wb.GetValue(Canvas.ZIndexProperty);
                        if (dNew > dPrew)
                        {
                            wb = wbItem;
                        }
                    }
                    else
                    {
                        wb = wbItem;
                    }
                }
            }
            return wb;
        }

        /// <summary>
        /// Same topmost rule as FindItemMouseOver, but the hit test uses the inclusive rectangle
        /// from Location and RealSize, so a point on an item's edge counts as a hit.
        /// </summary>
        public WorkflowBase FindItemByPoint(Point ptSearch)
        {
            WorkflowBase wb = null;
            foreach (UIElement wbui in this.LayoutRoot.Children)
            {
                WorkflowBase wbItem = wbui as WorkflowBase;
                if (wbItem != null)
                {
                    Point pt = wbItem.Location;
                    Rect rt = new Rect(pt, wbItem.RealSize);
                    if (Utility.PtInRect(rt, ptSearch))
                    {
                        if (wb != null)
                        {
                            double dNew = (int)wbItem.GetValue(Canvas.ZIndexProperty);
                            double dPrew = (int)wb.GetValue(Canvas.ZIndexProperty);
                            if (dNew > dPrew)
                            {
                                wb = wbItem;
                            }
                        }
                        else
                        {
                            wb = wbItem;
                        }
                    }
                }
            }
            return wb;
        }

        /// <summary>
        /// Returns false without a message when the target is a line, a start node or of unknown
        /// type. Otherwise it scans the existing lines for one that joins the two nodes in either
        /// direction; a match shows a warning box and returns false. For example, with A to B
        /// already linked, checking B to A also fails.
        /// </summary>
        public bool CheckNodeLink(WorkflowBase itemFrom, WorkflowBase itemTo)
        {
            bool bCanLink = true;

            if (itemTo.ItemType == FlowItemType.Beeline ||
                itemTo.ItemType == FlowItemType.Start ||
                itemTo.ItemType == FlowItemType.Unknown)
            {
                bCanLink = false;
                return bCanLink;
            }

            foreach (UIElement wbui in this.LayoutRoot.Children)
            {
                WorkflowBase wbItem = wbui as WorkflowBase;
                if (wbItem != null)
                {
                    if (wbItem.ItemType == FlowItemType.Beeline)
                    {
                        FlowBeeline fb = wbItem as FlowBeeline;
                        if (fb != null)
                        {
                            if (fb.StartNode == itemFrom && fb.EndNode == itemTo)
                            {
                                MessageBox.Show("流程之间已经存在关联!", "警告", MessageBoxButton.OK);
                                bCanLink = false;
                                break;
                            }
                            else if (fb.StartNode == itemTo && fb.EndNode == itemFrom)
                            {
                                MessageBox.Show("流程之间已经存在关联!", "警告", MessageBoxButton.OK);
                                bCanLink = false;
                                break;
                            }
                        }
                    }
                }
            }
            return bCanLink;
        }

        #region ScriptableMember
        /// <summary>
        /// The style setters below are overridden with empty bodies, so calling them on the canvas
        /// itself has no effect.
        /// </summary>
        [ScriptableMember]
        public override void SetFontBold()
        {

        }

        [ScriptableMember]
        public override void SetFontItalics()
        {

        }

        [ScriptableMember]
        public override void SetFontUnderline()
        {

        }

        [ScriptableMember]
        public override void SetFontSize(double dFontSize)
        {

        }

        [ScriptableMember]
        public override void SetFontName(string strFontName)
        {

        }

        public override void SetFontColor(Color clrFont)
        {

        }

        public override void SetFillColor(Color clrFill)
        {

        }

        public override void SetBorderLineStyle(Color clrBorder, double dBorderWidth)
        {

        }

        public override void SetShadowStyle(Color clrShadow, Thickness offset)
        {

        }


        [ScriptableMember]
        public void Save(string strName, string strDescription)
        {
            // Saving clears the changed flag and shows a browser alert.
            m_isWorkflowChanged = false;
            HtmlPage.Window.Alert("保存成功！");
        }

        [ScriptableMember]
        public Boolean IsWorkflowChanged
        {
            // Lets page script check whether items were added or removed since the last Save.
            get { return m_isWorkflowChanged; }
        }

        [ScriptableMember]
        public void OnStyleCopy()
        {

        }

        [ScriptableMember]
        public void OnCopy()
        {

        }

        [ScriptableMember]
        public void OnPaste()
        {

        }

        [ScriptableMember]
        public void OnCut()
        {

        }

        [ScriptableMember]
        public void UseChineseUI()
        {
            App.ChangeLangeuage(App.UILanguage.Language_CHS);
        }

        [ScriptableMember]
        public void UseEnglishUI()
        {
            App.ChangeLangeuage(App.UILanguage.Language_ENU);
        }

        /// <summary>
        /// Builds the grid step by step. nPos positions already exist, so showing the grid again
        /// re-strokes and reveals the existing lines and then adds only the positions from nPos up
        /// to nCount. Each position adds a vertical line spanning the full height and a horizontal
        /// line spanning the full width, both 0.3 thick at ZIndex 1.
        /// </summary>
        [ScriptableMember]
        public void ShowGridLine(bool bShow)
        {
            if (bShow)
            {
                if (lsGridLine == null)
                {
                    lsGridLine = new List<Line>();
                }
                int nPos = lsGridLine.Count / 2;
                double dPos = nPos * dGridLineSpace;
                SolidColorBrush br = new SolidColorBrush();
                br.Color = clrGridLine;
                // nPos above zero means lines from an earlier call exist and may be collapsed.
                if (nPos > 0)
                {
                    foreach (Line l in lsGridLine)
                    {
                        l.Stroke = br;
                        l.Visibility = Visibility.Visible;
                    }
                }

                // The larger dimension sets the count for both directions. On an 800 by 600
                // canvas, max(20, 15) + 1 gives 21 vertical and 21 horizontal lines.
                int nCount = (int)Math.Max(LayoutRoot.Width / dGridLineSpace, LayoutRoot.Height / dGridLineSpace) + 1;

                if (nCount > nPos)
                {
                    for (int nLoop = nPos; nLoop < nCount; nLoop++)
                    {
                        {
                            Line l = new Line();
                            l.X1 = nLoop * dGridLineSpace;
                            l.Y1 = 0;
                            l.X2 = nLoop * dGridLineSpace;
                            l.Y2 = LayoutRoot.Height;
                            l.Stroke = br;
                            l.StrokeThickness = 0.3;
                            this.LayoutRoot.Children.Add(l);
                            lsGridLine.Add(l);
                            l.SetValue(Canvas.ZIndexProperty, 1);
                        }
                        {
                            Line l = new Line();
                            l.X1 = 0;
                            l.Y1 = nLoop * dGridLineSpace;
                            l.X2 = LayoutRoot.Width;
                            l.Y2 = nLoop * dGridLineSpace;
                            l.Stroke = br;
                            l.StrokeThickness = 0.3;
                            this.LayoutRoot.Children.Add(l);
                            lsGridLine.Add(l);
                            l.SetValue(Canvas.ZIndexProperty, 1);
                        }
                    }
                }
                m_isGridLineShow = true;
            }
            else if (m_isGridLineShow && lsGridLine != null)
            {
                // Hiding collapses the lines but keeps them in the list for reuse. Calling with
                // false when the grid is already hidden or was never built changes nothing.
                foreach (Line l in lsGridLine)
                {
                    l.Visibility = Visibility.Collapsed;
                }
                m_isGridLineShow = false;
            }
        }

        /// <summary>
        /// The size-change handlers read this flag to reapply the grid's current state after
        /// rebuilding.
        /// </summary>
        [ScriptableMember]
        public Boolean IsGridLineShow
        {
            get { return m_isGridLineShow; }
        }

        #endregion
    }
}
