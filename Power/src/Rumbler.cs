/*
 * Drives gamepad vibration for four controllers, each Rumbler owning one PlayerIndex and one timed
 * shake. StartTimedRumble sets a shake's length and motor strengths. The static Update calls
 * InternalUpdate on each instance every frame, which scales the strengths by the global
 * RumbleFactor and by the share of time left, so vibration fades linearly to zero. Setting
 * RumbleFactor to zero or below stops active shakes through DisableRumble.
 */
using Microsoft.Xna.Framework.Input;

namespace Power
{
    public class Rumbler
    {

        /// <summary>
        /// The overall rumble factor that is applied to all Players. Value can be 0-1
        /// </summary>
        public static float RumbleFactor
        {
            get { return rumbleFactor; }
            set
            {
                // DisableRumble runs before the new factor is stored, and StartTimedRumble ignores
                // requests while the factor stays at zero or below.
                if (value <= 0) DisableRumble();
                rumbleFactor = value;
            }
        }

        /// <summary>
        /// The current Factor for the Player
        /// </summary>
        protected float ShakeRemaining = 0f;
        private float ShakeTotalDuration = 0f;
        private float ShakeMagnitudeLow = 0f;
        private float ShakeMagnitudeHigh = 0f;
        private static float rumbleFactor = 0f;
        private Microsoft.Xna.Framework.PlayerIndex index;

        public static Rumbler[] Player = new Rumbler[] { new Rumbler(Microsoft.Xna.Framework.PlayerIndex.One),
                                                        new Rumbler(Microsoft.Xna.Framework.PlayerIndex.Two),
                                                        new Rumbler(Microsoft.Xna.Framework.PlayerIndex.Three),
                                                        new Rumbler(Microsoft.Xna.Framework.PlayerIndex.Four)};

        public Rumbler(Microsoft.Xna.Framework.PlayerIndex index)
        {
            this.index = index;
        }

        public void StartTimedRumble(float totalTime, float shakeMagnitudeLow, float shakeMagnitudeHigh)
        {
            if (rumbleFactor <= 0) return;

            // A longer shake already running keeps its timing, and each motor keeps the larger of
            // its old and new strength. Example: with 2s left, a 1s request at 0.5 low over an old
            // 0.3 leaves 2s remaining and sets low to 0.5.
            if (ShakeRemaining > totalTime)
            {
                if (shakeMagnitudeLow > ShakeMagnitudeLow) ShakeMagnitudeLow = shakeMagnitudeLow;
                if (shakeMagnitudeHigh > ShakeMagnitudeHigh) ShakeMagnitudeHigh = shakeMagnitudeHigh;
                return;
            }

            ShakeRemaining = totalTime;
            ShakeTotalDuration = totalTime;
            ShakeMagnitudeLow = shakeMagnitudeLow;
            ShakeMagnitudeHigh = shakeMagnitudeHigh;
        }

        private void InternalUpdate(float elapsed)
        {
            bool wasShaking = ShakeRemaining > 0;

            ShakeRemaining -= elapsed;

            if (ShakeRemaining > 0)
            {
                // Example: factor 1 with 0.5s left of 2s gives 0.25, so a 0.8 low motor is sent
                // 0.2.
                float intermediateTotal = rumbleFactor * ShakeRemaining / ShakeTotalDuration;
                if (intermediateTotal > 0) GamePad.SetVibration(index, ShakeMagnitudeLow * intermediateTotal, ShakeMagnitudeHigh * intermediateTotal);
            }
            else
            {
                ShakeRemaining = 0;
                ShakeTotalDuration = 0f;
                // The stop is sent only on the frame the shake ends, not on every idle frame.
                if (wasShaking) GamePad.SetVibration(index, 0, 0);
            }
        }

        public static void DisableRumble()
        {
            // The loop counter is cast to PlayerIndex, which matches because Player is filled in
            // order One to Four. Zeroing ShakeRemaining means the next InternalUpdate does not
            // send another stop.
            for (int player = 0; player < 4; player++)
            {
                if (Player[player].ShakeRemaining > 0)
                {
                    Player[player].ShakeRemaining = 0;
                    GamePad.SetVibration((Microsoft.Xna.Framework.PlayerIndex)player, 0f, 0f);
                }
            }
        }

        /// <summary>
        /// Call once per frame, with elapsed in the same units as the totalTime given to
        /// StartTimedRumble.
        /// </summary>
        public static void Update(float elapsed)
        {
            for (int i = 0; i < Player.Length; i++)
                Player[i].InternalUpdate(elapsed);
        }
    }
}
