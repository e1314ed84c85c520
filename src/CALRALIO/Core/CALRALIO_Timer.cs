using System;
using UnityEngine;

namespace CALRALIO.Core
{
    /// <summary>
    /// Countdown on the game's time (Time.time). A new timer is ready until Wait is called. While
    /// paused the time left stays as it was, so a paused timer does not run down.
    /// </summary>
    public class CALRALIO_Timer
    {
        private double waitTime;
        private double endTime;
        private bool isPaused;
        private double leftWhenPaused;

        private static double Now()
        {
            return Time.time;
        }

        /// <summary>
        /// Starts a new countdown of the given seconds, also on a paused timer (it then starts
        /// running on Resume).
        /// </summary>
        public CALRALIO_Timer Wait(double seconds)
        {
            waitTime = seconds;
            if (isPaused)
            {
                leftWhenPaused = seconds;
            }
            else
            {
                endTime = Now() + seconds;
            }
            return this;
        }

        /// <summary>
        /// Adds seconds to the time left; a timer that has already run out counts from now.
        /// </summary>
        public void IncreaseWait(float seconds)
        {
            double left = Math.Max(GetLeftTime(), 0) + seconds;
            waitTime += seconds;
            if (isPaused)
            {
                leftWhenPaused = left;
            }
            else
            {
                endTime = Now() + left;
            }
        }

        public bool IfReady()
        {
            return GetLeftTime() <= 0;
        }

        public void Pause()
        {
            if (!isPaused)
            {
                leftWhenPaused = endTime - Now();
                isPaused = true;
            }
        }

        public void Resume()
        {
            if (isPaused)
            {
                endTime = Now() + leftWhenPaused;
                isPaused = false;
            }
        }

        public bool IfPaused()
        {
            return isPaused;
        }

        /// <summary>
        /// Whole seconds left, rounded down (2.9 s gives 2); 0 once ready.
        /// </summary>
        public int GetLeftTimeInS()
        {
            return (int)Math.Floor(Math.Max(GetLeftTime(), 0));
        }

        public double GetLeftTimeInMs()
        {
            return Math.Max(GetLeftTime(), 0) * 1000;
        }

        /// <summary>
        /// Share of the wait that has passed, from 0 (just started) to 1 (ready).
        /// </summary>
        public double GetPercentInDouble()
        {
            if (waitTime <= 0)
            {
                return 1;
            }
            return Math.Min(Math.Max(1 - GetLeftTime() / waitTime, 0), 1);
        }

        private double GetLeftTime()
        {
            return isPaused ? leftWhenPaused : endTime - Now();
        }
    }
}
