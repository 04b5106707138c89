/*
 * Runs a timed defence challenge in which the player is a heavily armed planet with maxed life.
 * After the scheduled StartChallenge, Update counts up to 60 seconds while enemy fleets arrive one
 * after another. Each fleet is larger than the last and spawns only when the previous one is
 * destroyed. The run ends at 60 seconds, when mass falls below 80, when evolved life is lost, or
 * on destruction, and the last recorded kill count becomes the result.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    public class PlanetSurvivalChallenge : ChallengeMission
    {
        const int totalTime = 60;

        bool begun = false;
        float time = 0F;
        RightPopup popup = null;

        int latestKills = 0;

        int strikerCount = 8;
        int capitalCount = 2;
        int heavyCount = 2;

        public PlanetSurvivalChallenge(World world)
            : base(world, "c_planetSurvival", "s_planetSurvival", 20, 40, 60, false, false)
        {

        }

        public override void Update(float elapsed)
        {
            if(begun && !challengeFinished)
            {
                time += elapsed;
                // Kills are copied only while life exists, so latestKills keeps the count from
                // just before life was lost.
                if((world.Player.Control as Planet).life.HasEvolvedLife)
                {
                    latestKills = (world.Player.Control as Planet).life.kills;
                }
                // Mass starts at 90, so losing more than 10 ends the run.
                if(world.Player.Control.mass < 80 || !(world.Player.Control as Planet).life.HasEvolvedLife)
                {
                    MissionOver();
                }
                else if(time >= totalTime)
                {
                    MissionOver();
                }
                else
                {
                    popup.UnderBox.ClearText();
                    // Remaining time in whole milliseconds; at time 42.3 this is about 17700.
                    FormatTimeAppendToStringBuilder((int)Math.Floor((totalTime - time) * 1000),
                        ref popup.UnderBox.TextBuilder);
                }
            }
        }

        protected override Body InitPlayerSystem()
        {
            Vector2 pos = RandomSpawnPoint(6000);
            Planet p = Planet.NewPlanet(world.planets, pos, 90);
            Create.MaxedLife(ref Create.TempLifeValues);
            Create.TempLifeValues.turrets = 15;
            Create.TempLifeValues.capitals = 10;
            Create.TempLifeValues.strikers = 10;
            p.life.SetLife(ref Create.TempLifeValues);
            p.shield.SetFullStrength();
            return p;
        }

        protected override void InitPhysicsOptions()
        {
            GameStats.Adjust_ExtraShips_Factor.SetOverride(true, 10);
            GameStats.Adjust_ExtraTurrets_Factor.SetOverride(true, 10);
            GameStats.Adjust_LifeCreationTime_Factor.SetOverride(true, 0.1F);
        }

        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8, null);
            world.DespawnAllOffscreen(400);
            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);
            api.AddTimedEvent(new MissionAPI.TimedEvent(StartChallenge), 0, 4);

            world.Music.PlayAmbient();
            world.Music.PlayTrack("music_constel", true);
        }

        protected void StartChallenge(int msgID)
        {
            popup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_timeleft"), null, 0);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            FormatTimeAppendToStringBuilder((int)Math.Floor((totalTime - time) * 1000),
                ref popup.UnderBox.TextBuilder);

            begun = true;
            SpawnFleetOnCounts();
        }

        private void SpawnFleetOnCounts()
        {
            // Fleets arrive from one of two opposite sides beyond the screen, angle 0 or π, chosen
            // at random.
            float angle = Funk.Coin() ? 0 : (float)Math.PI;
            Vector2 pos = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 400);
            // The first argument is the total ship count divided by 4 with integer division. The
            // first fleet gives 12 / 4 = 3. The second fleet (13 strikers, 4 capitals, 3 heavies)
            // gives 20 / 4 = 5.
            api.SpawnXenosFleet((strikerCount + capitalCount + heavyCount) / 4,
                new MissionAPI.MonitorEvent(FleetDestroyed), strikerCount, capitalCount, heavyCount, pos, 300);
        }

        /// <summary>
        /// Monitor callback for a destroyed fleet. It enlarges the counts and spawns the next
        /// fleet, so this chain tracks one fleet at a time.
        /// </summary>
        private void FleetDestroyed(int msgID)
        {
            strikerCount += 5;
            capitalCount += 2;
            heavyCount++;
            SpawnFleetOnCounts();
        }

        private void MissionOver()
        {
            MissionDone(2, latestKills);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);
            MissionFailControlChanged(reason);

            if(reason == MissionFailReason.PlayerDestroyed && !challengeFinished)
            {
                MissionOver();
            }
        }

        /// <summary>
        /// Restores the starting fleet sizes, so a retry begins again with 8, 2 and 2.
        /// </summary>
        protected override void ResetChallenge()
        {
            if(popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }
            time = 0F;
            begun = false;
            latestKills = 0;
            strikerCount = 8;
            capitalCount = 2;
            heavyCount = 2;
        }
    }
}
