namespace Power
{
    /// <summary>
    /// Counts time into ticks of length totalTime; with a tick limit it stops ticking after the
    /// last one.
    /// </summary>
    public class Timer
    {
        float time = 0;
        float totalTime = 0;

        TimerTick tickFunction = null;
        int currentTicks = 0;
        int totalTicks = 0;

        bool useTotalTicks = false;
        bool completed = false;

        public float TotalTime { get { return totalTime; } set {
                // Keeps progress as a fraction: 1s into a 4s tick becomes 2s into an 8s tick.
                float ratio = Ratio;
                totalTime = value;
                time = totalTime * ratio;
            } }
        public float Time { get { return time; } set { time = value; if (time > totalTime) time = totalTime; } }
        public float Ratio { get {
                if (completed) { return 1f; }
                else { return time / totalTime; }
            } }
        public bool Completed {
            get { return completed; }
            set
            {
                if (value)
                {
                    time = totalTime;
                    // Without a tick limit, completed stays false, so only time jumps to the end
                    // of the tick.
                    if (useTotalTicks)
                    {
                        currentTicks = totalTicks;
                        completed = true;
                    }
                }
                else Reset();
            }
        }
        public TimerTick TickFunction { get { return tickFunction; } set { tickFunction = value; } }

        /// <summary>
        /// A timer that ticks based on tickTime with no max amount of ticks
        /// </summary>
        public Timer(float tickTime)
        {
            useTotalTicks = false;
            totalTime = tickTime;
        }

        /// <summary>
        /// A timer that ticks based on tickTime, and will automatically stop ticking
        /// after totalTicks amoung ticks.
        /// </summary>
        public Timer(float tickTime, int totalTicks)
        {
            this.totalTicks = totalTicks;
            useTotalTicks = true;
            totalTime = tickTime;
        }

        /// <summary>
        /// A timer that ticks based on tickTime with no max amount of ticks, and will call the
        ///     TickFunction on every tick.
        /// </summary>
        public Timer(TimerTick TickFunction, float tickTime)
        {
            useTotalTicks = false;
            this.TickFunction = TickFunction;
            totalTime = tickTime;
        }

        /// <summary>
        /// A timer that will call TickFunction every tickTime, up to totalTicks number
        ///     of times. You also can change the TickTime in your TickFuction.
        /// </summary>
        public Timer(TimerTick TickFunction, float tickTime, int totalTicks)
        {
            useTotalTicks = true;
            this.TickFunction = TickFunction;
            this.totalTicks = totalTicks;
            totalTime = tickTime;
        }

        /// <summary>
        /// Returns True if current time has reached the tick time and/or
        /// is ticking due to updating a lot.
        /// 
        /// Will also call the TickFunction if one was supplied
        /// </summary>
        public bool Update(float elapsed)
        {
            if (Completed) return false;

            time += elapsed;
            if (time >= totalTime)
            {
                do
                {
                    // The callback gets the current tick length and returns the next one, so it
                    // can change the tick length as it goes.
                    float tickLength = totalTime;
                    if (TickFunction != null) totalTime = TickFunction(totalTime);
                    currentTicks++;

                    // Keeps the remainder so long frames don't drift; 2.5s elapsed with 1s ticks
                    // gives two ticks and 0.5s left.
                    time -= tickLength;

                    if (useTotalTicks && currentTicks >= totalTicks)
                    {
                        completed = true;
                        break;
                    }

                } while (time >= totalTime && totalTime > 0);
                return true;
            }

            return false;
        }

        public void SetTickTime(float tickTime)
        {
            totalTime = tickTime;
        }

        public void Next()
        {
            time = totalTime;
            // Reopens the timer so the next Update ticks at once.
            completed = false;
        }

        public void Reset(float tickTime,int totalTicks)
        {
            this.totalTicks = totalTicks;
            totalTime = tickTime;
            useTotalTicks = true;
            Reset();
        }

        public void Reset(float tickTime)
        {
            totalTime = tickTime;
            // Leaves the tick limit setting as it was.
            Reset();
        }

        public void Reset()
        {
            time = 0;
            currentTicks = 0;
            completed = false;
        }
    }
}
