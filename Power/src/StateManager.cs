/*
 * Runs one state at a time, chosen by an integer key from registered sets of Begin, Update and
 * TimeElapsed callbacks. ChangeToState resets the clock, switches state and calls Begin with 0.
 * Its overload with totalTime also arms a timer, after which Update calls TimeElapsed instead of
 * the state's Update.
 */
using System.Collections.Generic;

namespace Power
{
    public class StateManager
    {
        class State
        {
            public StateDelegate Begin = null;
            public StateDelegate Update = null;
            public StateDelegate TimeElapsed = null;

            public State(StateDelegate Begin, StateDelegate Update, StateDelegate TimeElapsed)
            {
                this.Begin = Begin;
                this.Update = Update;
                this.TimeElapsed = TimeElapsed;
            }

        }
        public int ActiveState = 0;

        Dictionary<int, State> states = new Dictionary<int, State>();
        State activeState = null;

        float time = 0f;
        float totalTime = 0f;
        bool useTimer = false;

        public void AddState(int index, StateDelegate Begin, StateDelegate Update, StateDelegate TimeElapsed)
        {
            // Dictionary.Add throws if the key is already registered.
            states.Add(index, new State(Begin, Update, TimeElapsed));
        }

        public void ChangeToState(int newIndex, float totalTime)
        {
            // This call clears useTimer, so the timer must be armed after it.
            ChangeToState(newIndex);
            useTimer = true;
            this.totalTime = totalTime;
        }

        public void ChangeToState(int newIndex)
        {
            time = 0;
            useTimer = false;
            // An unregistered key throws KeyNotFoundException.
            activeState = states[newIndex];
            ActiveState = newIndex;

            if (activeState.Begin != null) activeState.Begin(0);
        }

        public void Update(float elapsed)
        {
            if (activeState == null) return;

            time += elapsed;
            // Once expired, TimeElapsed runs every frame until the state changes. Without a
            // TimeElapsed callback, the state's Update keeps running.
            if(useTimer && time > totalTime && activeState.TimeElapsed!=null)
            {
                activeState.TimeElapsed(elapsed);
            }
            else
            {
                activeState.Update(elapsed);
            }
        }
    }
}
