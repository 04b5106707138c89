using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Power {
    public class Rumbler
    {
        /// <summary>
        /// For gamepads, being able to turn off rumble is nice.
        /// </summary>
        public static bool RumbleActive
        {
            get
            {
                return rumbleActive;
            }
            // Turning rumble off stops all pads at once; turning it on resumes only with the next
            // update.
            set
            {
                if (rumbleActive && !value)
                {
                    DisableRumble();
                }
                rumbleActive = value;
            }
        }
        private static bool rumbleActive = true;

        public static Rumbler[] Player = new Rumbler[]
        {
            new Rumbler(PlayerIndex.One),
            new Rumbler(PlayerIndex.Two),
            new Rumbler(PlayerIndex.Three),
            new Rumbler(PlayerIndex.Four)
        };

        private PlayerIndex index;

        private float ShakeRemaining;

        private float ShakeTotalDuration;

        private float ShakeMagnitudeLow;

        private float ShakeMagnitudeHigh;

        public Rumbler(PlayerIndex index)
        {
            this.index = index;
        }
        
        /// <summary>
        /// A longer shake already running keeps its timing and only raises its magnitudes;
        /// otherwise the new shake replaces it completely.
        /// </summary>
        public void StartTimedRumble(float totalTime, float shakeMagnitudeLow, float shakeMagnitudeHigh)
        {
            if (ShakeRemaining > totalTime)
            {
                // if the current shake is more powerful than this one
                // go ahead and just get the new magnitude
                if (shakeMagnitudeLow > this.ShakeMagnitudeLow)
                {
                    this.ShakeMagnitudeLow = shakeMagnitudeLow;
                }
                if (shakeMagnitudeHigh > this.ShakeMagnitudeHigh)
                {
                    this.ShakeMagnitudeHigh = shakeMagnitudeHigh;
                }
            }
            else
            {
                // if not, then we should replace all the parameters
                this.ShakeRemaining = totalTime;
                this.ShakeTotalDuration = totalTime;
                this.ShakeMagnitudeLow = shakeMagnitudeLow;
                this.ShakeMagnitudeHigh = shakeMagnitudeHigh;
            }
        }

        /// <summary>
        /// Call this before the update loop.
        /// </summary>
        private void InternalUpdate(float elapsed)
        {
            ShakeRemaining -= elapsed;
            if(ShakeRemaining > 0f)
            {
                // Strength fades linearly with the time left. Example: a 2 second shake with 0.5
                // seconds left runs at a quarter of its magnitude.
                float percentPerSecond = ShakeRemaining / ShakeTotalDuration;
                if (rumbleActive)
                {
                    GamePad.SetVibration(index, this.ShakeMagnitudeLow * percentPerSecond, this.ShakeMagnitudeHigh * percentPerSecond);
                }
            }
            else
            {
                // Timers are clamped to zero so the next shake starts cleanly, and idle pads keep
                // getting zero vibration each update.
                ShakeRemaining = 0f;
                ShakeTotalDuration = 0f;
                // Set the gamepad to Vibrate.  If xInput can't vibrate it will just continue on
                // normal.
                if (rumbleActive)
                {
                    GamePad.SetVibration(index, 0f, 0f);
                }
            }
        }
        
        /// <summary>
        /// Called when the player selects a menu option and wants the menu item to stop rumbling.
        /// </summary>
        public static void DisableRumble()
        {
            // we should also set GamePad vibration, as we also don't want it to loop.
            for (int i = 0; i < 4; ++i) {
                GamePad.SetVibration((PlayerIndex)i, 0f, 0f);
            }
        }

        /// <summary>
        /// Call once per frame with elapsed seconds to advance all four pads.
        /// </summary>
        public static void Update(float elapsed)
        {
            for (int i = 0; i < Player.Length; ++i)
            {
                Player[i].InternalUpdate(elapsed);
            }
        }
    }
}
