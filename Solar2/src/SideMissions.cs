/*
 * Holds the side-mission base and three star duel missions. SideMission passes -1 as the mission
 * indicator and makes subclasses supply UpdateSideMission. Each duel's Begin picks a point beyond
 * the screen in a random direction, clears and quarantines a circle there, and builds a star with
 * planets and shields. The target stars are registered as mission objects with indicators and
 * destruction monitors. Update waits until a target has come close to the screen, then fails the
 * mission once it drifts far away. The destruction callback ends in success, and Reset undoes what
 * Begin registered and restores the fields so the mission can run again.
 */
using Microsoft.Xna.Framework;
using Power;
using System.Collections.Generic;

namespace Solar2
{
    public abstract class SideMission : Mission
    {
        public static string HerpyDerpy = "planet_collision";

        /// <summary>
        /// Callers give no mission indicator; -1 is always passed to the base constructor.
        /// </summary>
        public SideMission(World world, string identifier, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, identifier, requiredPlayerBodyType, -1, requiredMissions) { }

        /// <summary>
        /// Subclasses put their per-frame checks here; FinalBossMessage uses it to begin itself.
        /// </summary>
        public abstract void UpdateSideMission(float elapsed);
    }

    public class DuelStar2 : Mission
    {
        /// <summary>
        /// The star built in Begin; it stays null before Begin and after Reset, which switches
        /// Update's checks off.
        /// </summary>
        private Body body = null;
        /// <summary>
        /// Becomes true once the star comes within 200 of the screen. Until then, being far away is
        /// not counted as running, so the player can travel toward a star spawned off-screen.
        /// </summary>
        private bool wasOnScreen = false;

        public DuelStar2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions = null)
            : base(world, "m_duelStar2", requiredPlayerBodyType, missionIndicator, requiredMissions) { }

        /// <summary>
        /// The two margins differ on purpose: the star counts as seen within 200, but the player
        /// only fails beyond 3000. Small moves near the screen edge therefore never fail the
        /// mission.
        /// </summary>
        public override void Update(float elapsed)
        {
            if (body != null) {
                if (!wasOnScreen) {
                    if (world.Camera.OnScreen(body.position, 200f))
                        wasOnScreen = true;
                } else {
                    // Once the star has been seen, letting it drift this far off-screen ends the
                    // mission as failed and queues the run message.
                    if (!world.Camera.OnScreen(body.position, 3000f)) {
                        api.EndMission(false);
                        api.AddTimedMessageToQueue(MQ.Left, 0, Strung.Get("mission_duelstar2_run"), HUD.MessageTimeTiny, null);
                    }
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(MQ.Left, MI.Get, Strung.Get("mission_duelstar2_message1"), false, null);
            // The offset from the safe player position is 1000 larger than the quarantine radius
            // used below.
            Vector2 _position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), DuelStars.QuarantineMinDistance + 1000f);
            // Existing bodies inside the radius are removed first, then the same circle is
            // quarantined.
            world.DespawnAllAroundPoint(_position, DuelStars.QuarantineMinDistance);
            api.AddQuarantine(QuarantineType.Nothing, _position, DuelStars.QuarantineMinDistance);
            // _maxOrbit comes out of createCustomStar and goes to each planet by ref, so every
            // planet call can read and update it.
            float _maxOrbit;
            body = world.God.Create.createCustomStar(_position, 1, Create.RandLargeStarMass, out _maxOrbit);
            // Six planets are added; world.random.Next(0, 2) yields 0 or 1 for each one.
            for (int i = 0; i < 6; i++)
                world.God.Create.createCustomPlanet(body, ref _maxOrbit, Create.RandLargePlanetMass, Create.MediumLife, world.random.Next(0, 2));
            world.God.Create.createRandomStarShields(body, 0.5f);
            // _maxOrbit is overwritten here and not read again in Begin.
            world.Orbits.ArrangeOrbitTree(body, out _maxOrbit);
            api.AddMissionObject(body);
            api.AddSimpleIndicator(body, Color.White, 0.7f);
            // EnemyDefeated runs when this star is destroyed; it is the only way to succeed.
            api.MonitorDestruction(MI.Monitor, EnemyDefeated, body);
        }

