/*
 * Runs three story missions and the helper that makes boss stars throw planets. DuelStar4 builds a
 * star system far from the player and succeeds after three destruction callbacks from the stars
 * orbiting its centre. It fails if the player flies away from a remaining star after first
 * reaching the system. FinalBossMessage is a side mission that queues a chain of input messages.
 * FinalBoss surrounds a BossMultiStar with seven shielded stars and two black holes and ends the
 * stage once all seven stars are gone. Each FinalBoss star slot owns a BossFiringMechanism that
 * cycles through spawning a planet, speeding up its orbit and releasing it toward the player.
 */
namespace Solar2
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;
    using Microsoft.Xna.Framework.Content;
    using SpriteSheetRuntime;
    using Power;

    /// <summary>
    /// Mission flow: Begin sets up the system and its monitors, Update watches whether the player
    /// has left, the monitor callbacks count kills, and Reset undoes the API registrations so Begin
    /// can run again.
    /// </summary>
    public class DuelStar4 : Mission
    {
        /// <summary>
        /// Central star created by Begin. It stays null until Begin runs and again after Reset, and
        /// Update uses that null to do nothing.
        /// </summary>
        private Body body;
        /// <summary>
        /// Stars orbiting the central star that are being watched for running away. EnemyDefeated
        /// removes stars from this list once they are no longer active.
        /// </summary>
        private List<Body> activeStars = new List<Body>(3);
        /// <summary>
        /// Counts destruction callbacks. The mission succeeds exactly when this reaches 3.
        /// </summary>
        private int deadStars;
        /// <summary>
        /// One-way latch. It is set once the central star has come near the screen, and only after
        /// that does the run-away check start.
        /// </summary>
        private bool wasOnScreen;
        /// <summary>
        /// True only if the player began as a star with no planets. A black-hole suck clears it,
        /// and it decides whether HoboStarCheck runs on success.
        /// </summary>
        private bool startedWithNoPlanetsAndSingleStar;

        public DuelStar4(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_duelStar4", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (body != null)
            {
                // Until the player has come within a 300 margin of the central star, nothing can
                // fail. A player who starts far away is therefore not failed at once.
                if (!wasOnScreen)
                {
                    if (world.Camera.OnScreen(body.position, 300f))
                    {
                        wasOnScreen = true;
                    }
                }
                else
                {
                    foreach (Body star in activeStars)
                    {
                        // If any remaining star drifts beyond a 4000 margin of the screen, the
                        // mission fails with the run-away message. The break stops at the first
                        // such star, so EndMission is called once per frame.
                        if (!world.Camera.OnScreen(star.position, 4000f))
                        {
                            api.EndMission(false);
                            api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_duelstar4_run"), 8);
                            break;
                        }
                    }
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_duelstar4_message1"), false, null);

            // Places the system 5000 beyond the screen from the player's safe position, in a
            // random direction. It then clears a 4000 radius there and quarantines it.
            Vector2 pos = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 5000);
            world.DespawnAllAroundPoint(pos, 4000f);
            api.AddQuarantine(QuarantineType.Nothing, pos, 4000f);

            float planetOrbitDistance;
            // CustomMassValue is set before Create.CustomMass is passed to createCustomStar, which
            // gives the star a mass of 2200.
            Create.CustomMassValue = 2200;
            body = world.God.Create.createCustomStar(pos, 3, Create.CustomMass, out planetOrbitDistance);
            // planetOrbitDistance is passed by ref, so each of the ten createCustomPlanet calls
            // can move it outward for the next planet.
            for (int i = 0; i < 10; i++)
            {
                Planet planet = world.God.Create.createCustomPlanet(body, ref planetOrbitDistance, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
            }
            world.God.Create.createRandomStarShields(body, 0.5f);
            // The orbit tree is rearranged after all planets and shields exist. The distance it
            // writes out is not used afterwards.
            world.Orbits.ArrangeOrbitTree(body, out planetOrbitDistance);

            // Only bodies of type Star orbiting the centre become enemies. Each one gets a
            // destruction callback, a mission object, a white indicator, a black-hole-suck
            // callback and a place in activeStars.
            for (int i = 0; i < body.moonOrbits.Count; i++)
            {
                if (body.moonOrbits[i].moon.bodyType == BodyType.Star)
                {
                    api.MonitorDestruction(0, EnemyDefeated, body.moonOrbits[i].moon);
                    api.AddMissionObject(body.moonOrbits[i].moon);
                    api.AddSimpleIndicator(body.moonOrbits[i].moon, Color.White, 0.7f);
                    api.MonitorBlackHoleSuck(0, BlackHoleSuck, body.moonOrbits[i].moon);
                    activeStars.Add(body.moonOrbits[i].moon);
                }
            }

            // The central star is a mission object but is not monitored, so its loss never counts
            // toward deadStars.
            api.AddMissionObject(body);

            // The mission timer starts only for a planetless star player. EnemyDefeated still
            // calls EndMissionTimer either way.
            if (world.Player.Control.PlanetsInOrbit() == 0 && world.Player.isType(BodyType.Star))
            {
                startedWithNoPlanetsAndSingleStar = true;
                world.WorldObjectives.BeginMissionTimer();
            }
            else
            {
                startedWithNoPlanetsAndSingleStar = false;
            }
        }

        /// <summary>
        /// Called by the destruction monitor once per destroyed star. The list is scanned backwards
        /// so that RemoveAt does not skip the element after a removed one.
        /// </summary>
        private void EnemyDefeated(int eventID)
        {
            deadStars++;
            for (int i = activeStars.Count - 1; i >= 0; i--)
            {
                if (!activeStars[i].isActive)
                {
                    activeStars.RemoveAt(i);
                }
            }
            // On the third kill the timer is stopped. Its time is passed to HoboStarCheck only if
            // the planetless-star flag survived and default god mode was in use.
            if (deadStars == 3)
            {
                float missionTime = world.WorldObjectives.EndMissionTimer();
                if (startedWithNoPlanetsAndSingleStar && api.WasDefaultGodMode())
                {
                    world.WorldObjectives.HoboStarCheck(missionTime);
                }
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_duelstar4_success"), 8);
            }
        }

        /// <summary>
        /// Any monitored star being sucked into a black hole disqualifies the run from the
        /// planetless-star check.
        /// </summary>
        private void BlackHoleSuck(int eventID)
        {
            startedWithNoPlanetsAndSingleStar = false;
        }

        /// <summary>
        /// Abort and ManualRespawn end the mission quietly. A control change fails it only when the
        /// newly controlled body is not the required type. Destruction ends it with a second
        /// argument of true and shows the failure message.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;

                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                    }
                    break;

                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_duelstar4_fail"), 8);
                    break;
            }
        }

        /// <summary>
        /// Clears monitors, indicators, mission objects and quarantine, then returns every field to
        /// its pre-Begin value so that a later Begin starts from an empty activeStars and zero
        /// kills.
        /// </summary>
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;
            wasOnScreen = false;
            deadStars = 0;
            activeStars.Clear();
            startedWithNoPlanetsAndSingleStar = false;
        }
    }

    /// <summary>
    /// Side mission that starts itself as soon as no message is showing and the player controls a
    /// body. It then plays a three-message chain, and the last message leads into WhichBody.
    /// </summary>
    public class FinalBossMessage : SideMission
    {
        public FinalBossMessage(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_finalBossMessage", requiredPlayerBodyType, requiredMissions)
        {
        }

        public override void UpdateSideMission(float elapsed)
        {
            // Both conditions are polled every update, so the mission begins on the first frame
            // they hold together.
            if (false == api.HasActiveMessage() && world.Player.Control != null)
            {
                api.BeginMission(this);
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            // The third message passes WhichBody as its callback, which continues the chain. The
            // first two messages have no callback.
            api.AddInputMessageToQueue(0, 2, Strung.Get("mission_finalbossmessage_message1"), true, null);
            api.AddInputMessageToQueue(0, 1, Strung.Get("mission_finalbossmessage_message2"), true, null);
            api.AddInputMessageToQueue(0, 8, Strung.Get("mission_finalbossmessage_message3"), true, WhichBody);
        }

        /// <summary>
        /// Star and MultiStar players go straight to FinalSuccessMessage with event id 0. Any other
        /// body type first gets a fourth message whose callback is FinalSuccessMessage.
        /// </summary>
        private void WhichBody(int eventID)
        {
            if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar))
            {
                FinalSuccessMessage(0);
            }
            else
            {
                api.AddInputMessageToQueue(0, 2, Strung.Get("mission_finalbossmessage_message4"), false, FinalSuccessMessage);
            }
        }

        /// <summary>
        /// Only Abort is handled, and it ends the side mission as a success. Other fail reasons are
        /// ignored.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.Abort)
            {
                api.EndMission(true);
            }
        }
    }

    /// <summary>
    /// Boss fight. Begin builds the formation, Update pins it in place and drives the firing
    /// mechanisms, StarDestroyed counts losses, and Reset calls DestroyAll. Draw links the
    /// surviving stars with lines.
    /// </summary>
    public class FinalBoss : Mission, IDrawableObject
    {
        /// <summary>
        /// Created once in the constructor and reused for every attempt. ActivateBoss turns it on
        /// and DestroyAll removes it.
        /// </summary>
        private BossMultiStar boss;
        /// <summary>
        /// One slot per formation point. A null slot means the star was destroyed or removed. The
        /// index matches relativeStarPositions and firingMechanisms.
        /// </summary>
        private Body[] bossStars = new Body[7];
        private BlackHole[] blackHoles = new BlackHole[2];
        /// <summary>
        /// Offsets in unscaled units, multiplied by sizeFactor. For example, (-40, -9) becomes
        /// (-1200, -270) from bossPosition.
        /// </summary>
        private Vector2[] relativeStarPositions = new Vector2[] { new Vector2(-40, -9), new Vector2(-18, -30), new Vector2(18, -30), new Vector2(40, -9), new Vector2(32, 18), new Vector2(0, 30), new Vector2(-32, 18) };
        /// <summary>
        /// Black hole offsets, also scaled by 30. For example, (-16, -6) becomes (-480, -180).
        /// </summary>
        private Vector2[] relativeBlackHolePositions = new Vector2[] { new Vector2(-16, -6), new Vector2(16, -6) };
        private BossFiringMechanism[] firingMechanisms = new BossFiringMechanism[7];
        private Timer planetSpawnTimer = new Timer(20);
        private Vector2 bossPosition = Vector2.Zero;
        private bool wasOnScreen;
        private const float sizeFactor = 30;
        /// <summary>
        /// Taken from the player at Begin. When set, it gives heavier stars, stronger black holes
        /// and capture-proof specials on stars and on fired planets.
        /// </summary>
        private bool darkMatterBoss;
        /// <summary>
        /// Starts equal to darkMatterBoss. Update clears it for good once the player stops being
        /// default god or dark matter, and it is checked only at the seventh kill.
        /// </summary>
        private bool darkChampionActive;

        public FinalBoss(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_finalBoss", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
            // Every mechanism spawns through SpawnPlanetToFire, fires at an orbit speed of 800,
            // and speeds up by 500 per second.
            boss = new BossMultiStar(world, world.Graphics);
            for (int i = 0; i < bossStars.Length; i++)
            {
                firingMechanisms[i] = new BossFiringMechanism(SpawnPlanetToFire, 800, 500);
            }
        }

        /// <summary>
        /// Builds the projectile for a firing mechanism. A planet of random mass is placed 50
        /// beyond the parent's systemRadius at a random angle, and an orbit is started at that same
        /// angle. The orbit is returned so the mechanism can spin it up.
        /// </summary>
        private Orbit SpawnPlanetToFire(Body parent)
        {
            float currentOrbitDist = parent.systemRadius;
            float rand = Funk.RandAngle();
            Vector2 varySpawnPosition = Funk.Polar(rand, currentOrbitDist + 50f) + parent.position;
            Planet newPlanet = Planet.NewPlanet(world.planets, varySpawnPosition, (float)Create.RandPlanetMass());
            if (darkMatterBoss)
            {
                newPlanet.AddSpecials(2, (int)Item.Bool.CaptureProof);
            }
            Orbit spawnOrbit = world.Orbits.InitiateOrbit(parent, newPlanet, Create.OrbitSpeed(), rand);
            // The parent's tree is rearranged so the new orbit fits among its existing ones. This
            // also overwrites currentOrbitDist.
            world.Orbits.ArrangeOrbitTree(parent, out currentOrbitDist);
            // The target scale is stored in easedScale before scale is overwritten with 0.0001.
            // The planet therefore starts almost invisible with its full size as the eased goal.
            newPlanet.easedScale.AbsoluteValue = 0.0001f;
            newPlanet.easedScale.Value = newPlanet.scale;
            newPlanet.scale = 0.0001f;
            return spawnOrbit;
        }

        public override void Update(float elapsed)
        {
            if (boss.isActive)
            {
                boss.Update(elapsed);
                // Moves the boss a sixth of the remaining gap each frame. For example, a 600
                // offset closes by 100, then by about 83. Zeroing velocity stops physics from
                // carrying it away.
                Vector2 diff = bossPosition - boss.position;
                boss.position += diff / 6;
                boss.velocity = Vector2.Zero;
            }
            // Black holes are re-pinned to their scaled offsets each frame. An inactive one is
            // dropped to null and is never touched again.
            for (int i = 0; i < blackHoles.Length; i++)
            {
                if (blackHoles[i] != null)
                {
                    if (!blackHoles[i].isActive)
                    {
                        blackHoles[i] = null;
                    }
                    else
                    {
                        blackHoles[i].position = bossPosition + relativeBlackHolePositions[i] * sizeFactor;
                        blackHoles[i].velocity = Vector2.Zero;
                    }
                }
            }

            // Same latch as DuelStar4, with a 300 margin to arm it and 8000 to fail.
            if (!wasOnScreen)
            {
                if (world.Camera.OnScreen(bossPosition, 300f))
                {
                    wasOnScreen = true;
                }
            }
            else
            {
                if (!world.Camera.OnScreen(bossPosition, 8000f))
                {
                    api.EndMission(false);
                    api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_finalboss_fail2"), 8);
                }
            }

            for (int i = 0; i < bossStars.Length; i++)
            {
                if (bossStars[i] != null)
                {
                    // A shield driven below zero is switched off. Otherwise the maximum is set to
                    // the current value each frame, so the cap follows the damage taken.
                    if (bossStars[i].shield.ShieldValue < 0 && bossStars[i].shield.ShieldActive)
                    {
                        bossStars[i].shield.ShieldActive = false;
                    }
                    else if (bossStars[i].shield.HasShield)
                    {
                        bossStars[i].shield.SetMaxShield(bossStars[i].shield.ShieldValue);
                    }
                }
                // An idle mechanism starts once its star is alive and has no orbiting bodies. This
                // means stars 1, 2, 4 and 6 start firing only after losing both planets. A dead
                // star stops its mechanism. Otherwise the mechanism aims at the player's
                // controlled body, if there is one.
                if (!firingMechanisms[i].IsActive && bossStars[i] != null && bossStars[i].isActive && bossStars[i].moonOrbits.Count == 0)
                {
                    firingMechanisms[i].Activate(bossStars[i]);
                }
                else if (bossStars[i] == null || !bossStars[i].isActive)
                {
                    firingMechanisms[i].Deactivate();
                }
                else if (world.Player.Control != null)
                {
                    firingMechanisms[i].Update(elapsed, world.Player.Control.position);
                }
            }

            // Once either condition fails, darkChampionActive stays false for the rest of the
            // fight.
            if (darkChampionActive)
            {
                if (!GameStats.IsDefaultGod() || !world.Player.isDarkMatter())
                {
                    darkChampionActive = false;
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_finalboss_msg1_1"), 16);
            world.Music.PlayTrack("music_boss");
            // The boss is placed 4000 beyond the screen in a random direction, and a 3000 radius
            // around it is cleared and quarantined.
            bossPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 4000f);
            world.DespawnAllAroundPoint(bossPosition, 3000f);
            api.AddQuarantine(QuarantineType.Nothing, bossPosition, 3000f);
            boss.ActivateBoss(bossPosition);
            float dist;
            darkMatterBoss = world.Player.isDarkMatter();
            darkChampionActive = darkMatterBoss;
            for (int i = 0; i < bossStars.Length; i++)
            {
                // Each star weighs 3500 against a dark matter player and 1950 otherwise. Every
                // star gets an active shield of 160.
                Create.CustomMassValue = darkMatterBoss ? 3500 : 1950;
                bossStars[i] = world.God.Create.createCustomStar(bossPosition + relativeStarPositions[i] * sizeFactor, 1, Create.CustomMass, out dist);
                bossStars[i].shield.ShieldActive = true;
                bossStars[i].shield.SetMaxShield(2 * 80f);
                bossStars[i].shield.SetShield(2 * 80f);
                if (darkMatterBoss)
                {
                    (bossStars[i] as Star).AddSpecials(21, (int)Item.Bool.CaptureProof);
                }
                // Stars 1, 2, 4 and 6 each get two planets. Stars 0, 3 and 5 have none and start
                // firing immediately.
                if (i == 1 || i == 2 || i == 4 || i == 6)
                {
                    world.God.Create.createCustomPlanet(bossStars[i], ref dist, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
                    world.God.Create.createCustomPlanet(bossStars[i], ref dist, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
                }
                else
                {
                    firingMechanisms[i].Activate(bossStars[i]);
                }
                // Each star orbits the boss at speed 0, at the angle of its offset.
                world.Orbits.InitiateOrbit(boss, bossStars[i], 0, Funk.VectorToAngle(bossStars[i].position - bossPosition));
                api.AddMissionObject(bossStars[i]);
                // All seven stars share StarDestroyed, which recounts losses instead of relying on
                // the event id.
                api.MonitorDestruction(0, StarDestroyed, bossStars[i]);
            }
            for (int i = 0; i < 2; i++)
            {
                // Black hole gravity is 39000 against a dark matter player and 32000 otherwise.
                float blackHoleGrav = darkMatterBoss ? 39000f : 32000f;
                blackHoles[i] = BlackHole.NewBlackHole(world.blackHoles, bossPosition + relativeBlackHolePositions[i] * sizeFactor, blackHoleGrav);
                api.AddMissionObject(blackHoles[i]);
            }

            api.AddSimpleDistanceIndicator(bossPosition, Color.White, 0.7f, 6000f);
            api.AddMissionObject(boss);
        }

        /// <summary>
        /// Counts losses by scanning every slot and nulls any inactive star found. A star reported
        /// more than once is therefore still counted once.
        /// </summary>
        private void StarDestroyed(int eventID)
        {
            int deadMultiStars = 0;
            for (int i = 0; i < bossStars.Length; i++)
            {
                if (bossStars[i] == null || !bossStars[i].isActive)
                {
                    bossStars[i] = null;
                    deadMultiStars++;
                }
            }
            // Earlier messages are cleared only before the last kill, so the final kill does not
            // wipe the queue.
            if (deadMultiStars < 7)
            {
                api.ClearAllMessages();
            }
            switch (deadMultiStars)
            {
                case 1:
                    api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_finalboss_msg2_1"), 16);
                    break;

                case 2:
                    api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_finalboss_msg2_2"), 16);
                    break;

                case 3:
                    api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_finalboss_msg2_3"), 16);
                    break;

                case 4:
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_finalboss_msg2_4"), 16);
                    break;

                case 5:
                    api.AddTimedMessageToQueue(0, 3, Strung.Get("mission_finalboss_msg2_5"), 16);
                    break;

                case 6:
                    api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_finalboss_msg2_6"), 8);
                    break;

                // The seventh kill trips the dark champion objective if it is still eligible, ends
                // the mission as a success and starts the final endgame stage.
                case 7:
                    if (darkChampionActive)
                    {
                        world.WorldObjectives.TryTripObjective("o_darkChampion");
                    }
                    api.EndMission(true);
                    world.God.BeginEndgame(GameStage.Final);
                    break;
            }
        }

        /// <summary>
        /// Matches DuelStar4's rules, but every failure also switches the music back to ambient and
        /// queues a message. The same control-change check applies as there.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_finalboss_abort"), 8);
                    world.Music.PlayAmbient();
                    break;

                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                        world.Music.PlayAmbient();
                        api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_finalboss_cheat"), 8);
                    }
                    break;

                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_finalboss_fail"), 8);
                    world.Music.PlayAmbient();
                    break;
            }
        }

        /// <summary>
        /// Unlike DuelStar4, Reset also removes the boss, its stars and its black holes through
        /// DestroyAll.
        /// </summary>
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            wasOnScreen = false;
            DestroyAll();
            planetSpawnTimer.Reset();
            darkMatterBoss = false;
            darkChampionActive = false;
        }

        /// <summary>
        /// Removes any remaining black holes. Every non-null star slot has its mechanism
        /// deactivated and is nulled, and stars still active are removed and exploded. Finally the
        /// boss itself is removed.
        /// </summary>
        private void DestroyAll()
        {
            for (int i = 0; i < blackHoles.Length; i++)
            {
                if (blackHoles[i] == null)
                {
                    continue;
                }
                world.RemoveObject(blackHoles[i]);
                blackHoles[i] = null;
            }
            for (int i = 0; i < bossStars.Length; i++)
            {
                if (bossStars[i] == null)
                {
                    continue;
                }
                if (bossStars[i].isActive)
                {
                    world.RemoveObject(bossStars[i]);
                    (bossStars[i] as Star).Explode();
                }
                firingMechanisms[i].Deactivate();
                bossStars[i] = null;
            }
            boss.Remove();
        }

        /// <summary>
        /// Each surviving star is linked to the previous survivor in ring order, so the survivors
        /// form a closed outline. With one survivor FindPrevious returns null and nothing is drawn.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (!boss.isActive)
            {
                return;
            }
            for (int i = 0; i < bossStars.Length; i++)
            {
                if (bossStars[i] == null)
                {
                    continue;
                }
                Body prev = FindPrevious(i);
                if (prev == null || prev == bossStars[i])
                {
                    continue;
                }
                DrawLine(spriteBatch, spriteSheet, bossStars[i].position, prev.position);
            }
        }

        /// <summary>
        /// Walks backwards with wrap-around until it finds a non-null slot or comes back to
        /// starIndex. For example, from 0 with slots 6 and 5 null, it checks 6, then 5, then 4 and
        /// returns star 4.
        /// </summary>
        private Body FindPrevious(int starIndex)
        {
            int i = starIndex;
            while (true)
            {
                i--;
                if (i < 0)
                {
                    i = bossStars.Length - 1;
                }
                if (i == starIndex)
                {
                    break;
                }
                if (bossStars[i] != null)
                {
                    return bossStars[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Stretches frame 43 from pos2 toward pos1. The angle comes from pos1 minus pos2, and the
        /// x scale is distance over frame width; for example, 1200 over a width of 64 gives 18.75.
        /// The origin sits at the left middle so the line starts at pos2. It is drawn at 25% white
        /// with a y scale of 0.4.
        /// </summary>
        private void DrawLine(SpriteBatch spriteBatch, SpriteSheet spriteSheet, Vector2 pos1, Vector2 pos2)
        {
            Anim anim = spriteSheet.GetAnim(43);
            Rectangle rectangle = anim.GetRectangle();
            Vector2 diff = pos1 - pos2;
            float dist = diff.Length();
            float angle = (float)System.Math.Atan2((double)diff.Y, (double)diff.X);
            float xScale = dist / rectangle.Width;
            Vector2 origin = new Vector2(0, rectangle.Height / 2);
            spriteBatch.Draw(spriteSheet.Texture, pos2, rectangle, Color.White * 0.25f, angle, origin, new Vector2(xScale, 0.4f), SpriteEffects.None, 1);
        }
    }

    /// <summary>
    /// Per-star planet thrower with the cycle Cooldown, then SpoolingUp, then FiringWhenReady, then
    /// back to Cooldown. It does nothing unless it is active and its parent is active.
    /// </summary>
    public class BossFiringMechanism
    {
        private enum State
        {
            SpoolingUp,
            FiringWhenReady,
            Cooldown
        }

        private Body parent;
        private Orbit currentOrbit;
        /// <summary>
        /// Starts in Cooldown, so the first spawn waits for cooldownTimer.
        /// </summary>
        private State state = State.Cooldown;
        private bool isActive;
        private Timer cooldownTimer = new Timer(2);
        private SpawnBodyInFiringMechanism spawnFunction;
        private float firingSpeed;
        private float speedIncreasePerSecond;
        public bool IsActive
        {
            get
            {
                return isActive;
            }
        }

        public BossFiringMechanism(SpawnBodyInFiringMechanism spawnFunction, float firingSpeed, float speedIncreasePerSecond)
        {
            this.spawnFunction = spawnFunction;
            this.firingSpeed = firingSpeed;
            this.speedIncreasePerSecond = speedIncreasePerSecond;
        }

        /// <summary>
        /// Re-arms against a new parent and always restarts from a fresh cooldown.
        /// </summary>
        public void Activate(Body parent)
        {
            isActive = true;
            this.parent = parent;
            state = State.Cooldown;
            cooldownTimer.Reset();
        }

        /// <summary>
        /// Only drops references. Any orbit that was spinning up is left as it is.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
            parent = null;
            currentOrbit = null;
        }

        public void Update(float elapsed, Vector2 target)
        {
            // A missing or inactive parent switches the mechanism off before any state runs.
            if (parent == null || !parent.isActive)
            {
                isActive = false;
            }
            if (!isActive)
            {
                return;
            }
            switch (state)
            {
                case State.SpoolingUp:
                    if (currentOrbit != null && currentOrbit.moon != null)
                    {
                        // Adds speedIncreasePerSecond times elapsed in the direction of the
                        // orbit's current sign, with zero treated as positive. At 500 per second,
                        // going from 100 to 800 takes 1.4 seconds of elapsed time.
                        if (System.Math.Abs(currentOrbit.PerpSpeed) < firingSpeed)
                        {
                            if (currentOrbit.PerpSpeed < 0)
                            {
                                currentOrbit.PerpSpeed = currentOrbit.PerpSpeed - elapsed * speedIncreasePerSecond;
                            }
                            else
                            {
                                currentOrbit.PerpSpeed = currentOrbit.PerpSpeed + elapsed * speedIncreasePerSecond;
                            }
                        }
                        else
                        {
                            state = State.FiringWhenReady;
                        }
                    }
                    else
                    {
                        // If the orbit or its planet is gone, the mechanism restarts the cooldown
                        // instead of waiting to fire.
                        state = State.Cooldown;
                        cooldownTimer.Reset();
                    }
                    break;

                case State.FiringWhenReady:
                    if (currentOrbit != null && currentOrbit.moon != null)
                    {
                        if (System.Math.Abs(currentOrbit.PerpSpeed) < firingSpeed)
                        {
                            if (currentOrbit.PerpSpeed < 0)
                            {
                                currentOrbit.PerpSpeed = currentOrbit.PerpSpeed - elapsed * speedIncreasePerSecond;
                            }
                            else
                            {
                                currentOrbit.PerpSpeed = currentOrbit.PerpSpeed + elapsed * speedIncreasePerSecond;
                            }
                        }
                        Vector2 diff = target - currentOrbit.moon.position;
                        float diffAngle = Funk.VectorToAngle(diff);
                        float planetAngle = Funk.VectorToAngle(currentOrbit.moon.velocity);
                        // Terminates the orbit once the planet's velocity points within 0.15707964
                        // radians, about 9 degrees, of the direction to the target. Speed keeps
                        // rising until then.
                        if (Funk.AbsAngleDiff(diffAngle, planetAngle) < 0.15707964f)
                        {
                            currentOrbit.Terminate();
                            state = State.Cooldown;
                        }
                    }
                    else
                    {
                        state = State.Cooldown;
                        cooldownTimer.Reset();
                    }
                    break;

                case State.Cooldown:
                    // When the timer fires, a planet is spawned. If spawnFunction returns null,
                    // the state stays Cooldown without a timer reset and spawning is tried again
                    // on the next update.
                    if (cooldownTimer.Update(elapsed))
                    {
                        currentOrbit = spawnFunction(parent);
                        if (currentOrbit != null)
                        {
                            cooldownTimer.Reset();
                            state = State.SpoolingUp;
                        }
                    }
                    break;
            }
        }
    }
}
