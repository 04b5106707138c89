using System;
using System.Collections.Generic;

namespace Power
{
    /// <summary>
    /// Plays a list of timed elements in build order; Event elements take no time and run back to
    /// back with whatever follows them.
    /// </summary>
    public class Script
    {
        enum ScriptElementType
        {
            Hold,
            Wait,
            Event,
            UpdateEvent,
            Script
        }
        /// <summary>
        /// A struct, so list entries must be read, changed and written back as a copy, as EndBuild
        /// does.
        /// </summary>
        struct ScriptElement
        {
            public ScriptElementType type;
            public float duration;
            public Script script;
            public ScriptEvent eventCallback;
            public ScriptUpdateEvent updateEventCallback;

            public float elementStartTime;

        }
        float scriptTime;
        float totalScriptTime;
        bool isRunning = false;
        bool beginCalled = false;
        int currentElement;
        float elementTime;
        List<ScriptElement> internalScript;

        public bool IsRunning { get { return isRunning; } }
        public float TotalRuntime { get { return totalScriptTime; } }

        /// <summary>
        /// Create an empty Script, that can be previously used to create or loaded from a file.
        /// </summary>
        public Script(bool callBegin)
        {
            if (callBegin) BeginBuild();
        }

        /// <summary>
        /// Begins the Build proccess which lets you input events to occur in order
        /// you add them to this class. Be sure to call EndBuild once you are done.
        ///     
        /// </summary>
        public void BeginBuild()
        {
            beginCalled = true;
            isRunning = false;
            internalScript = new List<ScriptElement>(10);
        }

        /// <summary>
        /// -Will call an event callback method
        /// </summary>
        public void Event(ScriptEvent callback)
        {
            ScriptElement e = new ScriptElement();
            e.type = ScriptElementType.Event;
            e.eventCallback = callback;
            e.duration = 0;
            internalScript.Add(e);
        }

        /// <summary>
        /// -Will call an update event callback method for the given amount of time.
        ///     This isn't blocking, in fact if an Event called after the UpdateEvent() maybe
        ///     run at the same time, just know they don't block each other.
        ///     
        /// </summary>
        public void UpdateEvent(float duration, ScriptUpdateEvent callback)
        {
            ScriptElement e = new ScriptElement();
            e.type = ScriptElementType.UpdateEvent;
            e.updateEventCallback = callback;
            e.duration = duration;
            internalScript.Add(e);
        }

        /// <summary>
        /// -Will hold the script indefinitly, until either
        ///     Pass() or Abort() are called.
        ///     
        /// </summary>
        public void Hold()
        {
            ScriptElement e = new ScriptElement();
            e.type = ScriptElementType.Hold;
            e.duration = 0;
            internalScript.Add(e);
        }

        /// <summary>
        /// -Will pause for a given amount of time, as seconds
        /// </summary>
        public void Wait(float seconds)
        {
            ScriptElement e = new ScriptElement();
            e.type = ScriptElementType.Wait;
            e.duration = seconds;
            internalScript.Add(e);
        }

        /// <summary>
        /// This will play another script until it is finished.
        /// Then continue on with the rest of this script.
        /// </summary>
        public void PlayScript(Script script)
        {
            ScriptElement e = new ScriptElement();
            e.type = ScriptElementType.Script;
            e.script = script;
            // Copies the child's length as it is now, so the child must have had EndBuild called
            // before it is added here.
            e.duration = script.TotalRuntime;
            internalScript.Add(e);
        }

        /// <summary>
        /// Once completed adding all events to this script, call this so the
        /// Start() method may be called, and so the Update() method will play the
        /// script correctly
        /// </summary>
        public void EndBuild()
        {
            beginCalled = false;
            totalScriptTime = 0;
            // Gives each element its start offset as the sum of earlier durations; e.g. Wait(1),
            // Event, Wait(2) start at 0, 1 and 1, total 3.
            for (int i = 0; i < internalScript.Count; i++)
            {
                var v = internalScript[i];
                v.elementStartTime = totalScriptTime;
                internalScript[i] = v;
                totalScriptTime += internalScript[i].duration;
            }
        }

        /// <summary>
        /// -Will begin playing the script.
        ///     This is afer BeginBuild() and EndBuild() have been called.
        ///     
        /// </summary>
        public void Start()
        {
            scriptTime = 0;
            isRunning = true;
            // isRunning is already true when these throw, so a failed Start leaves the script
            // marked as running.
            if (internalScript.Count == 0) throw new Exception("Need Script before you can play it");
            if (beginCalled) throw new Exception("End needs to be called before script can be used");
            // -1 so the first IncrementScript lands on element 0.
            currentElement = -1;
            IncrementScript();
        }

        /// <summary>
        /// Will stop the script for good or until Start() is called.
        ///     No going back if this script isn't saved
        ///     
        /// </summary>
        public void Abort()
        {
            isRunning = false;
        }

        /// <summary>
        /// Will skip the current requested item in the script.
        ///     So if Hold() was called, if this method is called
        ///     then the Script will move to the next requested item.
        ///     
        /// </summary>
        public void SkipElement()
        {
            IncrementScript();
        }

        /// <summary>
        /// Checks if the Script is currently hanging on to a
        /// Hold() event.
        /// </summary>
        public bool IsHolding()
        {
            // Throws if Start was never called, since currentElement is then 0 on an empty list or
            // out of range.
            return isRunning && internalScript[currentElement].type == ScriptElementType.Hold;
        }

        void IncrementScript()
        {
            do
            {
                currentElement++;
                if (currentElement >= internalScript.Count)
                {
                    isRunning = false;
                    break;
                }

                // Carries overshoot into the next element: with scriptTime 1.2 and a start of 1.0,
                // the element begins already 0.2 in.
                float oldTime = scriptTime - internalScript[currentElement].elementStartTime;
                elementTime = oldTime;

                switch (internalScript[currentElement].type)
                {
                    case (ScriptElementType.Script):
                        internalScript[currentElement].script.Start();
                        break;
                    case (ScriptElementType.Event):
                        internalScript[currentElement].eventCallback();
                        break;
                }

            } while (internalScript[currentElement].type == ScriptElementType.Event);
        }

        /// <summary>
        /// Need to call this every frame like your GetUpdates or your Update Method.
        ///     
        /// </summary>
        public void Update(float elapsed)
        {
            // Hold freezes scriptTime too, so time spent holding is never counted against later
            // elements.
            if (!isRunning || internalScript[currentElement].type == ScriptElementType.Hold) return;

            scriptTime += elapsed;
            elementTime += elapsed;

            // Moves on at most one timed element per frame even when elapsed covers several.
            if (elementTime >= internalScript[currentElement].duration)
            {
                IncrementScript();
            }

            // Finishing the last element ends the script, and currentElement is then past the end
            // of the list.
            if (!isRunning) return;

            switch (internalScript[currentElement].type)
            {
                case (ScriptElementType.UpdateEvent):
                    internalScript[currentElement].updateEventCallback(elapsed, elementTime);
                    break;
                case (ScriptElementType.Script):
                    internalScript[currentElement].script.Update(elapsed);
                    break;
            }
        }

    }
}