        private void EnemyDefeated(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue(MQ.Left, 1, Strung.Get("mission_duelstar2_success"), HUD.MessageTimeTiny, null);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            // Abort and ManualRespawn always end as failed. A control change ends the mission only
            // when the player controls a body of the wrong type; with no body it keeps running.
            // Destruction passes a second true argument and queues the fail message.
            switch (reason)
            {
                case MissionFailReason.Abort:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(MQ.Left, 5, Strung.Get("mission_duelstar2_fail"), HUD.MessageTimeTiny, null);
                    break;
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        public override void Reset()
        {
            // Undoes each registration made in Begin, then nulls body so Update stops checking
            // until the next Begin.
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;
            wasOnScreen = false;
        }
    }

    /// <summary>
    /// Same flow as DuelStar2, but it uses a red star mass, eight planets with LargeLife, and its
    /// own message keys and priorities.
    /// </summary>
    public class DuelStar3 : Mission
    {
        private Body body = null;
        private bool wasOnScreen = false;

        public DuelStar3(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_duelStar3", requiredPlayerBodyType, missionIndicator, requiredMissions) { }

        public override void Update(float elapsed)
        {
            if (body != null) {
                if (!wasOnScreen) {
                    if (world.Camera.OnScreen(body.position, 200f))
                        wasOnScreen = true;
                } else {
                    if (!world.Camera.OnScreen(body.position, 3000f)) {
                        api.EndMission(false);
                        api.AddTimedMessageToQueue(MQ.Left, 3, Strung.Get("mission_duelstar3_run"), HUD.MessageTimeTiny, null);
                    }
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(MQ.Left, MI.Get, Strung.Get("mission_duelstar3_message1"), false, null);
            Vector2 _position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), DuelStars.QuarantineMinDistance + 1000f);
            world.DespawnAllAroundPoint(_position, DuelStars.QuarantineMinDistance);
            api.AddQuarantine(QuarantineType.Nothing, _position, DuelStars.QuarantineMinDistance);
            float _maxOrbit;
            body = world.God.Create.createCustomStar(_position, 1, Create.RandRedStarMass, out _maxOrbit);
            // Eight planets, each with a 0 or 1 drawn from world.random.Next(0, 2).
            for (int i = 0; i < 8; i++)
                world.God.Create.createCustomPlanet(body, ref _maxOrbit, Create.RandLargePlanetMass, Create.LargeLife, world.random.Next(0, 2));
            world.God.Create.createRandomStarShields(body, 0.5f);
            world.Orbits.ArrangeOrbitTree(body, out _maxOrbit);
            api.AddMissionObject(body);
            api.AddSimpleIndicator(body, Color.White, 0.7f);
            api.MonitorDestruction(MI.Monitor, EnemyDefeated, body);
        }

        private void EnemyDefeated(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue(MQ.Left, 2, Strung.Get("mission_duelstar3_success"), HUD.MessageTimeTiny, null);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(MQ.Left, 5, Strung.Get("mission_duelstar3_fail"), HUD.MessageTimeTiny, null);
                    break;
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;
            wasOnScreen = false;
        }
    }

    /// <summary>
    /// A duel in which the star moons of the created central body are the targets. Success needs
    /// three destruction callbacks. A player who began as a lone star with no planets, and who
    /// never had a target sucked by a black hole, also gets HoboStarCheck.
    /// </summary>
    public class DuelStar4 : Mission
    {
        private Body body = null;
        /// <summary>
        /// The star moons still active; Update checks each one for running away, and EnemyDefeated
        /// prunes it.
        /// </summary>
        private List<Body> activeStars = new List<Body>(3);
        /// <summary>
        /// Counts EnemyDefeated calls; the mission succeeds when it reaches exactly 3.
        /// </summary>
        private int deadStars = 0;
        private bool wasOnScreen = false;
        /// <summary>
        /// True only if, at Begin, the player was a Star with no planets in orbit. Any monitored
        /// black-hole suck clears it. Together with default god mode, it decides whether
        /// HoboStarCheck runs.
        /// </summary>
        private bool startedWithNoPlanetsAndSingleStar = false;

        public DuelStar4(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_duelStar4", requiredPlayerBodyType, missionIndicator, requiredMissions) { }

        public override void Update(float elapsed)
        {
            if (body != null) {
                if (!wasOnScreen) {
                    // The seen-margin is 300 here, wider than the 200 of the single-star duels.
                    if (world.Camera.OnScreen(body.position, 300f))
                        wasOnScreen = true;
                } else {
                    // Any one remaining star beyond the 4000 margin fails the mission. The break
                    // keeps EndMission to one call per frame.
                    for (int i = 0; i < activeStars.Count; i++) {
                        if (!world.Camera.OnScreen(activeStars[i].position, 4000f)) {
                            api.EndMission(false);
                            api.AddTimedMessageToQueue(MQ.Left, 0, Strung.Get("mission_duelstar4_run"), HUD.MessageTimeTiny, null);
                            break;
                        }
                    }
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(MQ.Left, MI.Get, Strung.Get("mission_duelstar4_message1"), false, null);
            // Offset and radius both grow (2000 and 1000), so the spawn still lies 1000 beyond the
            // quarantine radius, as in the other duels.
            Vector2 _position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), DuelStars.QuarantineMinDistance + 2000f);
            world.DespawnAllAroundPoint(_position, DuelStars.QuarantineMinDistance + 1000f);
            api.AddQuarantine(QuarantineType.Nothing, _position, DuelStars.QuarantineMinDistance + 1000f);
            // This is set just before createCustomStar, which is given Create.CustomMass.
            Create.CustomMassValue = 2200;
            float _maxOrbit;
            body = world.God.Create.createCustomStar(_position, 3, Create.CustomMass, out _maxOrbit);
            // Ten planets, each with MaxedLife and a 0 or 1 from world.random.Next(0, 2).
            for (int i = 0; i < 10; i++) {
                Planet _planet = world.God.Create.createCustomPlanet(body, ref _maxOrbit, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
            }
            world.God.Create.createRandomStarShields(body, 0.5f);
            world.Orbits.ArrangeOrbitTree(body, out _maxOrbit);
            // Only moons whose bodyType is Star become targets. Each gets a destruction monitor, a
            // mission object, an indicator, a black-hole suck monitor and an entry in activeStars.
            // The central body is only added as a mission object below.
            for (int i = 0; i < body.moonOrbits.Count; i++) {
                if (body.moonOrbits[i].moon.bodyType == BodyType.Star) {
                    api.MonitorDestruction(MI.Monitor, EnemyDefeated, body.moonOrbits[i].moon);
                    api.AddMissionObject(body.moonOrbits[i].moon);
                    api.AddSimpleIndicator(body.moonOrbits[i].moon, Color.White, 0.7f);
                    api.MonitorBlackHoleSuck(MI.Monitor, BlackHoleSuck, body.moonOrbits[i].moon);
                    activeStars.Add(body.moonOrbits[i].moon);
                }
            }
            api.AddMissionObject(body);
            // world.Player.Control is read without a null check, so Begin expects the player to
            // control a body.
            if (world.Player.Control.PlanetsInOrbit() == 0 && world.Player.isType(BodyType.Star)) {
                startedWithNoPlanetsAndSingleStar = true;
                // The timer starts only in this case, but EndMissionTimer runs at success either
                // way.
                world.WorldObjectives.BeginMissionTimer();
            } else startedWithNoPlanetsAndSingleStar = false;
        }

        private void EnemyDefeated(int eventID)
        {
            deadStars++;
            // Iterating backwards keeps RemoveAt from skipping elements. Every inactive star is
            // dropped, not only the one just destroyed.
            for (int i = activeStars.Count - 1; i >= 0; i--) 
                if (!activeStars[i].isActive) activeStars.RemoveAt(i);
            if (deadStars == 3) {
                float _time = world.WorldObjectives.EndMissionTimer();
                // The elapsed time is checked only if the lone-star start held throughout and the
                // run was in default god mode.
                if (startedWithNoPlanetsAndSingleStar && api.WasDefaultGodMode())
                    world.WorldObjectives.HoboStarCheck(_time);

                api.EndMission(true);
                api.AddTimedMessageToQueue(MQ.Left, 1, Strung.Get("mission_duelstar4_success"), HUD.MessageTimeTiny, null);
            }
        }

        private void BlackHoleSuck(int eventID)
        {
            // Any tracked star sucked by a black hole disqualifies the run from HoboStarCheck.
            startedWithNoPlanetsAndSingleStar = false;
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(MQ.Left, 5, Strung.Get("mission_duelstar4_fail"), HUD.MessageTimeTiny, null);
                    break;
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        public override void Reset()
        {
            // Besides clearing registrations, this zeroes deadStars and empties activeStars.
            // Without that, a rerun would start part-way to the 3 needed.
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
}
