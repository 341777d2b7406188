// Stand-in for Silverlight: DispatcherTimer of System.Windows.Threading and the clock behind it and
// the storyboards. Only the host moves the clock; nothing waits on the wall clock.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace System.Windows.Threading
{
    /// <summary>
    /// Timers tick and storyboards move only when the host advances the clock, never in real time
    /// as in Silverlight. Each tick comes at its exact due time, however long the host waits.
    /// </summary>
    public class DispatcherTimer
    {
        internal TimeSpan m_tsDue;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            m_tsDue = Clock.Now + Interval;
            if (!Clock.m_timers.Contains(this))
            {
                Clock.m_timers.Add(this);
            }
        }

        public void Stop()
        {
            IsEnabled = false;
            Clock.m_timers.Remove(this);
        }

        internal void RaiseTick()
        {
            m_tsDue += Interval;
            if (Tick != null)
            {
                Tick(this, EventArgs.Empty);
            }
        }
    }
}

namespace System.Windows
{
    /// <summary>
    /// The time the host has let pass since the plug-in started.
    /// </summary>
    internal static class Clock
    {
        internal static TimeSpan Now = TimeSpan.Zero;
        internal static List<DispatcherTimer> m_timers = new List<DispatcherTimer>();
        internal static List<Storyboard> m_storyboards = new List<Storyboard>();

        internal static void Reset()
        {
            Now = TimeSpan.Zero;
            m_timers = new List<DispatcherTimer>();
            m_storyboards = new List<Storyboard>();
        }

        /// <summary>
        /// Ticks the timers and ends the storyboards due within ts, in time order.
        /// </summary>
        internal static void Advance(TimeSpan ts)
        {
            TimeSpan tsTarget = Now + ts;
            while (true)
            {
                DispatcherTimer timer = m_timers.Where(t => t.m_tsDue <= tsTarget).OrderBy(t => t.m_tsDue).FirstOrDefault();
                Storyboard storyboard = m_storyboards.Where(s => s.End <= tsTarget).OrderBy(s => s.End).FirstOrDefault();
                if (timer == null && storyboard == null)
                {
                    break;
                }
                if (storyboard == null || (timer != null && timer.m_tsDue < storyboard.End))
                {
                    Now = timer.m_tsDue;
                    UpdateStoryboards();
                    timer.RaiseTick();
                }
                else
                {
                    Now = storyboard.End;
                    UpdateStoryboards();
                    m_storyboards.Remove(storyboard);
                    storyboard.RaiseCompleted();
                }
            }
            Now = tsTarget;
            UpdateStoryboards();
        }

        private static void UpdateStoryboards()
        {
            foreach (Storyboard storyboard in m_storyboards.ToList())
            {
                storyboard.Update(Now);
            }
        }
    }
}
