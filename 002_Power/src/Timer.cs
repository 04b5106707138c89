/*
 * Counts elapsed time and reports a tick each time a set interval passes, keeping the leftover
 * time for the next interval. The interval is either fixed or recomputed after each tick by a
 * supplied function, and the timer can optionally stop after a given number of ticks.
 */
namespace Power
{
    /// <summary>
    /// Returns the updated timer value.
    /// </summary>
    public delegate float TimerTick(float currentTick);

    /// <summary>
    /// This can act as a tick timer or a normal timer.
    /// </summary>
    public class Timer
    {
        float time;
        float totalTime;

        TimerTick TickFunction;
        /// <summary>
        /// True when the interval is fixed; false when TickFunction sets the next one.
        /// </summary>
        bool isTicker;

        int currentTicks;
        int totalTicks;
        bool useTotalTicks;

        public float TickTime
        {
            get { return totalTime; }
        }

        public bool Finished
        {
            // Always false for timers made without a tick count.
            get { return useTotalTicks && currentTicks >= totalTicks; }
        }

        public float Time
        {
            get { return time; }
        }

        public Timer(float tickTime)
        {
            useTotalTicks = false;
            totalTime = tickTime;
            isTicker = true;
        }

        public Timer(float tickTime, int totalTicks)
        {
            this.totalTicks = totalTicks;
            useTotalTicks = true;
            totalTime = tickTime;
            isTicker = true;
        }

        public Timer(TimerTick TickFunction, float tickTime)
        {
            useTotalTicks = false;
            this.TickFunction = TickFunction;
            totalTime = tickTime;
            isTicker = false;
        }

        public Timer(TimerTick TickFunction, float tickTime, int totalTicks)
        {
            useTotalTicks = true;
            this.TickFunction = TickFunction;
            this.totalTicks = totalTicks;
            totalTime = tickTime;
            isTicker = false;
        }

        public bool Update(float elapsed)
        {
            // A tick-limited timer ignores further updates once the limit is reached.
            if (useTotalTicks && currentTicks >= totalTicks)
                return false;
            time += elapsed;
            // Strictly greater: with a 1 second interval and 0.4 second updates, time reads 0.4,
            // 0.8, then 1.2 ticks and leaves 0.2. At most one tick is reported per call, however
            // large elapsed is.
            if (time > totalTime)
            {
                float tickLength = totalTime;
                if (!isTicker)
                {
                    // With a tick function, the next interval is computed first; the carry-over
                    // still subtracts the interval that just ended.
                    totalTime = TickFunction(totalTime);
                }
                currentTicks++;
                time -= tickLength;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Changes the interval without clearing accumulated time or ticks.
        /// </summary>
        public void SetTickTime(float tickTime)
        {
            totalTime = tickTime;
        }

        public void Reset(float tickTime, int totalTicks)
        {
            this.totalTicks = totalTicks;
            totalTime = tickTime;
            useTotalTicks = true;
            Reset();
        }

        public void Reset(float tickTime)
        {
           totalTime = tickTime;
            useTotalTicks = false;
            Reset();
        }

        /// <summary>
        /// Keeps the interval and the limit mode, clearing only the time and the tick count.
        /// </summary>
        public void Reset()
        {
            time = 0f;
            currentTicks = 0;
        }
    }
}
