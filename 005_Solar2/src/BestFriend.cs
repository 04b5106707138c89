/*
 * Runs a mission around an asteroid that spawns 3000 units from the player with a mass of 15. The
 * mission succeeds when FriendLeveledUp receives that same asteroid, and fails if the asteroid is
 * destroyed or if the player dies, aborts, respawns or switches to a body of another type. Begin
 * spawns the asteroid, clears and quarantines the area around it and opens a popup, Update keeps
 * the popup's mass counter current, and Reset clears state and fades the popup.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class BestFriend : Mission
    {
        public Body body;
        private RightPopup popup;

        public BestFriend(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_bestFriend", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public void FriendLeveledUp(Asteroid asteroid)
        {
            // This is a reference comparison, so only the asteroid created in Begin counts; any
            // other asteroid leveling up is ignored.
            if (asteroid == this.body)
            {
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_bestfriend_success"), 8f);
            }
        }
        public override void Update(float elapsed)
        {
            // Reset nulls body and popup together, so this check keeps Update from writing to the
            // popup once the mission is over. The text is cleared in place and rewritten every
            // frame; for example, a mass of 17.8 shows as 17/20.
            if (body != null && body.isActive)
            {
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", (int)Math.Floor(body.mass), 20);
            }
        }
        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 8, Strung.Get("mission_bestfriend_message1"), true, null);
            api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_bestfriend_message2"), false);

            // Measured from SafePlayerPosition, not the camera centre, and 3000 units past the
            // screen edge in a random direction.
            Vector2 pos = this.world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3000f);

            world.DespawnAllAroundPoint(pos, 2000f);
            // The despawn and the NoSolarSystems quarantine use the same 2000-unit radius around
            // the spawn point.
            api.AddQuarantine(QuarantineType.NoSolarSystems, pos, 2000f);
            
            body = Asteroid.NewAsteroid(this.world.asteroids, pos, AsteroidType.Normal);
            body.mass = 15f;

            api.AddMissionObject(body);

            api.AddSimpleIndicator(body, Color.White, 0.6f);
            api.MonitorDestruction(0, AsteroidDead, body);

            popup = this.world.RightInterface.AddBasicPopup(58, Strung.Get("mission_bestfriend_popup"), null, 0f);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            // The (int) cast truncates toward zero, which matches Math.Floor in Update for a
            // positive mass, so the popup first reads 15/20.
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", (int)body.mass, 20);
        }

        private void AsteroidDead(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_bestfriend_fail2"), 8f);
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
                    if (this.world.Player.Control != null && !PlayerIsRequiredType())
                        api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // Unlike the assassin missions, a player death ends this mission at once and
                    // queues a timed failure message.
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_bestfriend_dead"), 8f);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            // These calls clear every indicator, mission object and quarantine, not only the ones
            // Begin added.
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;

            if (popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }
        }
    }
}
