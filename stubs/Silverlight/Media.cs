// Stand-in for Silverlight: colours, brushes and collections of System.Windows.Media, the blur of
// .Media.Effects and the storyboards of .Media.Animation, which run on the stand-in's clock.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            Color clr = new Color();
            clr.A = a;
            clr.R = r;
            clr.G = g;
            clr.B = b;
            return clr;
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
    }

    public abstract class Brush : DependencyObject
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }
        public SolidColorBrush(Color clr)
        {
            Color = clr;
        }
        public Color Color { get; set; }
    }

    public sealed class DoubleCollection : Collection<double>
    {
    }

    public sealed class PointCollection : Collection<Point>
    {
    }
}

namespace System.Windows.Media.Effects
{
    public abstract class Effect : DependencyObject
    {
    }

    public sealed class BlurEffect : Effect
    {
        public double Radius { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        internal DependencyObject m_target = null;
        internal PropertyPath m_path = null;

        public Duration Duration { get; set; }
        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }
    }

    public sealed class TimelineCollection : Collection<Timeline>
    {
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    /// <summary>
    /// Begin animates each child's property over its Duration as the host's clock moves, and
    /// raises Completed once the longest child has ended.
    /// </summary>
    public sealed class Storyboard : Timeline
    {
        internal TimeSpan m_tsBegin;

        public Storyboard()
        {
            Children = new TimelineCollection();
        }

        public TimelineCollection Children { get; private set; }

        public static void SetTarget(Timeline timeline, DependencyObject target)
        {
            timeline.m_target = target;
        }

        public static void SetTargetProperty(Timeline timeline, PropertyPath path)
        {
            timeline.m_path = path;
        }

        public void Begin()
        {
            m_tsBegin = Clock.Now;
            Clock.m_storyboards.Add(this);
            Update(Clock.Now);
        }

        internal TimeSpan End
        {
            get { return m_tsBegin + Children.Select(t => t.Duration.TimeSpan).DefaultIfEmpty(TimeSpan.Zero).Max(); }
        }

        internal void Update(TimeSpan tsNow)
        {
            foreach (DoubleAnimation animation in Children.OfType<DoubleAnimation>())
            {
                DependencyObject target = animation.m_target ?? m_target;
                TimeSpan tsLength = animation.Duration.TimeSpan;
                double dProgress = tsLength <= TimeSpan.Zero ? 1 : Math.Min(1, (tsNow - m_tsBegin).TotalMilliseconds / tsLength.TotalMilliseconds);
                System.Reflection.PropertyInfo pi = target.GetType().GetProperty(animation.m_path.Path);
                // Without From, the start is read again at every update, where Silverlight takes
                // it once when the animation begins.
                double dFrom = animation.From ?? (double)pi.GetValue(target);
                double dTo = animation.To ?? dFrom;
                pi.SetValue(target, dFrom + (dTo - dFrom) * dProgress);
            }
        }
    }
}
