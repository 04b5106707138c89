/*
 * Switches between numbered states, each a set of Begin, Update and TimeElapsed callbacks:
 * ChangeToState makes one current and calls its Begin with 0, and Update then forwards elapsed
 * time to it every frame.
 */
using System.Collections.Generic;

namespace Power
{
    public delegate void StateDelegate(float elapsed);

    public class StateManager
    {
        class State
        {
            public StateDelegate Begin;
            public StateDelegate Update;
            public StateDelegate TimeElapsed;

            public State(StateDelegate Begin, StateDelegate Update, StateDelegate TimeElapsed)
            {
                this.Begin = Begin;
                this.Update = Update;
                this.TimeElapsed = TimeElapsed;
            }
        }

        public int ActiveState;
        Dictionary<int, State> states = new Dictionary<int, State>();
        State activeState;
        float time;
        float totalTime;
        bool useTimer;

        public StateManager()
        {
        }

        public void AddState(int index, StateDelegate Begin, StateDelegate Update, StateDelegate TimeElapsed)
        {
            // Dictionary.Add throws ArgumentException if the index is already used.
            states.Add(index, new State(Begin, Update, TimeElapsed));
        }

        public void ChangeToState(int newIndex, float totalTime)
        {
            // This call resets the timer, so the timed settings must be applied after it; Begin
            // therefore runs before the timer is armed.
            ChangeToState(newIndex);
            useTimer = true;
            this.totalTime = totalTime;
        }

        public void ChangeToState(int newIndex)
        {
            time = 0f;
            useTimer = false;
            activeState = states[newIndex];
            ActiveState = newIndex;
            if (activeState.Begin != null)
            {
                activeState.Begin(0);
            }
        }

        public void Update(float elapsed)
        {
            if (activeState == null)
                return;
            time += elapsed;
            // Once a timed state's time passes totalTime, TimeElapsed replaces Update on every
            // later frame until the state changes; with no TimeElapsed, Update keeps running.
            if (useTimer && time > totalTime && activeState.TimeElapsed != null)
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
