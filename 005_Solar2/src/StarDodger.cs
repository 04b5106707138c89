/*
 * Survival mission. After a start delay it keeps sending large stars at the player and succeeds
 * when a countdown of totalTime (20) runs out. Begin shows the briefing and a popup. Update
 * rewrites the popup each frame with the remaining whole time, but only spawns stars and counts
 * down once begun is set. Reset fades the popup and restores the timers, the flag and the
 * countdown.
 */
using System;
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class StarDodger : Mission
    {
        /// <summary>
        /// Set when startTimer first fires, and gates both spawning and the countdown.
        /// </summary>
        bool begun;
        const float totalTime = 20;
        RightPopup popup; 

        Timer startTimer = new Timer(8, 1);
        Timer spawnTimer = new Timer(1.5f);
        float timeLeft = totalTime;

        public StarDodger(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_starDodger", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (!begun && startTimer.Update(elapsed))
                begun = true;

            // Spawning is skipped while the star pool reports it is empty.
            if (begun && spawnTimer.Update(elapsed) && !world.stars.objects.IsPoolEmpty())
            {
                float angle = 0;

                // Above a speed of 100, stars come from ahead of the player's direction of travel,
                // within Pi/8 either side. Slower players get a random angle.
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100)
                    angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-(MathHelper.Pi / 8), MathHelper.Pi / 8);
                else
                    angle = Funk.RandAngle();

                // Each star starts 100 beyond the screen and is aimed at the player with speed 200
                // to 400 and a spread of 200.
                Vector2 basePosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 100);
                Star star = Star.NewStar(world.stars, basePosition, Create.RandLargeStarMass());
                Vector2 direction = api.SafePlayerPosition() - basePosition;
                Power.Funk.SafeNormalize(ref direction);
                star.velocity = Power.Funk.RandSpread(direction, Power.Funk.RandFloat(200, 400), 200);
            }

            if (begun)
            {
                timeLeft -= elapsed;

                // Math.Round uses banker's rounding, so 19.6 shows 20 and 2.5 shows 2. Negative
                // values are clamped to 0 for display.
                int wholeTimeLeft = (int)System.Math.Round(timeLeft);

                if (wholeTimeLeft < 0)
                    wholeTimeLeft = 0;

                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}", wholeTimeLeft);

                // The display reads 0 once timeLeft drops below 0.5, but success waits until
                // timeLeft itself is below zero.
                if (timeLeft < 0)
                {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_stardodger_success"), 8, null);
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 8, Strung.Get("mission_stardodger_message1"), false, null);

            // Update writes to this popup every frame once begun, so it relies on Begin having
            // created it.
            popup = world.RightInterface.AddBasicPopup(59, Strung.Get("missions_timeremaining"), null);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}", (int)timeLeft);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType()) // wrong body selected
                        api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_stardodger_fail"), 8, null);
                    break;
            }
        }

        public override void Reset()
        {
            startTimer.Reset();
            spawnTimer.Reset();
            if (popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }

            begun = false;
            // Restoring timeLeft and begun lets a restarted run count down the full 20 again.
            timeLeft = totalTime;
        }
    }
}
