/*
 * Plays a timed sequence of steps: waits, one-shot callbacks, callbacks run each frame for a span,
 * pauses that last until skipped, and nested scripts. Steps are recorded between BeginBuild and
 * EndBuild, which gives each step a start time equal to the sum of earlier durations. Start then
 * enters the first step and Update advances time each frame. Entering a step sets its elapsed time
 * to the script clock minus that start time, so overshoot carries forward, and zero-length Event
 * steps fire at once in a chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Power
{
    public delegate void ScriptEvent();
    public delegate void ScriptUpdateEvent(float elapsed, float totalTime);

    public class Script
    {
        enum ScriptElementType
        {
            Hold, Wait, Event, UpdateEvent, Script
        }

        struct ScriptElement
        {
            public ScriptElementType type;
            public float duration;
            public Script script;
            public ScriptEvent eventCallback;
            public ScriptUpdateEvent updateEventCallback;
            public float elementStartTime;
        }

        private bool isRunning;
        public bool IsRunning
        {
            get { return isRunning; }
        }
        /// <summary>
        /// Clock of the running script; it does not advance while a Hold step is current.
        /// </summary>
        float scriptTime;
        float totalScriptTime;
        public float TotalRuntime
        {
            get { return totalScriptTime; }
        }

        int currentElement;
        /// <summary>
        /// Time spent in the current step; for UpdateEvent steps it is passed to the callback as
        /// its second argument.
        /// </summary>
        float elementTime;
        List<ScriptElement> internalScript;
        bool beginCalled;

        public Script(bool callBegin)
        {
            if (callBegin)
                BeginBuild();
        }

        public void BeginBuild()
        {
            beginCalled = true;
            isRunning = false;
            internalScript = new List<ScriptElement>(10);
        }

        public void Event(ScriptEvent callback)
        {
            ScriptElement sElement = new ScriptElement();
            sElement.type = ScriptElementType.Event;
            sElement.eventCallback = callback;
            sElement.duration = 0;
            internalScript.Add(sElement);
        }

        public void UpdateEvent(float duration, ScriptUpdateEvent callback)
        {
            ScriptElement sElement = new ScriptElement();
            sElement.type = ScriptElementType.UpdateEvent;
            sElement.updateEventCallback = callback;
            sElement.duration = duration;
            internalScript.Add(sElement);
        }

        public void Hold()
        {
            ScriptElement sElement = new ScriptElement();
            sElement.type = ScriptElementType.Hold;
            sElement.duration = 0;
            internalScript.Add(sElement);
        }

        public void Wait(float seconds)
        {
            ScriptElement sElement = new ScriptElement();
            sElement.type = ScriptElementType.Wait;
            sElement.duration = seconds;
            internalScript.Add(sElement);
        }

        public void PlayScript(Script script)
        {
            ScriptElement sElement = new ScriptElement();
            sElement.type = ScriptElementType.Script;
            sElement.script = script;
            // Takes the child's TotalRuntime at this moment, so EndBuild must already have run on
            // the child; a child that was never built counts as zero length.
            sElement.duration = script.TotalRuntime;
            internalScript.Add(sElement);
        }
        
        public void EndBuild()
        {
            beginCalled = false;
            totalScriptTime = 0f;
            for (int index = 0; index < internalScript.Count; index++)
            {
                // ScriptElement is a struct, so the indexer returns a copy that is edited and then
                // stored back. Example: durations 1, 0, 2 give start times 0, 1, 1 and a total of
                // 3.
                ScriptElement current = internalScript[index];
                current.elementStartTime = totalScriptTime;
                internalScript[index] = current;
                totalScriptTime += internalScript[index].duration;
            }
        }

        public void Start()
        {
            scriptTime = 0;
            isRunning = true;
            if (internalScript.Count == 0)
            {
                throw new Exception("Need Script before you can play it");
            }

            if (beginCalled)
            {
                throw new Exception("End needs to be called before script can be used");
            }
            // Begins one before the first step so IncrementScript lands on index 0 and runs any
            // leading Event steps straight away.
            currentElement = -1;
            IncrementScript();
        }

        public void Abort()
        {
            isRunning = false;
        }

        public void SkipElement()
        {
            IncrementScript();
        }

        public bool IsHolding()
        {
            // isRunning is checked first because after the last step the index equals the list
            // count and cannot be read.
            return (isRunning && internalScript[currentElement].type == ScriptElementType.Hold);
        }

        void IncrementScript()
        {
            while (true)
            {
                currentElement++;
                if (currentElement >= internalScript.Count)
                {
                    isRunning = false;
                    return;
                }
                // Carries overshoot: with Wait(1) then UpdateEvent(2), an Update of 1.2 seconds
                // moves to the second step with elementTime already 0.2.
                float offset = scriptTime - internalScript[currentElement].elementStartTime;
                elementTime = offset;
            
                switch (internalScript[currentElement].type)
                {
                    case ScriptElementType.Script:
                        ScriptElement current1 = internalScript[currentElement];
                        current1.script.Start();
                        break;
                    case ScriptElementType.Event:
                        ScriptElement current2 = internalScript[currentElement];
                        current2.eventCallback();
                        break;
                }

                if (internalScript[currentElement].type != ScriptElementType.Event)
                    return;
            }
        }

        public void Update(float elapsed)
        {
            if (!isRunning) return;
            // A Hold step freezes the script clock until SkipElement is called.
            if (internalScript[currentElement].type == ScriptElementType.Hold) return;

            scriptTime += elapsed;
            elementTime += elapsed;
            // Only one advance happens per call: if 3 seconds pass over two Wait(1) steps, the
            // second step starts with elementTime 2 and is left on the next Update.
            if (elementTime >= internalScript[currentElement].duration)
            {
                IncrementScript();
            }
            // Advancing past the last step ends the script, and the step index is then out of
            // range.
            if (!isRunning) return;

            // This runs after any advance, so on the frame a step ends it is the next step that
            // gets its callback or nested Update.
            switch (internalScript[currentElement].type)
            {
                case ScriptElementType.UpdateEvent:
                    ScriptElement current = internalScript[currentElement];
                    current.updateEventCallback(elapsed, elementTime);
                    break;
                case ScriptElementType.Script:
                    internalScript[currentElement].script.Update(elapsed);
                    break;
            }
        }
    }
}
