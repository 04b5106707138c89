/*
 * Builds three challenges on ChallengeMission, each with its own player body, physics overrides
 * and win and loss checks. In the planet stealer, every stolen planet that starts orbiting the
 * player's body is ringed and counted. Ten rings, losing a ringed planet, destruction or becoming
 * a non-star all end it, with the count as score. In the star duel, a timer runs until two
 * monitored stars of an enemy system are destroyed. In the atom challenge, the player as a planet
 * must push every active red planet out of an 800-radius circle while the blue one stays inside.
 */
using Microsoft.Xna.Framework;
using Power;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solar2
{
    public class PlanetStealerChallenge : ChallengeMission
    {
        RightPopup popup = null;
        /// <summary>
        /// Keys are the counted planets, so Count is the score and no planet is counted twice; the
        /// 7 is only an initial capacity.
        /// </summary>
        Dictionary<Body, BoundingArea> boundingAreas = new Dictionary<Body, BoundingArea>(7);

        public PlanetStealerChallenge(World world) : base(world, "c_planetStealer", "s_planetStealer", 2, 4, 6, false, false)
        {

        }

        public override void Update(float elapsed)
        {
            // Rewrites the popup with the ring count each frame while the player has a body. Ten
            // or more rings ends the challenge through MissionOver, the same path the loss cases
            // use.
            if (this.world.Player.Control != null && !this.challengeFinished)
            {
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat<int>("{0}", boundingAreas.Count);
                if (boundingAreas.Count >= 10)//win condition
                {
                    this.MissionOver();
                }
            }
        }

        protected override Body InitPlayerSystem()
        {
            Vector2 position = this.RandomSpawnPoint(6000);
            MultiStar center = MultiStar.NewMultiStar(world.multiStars, position);
            int moonCount = 2;
            // With two moons the spacing is TwoPi / 2, so the two 1600-mass stars sit 50 from the
            // centre at angles 0 and π.
            float orbitSpacing = MathHelper.TwoPi / moonCount;
            for (int i = 0; i < moonCount; i++)
            {
                float orbitAngle = i * orbitSpacing;
                float distance = 50;
                Vector2 moonPosition = Create.OrbitPosition(center, distance, orbitAngle);
                Star star = Star.NewStar(world.stars, moonPosition, 1600);
                world.Orbits.InitiateOrbit(center, star, -40f, orbitAngle);
            }
            return center;
        }

        protected override void InitPhysicsOptions()
        {
            GameStats.Adjust_CollisionDamage_Factor.SetOverride(true, 0);
            GameStats.Adjust_Grav_Factor.SetOverride(true, 0.8f);
        }

        protected override void InitChallenge()
        {
            this.api.ClearAllMessages();
            // The description stays up for 16 seconds. The popup is primed with 0 so it reads
            // correctly before the first Update.
            this.api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(this.Identifier), 16, null);

            popup = this.world.RightInterface.AddBasicPopup(58, Strung.Get("challenge_units_stolen"));
            popup.UnderBox.ClearText();
            popup.UnderBox.TextBuilder.Append(0);

            this.world.God.Seeds.AddSeed(new SeedSystem(this.world.God.Create.createSolarSystemOnLifeStageLarge), world.Camera.CameraCenter(), 3000, 6000, 1500f);
            this.world.Music.PlayAmbient();
            this.world.Music.PlayTrack("music_solar2v3", true);
        }

        private void MissionOver()
        {
            // The master thief objective trips only at ten or more rings. On every path, the ring
            // count becomes the score after 2 seconds.
            if (boundingAreas.Count >= 10)//win condition
            {
                this.world.WorldObjectives.TryTripObjective("o_masterThief");
            }
            this.MissionDone(2, boundingAreas.Count);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            // A control change ends the challenge only when the new body is neither a MultiStar
            // nor a Star, so moving between star bodies keeps it going. Destruction also ends it
            // with the ring count as score rather than a fail message.
            base.MissionFail(reason);
            if (!challengeFinished)
            {
                if (reason == MissionFailReason.PlayerControlChange)
                {
                    if (this.world.Player.Control != null && this.world.Player.Control.bodyType != BodyType.MultiStar && this.world.Player.Control.bodyType != BodyType.Star)
                    {
                        MissionOver();//lose condition
                    }
                }
                else
                {
                    if (reason == MissionFailReason.PlayerDestroyed)
                    {
                        MissionOver();//lose condition
                    }
                }
            }
        }

        protected override void ResetChallenge()
        {
            if (popup != null)
                popup.BeginFadeOut();
            popup = null;
            // Each ring is removed and the dictionary emptied so the next run counts from zero.
            foreach (KeyValuePair<Body, BoundingArea> ba in boundingAreas)
                ba.Value.Remove();
            boundingAreas.Clear();
        }

        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
            // Counts only planets flagged HasBeenStolen that orbit the player's current body. A
            // repeated orbit event for an already counted planet adds nothing.
            if (!challengeFinished && parent == this.world.Player.Control && moon.bodyType == BodyType.Planet)
            {
                if ((moon as Planet).HasBeenStolen && !boundingAreas.ContainsKey(moon))
                {
                    BoundingArea ba = this.world.BoundingAreas.AddBoundingArea(moon, new Color(0, 255, 0), 50);
                    ba.LineWidth = 12;
                    ba.BetweenLines = 14;
                    ba.VerticalScale = 0.35f;
                    ba.SecondRingBuffer = 4;
                    boundingAreas.Add(moon, ba);
                }
            }
        }

        public override void OrbitTerminatedEvent(Body parent, Body moon)
        {
            if (!challengeFinished && parent == this.world.Player.Control)
            {
                // Any counted planet leaving the player's orbit ends the challenge while it is
                // still in the dictionary, so four rings score 4.
                if (boundingAreas.ContainsKey(moon))
                {
                    //Lose condition
                    MissionOver();
                }
            }
        }

    }

    /// <summary>
    /// begun gates the timer, time counts seconds, and body is the enemy system's centre.
    /// activeStars keeps its monitored stars that are still active, and deadStars counts
    /// destruction callbacks.
    /// </summary>
    public class StarDuelChallenge : ChallengeMission
    {
        bool begun = false;
        float time = 0;
        RightPopup popup = null;
        Body body = null;
        List<Body> activeStars = new List<Body>(2);
        int deadStars = 0;

        /// <summary>
        /// Thresholds of 180, 120 and 60 seconds are stored as milliseconds, and lower is better.
        /// </summary>
        public StarDuelChallenge(World world) : base(world, "c_starDuel", "s_starDuel", 180, 120, 60, true, true)
        {
            
        }

        public override void Update(float elapsed)
        {
            if (this.begun && !this.challengeFinished)
            {
                time += elapsed;
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                // The timer is held in seconds and shown as milliseconds, so 95.5 seconds reads
                // 1:35.5.
                ChallengeMission.FormatTimeAppendToStringBuilder((int)(time * 1000), ref popup.UnderBox.TextBuilder);
            }
        }

        protected override Body InitPlayerSystem()
        {
            Vector2 position = this.RandomSpawnPoint(5000);
            MultiStar center = MultiStar.NewMultiStar(world.multiStars, position);
            int moonCount = 2;
            float orbitSpacing = MathHelper.TwoPi / moonCount;
            for (int i = 0; i < moonCount; i++)
            {
                float orbitAngle = i * orbitSpacing;
                float distance = 60;
                Vector2 moonPosition = Create.OrbitPosition(center, distance, orbitAngle);
                Star star = Star.NewStar(world.stars, moonPosition, 1700);
                world.Orbits.InitiateOrbit(center, star, -40f, orbitAngle);
            }
            float currentAngle = 0;
            // The first arrangement reports the angle that the ten planets continue from. Next(0,
            // 2) passes 0 or 1 as the last argument. The tree is arranged again once the planets
            // are added and the temperature calls have run.
            world.Orbits.ArrangeOrbitTree(center, out currentAngle);

            for (int i = 0; i < 10; i++)
            {
                Planet planet = world.God.Create.createCustomPlanet(center, ref currentAngle, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
            }
            center.FillTemp();
            for (int i = 0; i < 10; i++)
                center.EaseStarsInTemp();

            world.Orbits.ArrangeOrbitTree(center, out currentAngle);
            

            world.God.Create.createRandomStarShields(center, 1);
            return center;
        }

        protected override void InitPhysicsOptions()
        {
            GameStats.Adjust_ExtraShips_Factor.SetOverride(true, 10);
            GameStats.Adjust_ExtraTurrets_Factor.SetOverride(true, 6);
            GameStats.Adjust_LifeCreationTime_Factor.SetOverride(true, 0.1f);
            GameStats.Adjust_Grav_Factor.SetOverride(true, 0.05f);
        }

        protected override void InitChallenge()
        {
            this.api.ClearAllMessages();
            this.api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(this.Identifier), 8, null);

            // Offscreen bodies are despawned, and a Nothing-type quarantine of unlimited radius is
            // placed at the player's body before the enemy is built.
            this.world.DespawnAllOffscreen(400);
            this.api.AddQuarantine(QuarantineType.Nothing, this.world.Player.Control.position, float.MaxValue);

            Vector2 position = this.api.SafePlayerPosition() + Funk.RandVector(3000);
            // Set before the call that passes Create.CustomMass.
            Create.CustomMassValue = 3800;
            float angle = 0;//curangle doesn't need to be affected
            this.body = world.God.Create.createCustomStar(position, 2, Create.CustomMass, out angle);
            for (int i = 0; i < 10; i++)
            {
                Planet planet = world.God.Create.createCustomPlanet(body, ref angle, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
            }
            world.God.Create.createRandomStarShields(body, 1);
            world.Orbits.ArrangeOrbitTree(body, out angle);
            // Only the enemy's Star moons are monitored, marked and given a white indicator, and
            // their destruction calls EnemyDefeated. The centre is a mission object but is not
            // monitored.
            for (int i = 0; i < body.moonOrbits.Count; i++)
            {
                if (body.moonOrbits[i].moon.bodyType == BodyType.Star)
                {
                    this.api.MonitorDestruction(0, new MissionAPI.MonitorEvent(this.EnemyDefeated), body.moonOrbits[i].moon);
                    this.api.AddMissionObject(body.moonOrbits[i].moon);
                    this.api.AddSimpleIndicator(body.moonOrbits[i].moon, Color.White, 0.7f);
                    this.activeStars.Add(body.moonOrbits[i].moon);
                }
            }
            this.api.AddMissionObject(this.body);
            // Setting begun here starts the timer as soon as the enemy exists.
            this.begun = true;
            this.popup = this.world.RightInterface.AddBasicPopup(59, Strung.Get("challenge_units_time"));
            this.popup.UnderBox.TextBuilder.Remove(0, this.popup.UnderBox.TextBuilder.Length);
            ChallengeMission.FormatTimeAppendToStringBuilder(0, ref this.popup.UnderBox.TextBuilder);
            this.world.Music.PlayAmbient();
            this.world.Music.PlayTrack("music_discoveries", true);
        }

        private void EnemyDefeated(int eventID)
        {
            // Only the event that brings deadStars to exactly 2 can finish, and only while the
            // player has a body. The score is the time in ms, so 95.5 seconds gives 95500.
            deadStars++;
            for (int i = this.activeStars.Count - 1; i >= 0; i--)
            {
                if (!this.activeStars[i].isActive)
                    this.activeStars.RemoveAt(i);
            }
            if (deadStars == 2 && world.Player.Control != null)
            {
                this.MissionDone(2, (int)(time * 1000));
            }
        }

        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);
            this.MissionFailPlayerDestroyed(reason);
            // A control change fails only when the player has become a black hole; other control
            // changes let the duel go on.
            if (reason == MissionFailReason.PlayerControlChange && !this.challengeFinished && this.api.HasActiveMission && this.world.Player.Control != null && this.world.Player.isType(BodyType.BlackHole))
            {
                this.MissionDone(3, Strung.Get("challenges_controlchange"));
            }
        }

        protected override void ResetChallenge()
        {
            if (popup != null)
            {
                this.popup.BeginFadeOut();
                this.popup = null;
            }
            this.time = 0;
            this.begun = false;
            this.activeStars.Clear();
            this.deadStars = 0;
        }

    }

    public class AtomChallenge : ChallengeMission
    {
        bool begun = false;
        float time = 0;
        RightPopup popup = null;
        /// <summary>
        /// startPosition is the circle's centre and area its white boundary. Red planets spawn
        /// within atomRadius of the centre, and circleRadius is the boundary both checks measure
        /// against.
        /// </summary>
        Vector2 startPosition = Vector2.Zero;
        BoundingArea area = null;
        List<Body> redPlanets = new List<Body>(10);
        List<Body> bluePlanets = new List<Body>(10);

        System.Random rand;
        const int redPlanetCount = 7;
        const int bluePlanetCount = 1;
        const float atomRadius = 160;
        const float circleRadius = 800;

        /// <summary>
        /// Thresholds of 40, 25 and 15 seconds are stored as milliseconds, and lower is better.
        /// </summary>
        public AtomChallenge(World world) : base(world, "c_atom", "s_atom", 40, 25, 15, true, true)
        {

        }

        public override void Update(float elapsed)
        {
            if (this.begun && !this.challengeFinished)
            {
                time += elapsed;
                popup.UnderBox.ClearText();
                ChallengeMission.FormatTimeAppendToStringBuilder((int)(time * 1000), ref popup.UnderBox.TextBuilder);

                bool fail = false;
                // Loss is checked before win. Any active blue planet whose centre is farther than
                // 800 plus its radius from startPosition, and so wholly outside the circle, fails
                // after 3 seconds.
                for (int i = 0; i < bluePlanets.Count; i++)
                {
                    if (!bluePlanets[i].isActive)
                        continue;
                    if (Vector2.Distance(bluePlanets[i].position, this.startPosition) > AtomChallenge.circleRadius + bluePlanets[i].radius)
                    {
                        fail = true;
                        break;
                    }
                }
                if (fail)//lose condition
                {
                    this.MissionDone(3, Strung.Get("challenge_atom_fail"));
                }
                else
                {
                    // Winning needs every active red planet at least 800 plus its radius away, and
                    // destroyed ones are skipped. With a radius of 20, a red planet at 815 still
                    // blocks the win while one at 820 does not.
                    bool win = true;
                    for (int i = 0; i < redPlanets.Count; i++)
                    {
                        if (!redPlanets[i].isActive)
                            continue;
                        if (Vector2.Distance(redPlanets[i].position, this.startPosition) < AtomChallenge.circleRadius + redPlanets[i].radius)
                        {
                            win = false;
                            break;
                        }
                    }
                    if (win)
                    {
                        this.MissionDone(2, (int)(time * 1000));
                    }
                }
            }
        }

        protected override Body InitPlayerSystem()
        {
            // The player is a lone planet placed 8000 beyond the screen edge, with no system to
            // orbit.
            Vector2 position = this.RandomSpawnPoint(8000);
            Planet planet = Planet.NewPlanet(world.planets, position, 70);
            return planet;
        }

        protected override void InitPhysicsOptions()
        {
            GameStats.Adjust_CollisionDamage_Factor.SetOverride(true, 0);
            GameStats.Adjust_Grav_Factor.SetOverride(true, 0.8f);
            GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 2.2f);
        }

        protected override void InitChallenge()
        {
            this.api.ClearAllMessages();
            this.api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(this.Identifier), 8, null);

            this.world.DespawnAllOffscreen(400);
            this.api.AddQuarantine(QuarantineType.Nothing, this.world.Player.Control.position, float.MaxValue);

            // The centre is 1000 left of the player's body, so the player starts beyond the 800
            // edge.
            this.startPosition = this.world.Player.Control.position + new Vector2(-1000, 0);
            this.area = this.world.BoundingAreas.AddBoundingArea(this.startPosition, Color.White, AtomChallenge.circleRadius);

            rand = new System.Random();
            for (int i = 0; i < AtomChallenge.redPlanetCount; i++)
            {
                Vector2 position = this.startPosition;
                float angle = (float)(rand.NextDouble() * MathHelper.TwoPi);
                // NextDouble * 128 + 32 keeps red planets 32 to 160 from the centre, so a draw of
                // 0.5 gives 96.
                float distance = (float)(rand.NextDouble() * AtomChallenge.atomRadius * 0.8f + AtomChallenge.atomRadius * 0.2f);
                position.X += (float)(distance * Math.Cos(angle));
                position.Y += (float)(distance * Math.Sin(angle));
                Planet p = Planet.NewPlanet(world.planets, position, 40, new Color(255, 100, 100), Color.Red, 3, 0, 0);
                this.api.AddMissionObject(p);
                redPlanets.Add(p);
            }
            for (int i = 0; i < AtomChallenge.bluePlanetCount; i++)
            {
                Vector2 position = this.startPosition;
                float angle = (float)(rand.NextDouble() * MathHelper.TwoPi);
                float distance = (float)(rand.NextDouble() * AtomChallenge.atomRadius);
                position.X += (float)(distance * Math.Cos(angle));
                position.Y += (float)(distance * Math.Sin(angle));
                // The blue planet sits exactly at the circle's centre.
                position = this.startPosition;
                Planet p = Planet.NewPlanet(world.planets, position, 70, new Color(100, 100, 255), Color.Blue, 2, 0, 0);
                this.api.AddMissionObject(p);
                bluePlanets.Add(p);
            }

            // Keeping begun false stops both the timer and the checks in Update until
            // ActuallyStarted fires 2 seconds later.
            this.begun = false;//still not begun
            this.api.AddTimedEvent(new MissionAPI.TimedEvent(this.ActuallyStarted), 0, 2);

            this.world.Music.PlayAmbient();
            this.world.Music.PlayTrack("music_suspense", true);
        }
        private void ActuallyStarted(int msgID)
        {
            this.popup = this.world.RightInterface.AddBasicPopup(59, Strung.Get("challenge_units_time"));
            this.popup.UnderBox.TextBuilder.Remove(0, this.popup.UnderBox.TextBuilder.Length);
            ChallengeMission.FormatTimeAppendToStringBuilder(0, ref this.popup.UnderBox.TextBuilder);
            // begun is set last, so the first timed Update already has its popup.
            this.begun = true;
        }

        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);
            this.MissionFailPlayerDestroyed(reason);
            // Destruction fails after 2 seconds and any control change after 3.
            this.MissionFailControlChanged(reason);
        }

        protected override void ResetChallenge()
        {
            if (popup != null)
            {
                this.popup.BeginFadeOut();
                this.popup = null;
            }
            if (this.area != null)
            {
                this.area.Remove();
                this.area = null;
            }
            this.begun = false;
            this.time = 0;
            // Emptying the lists means the next run checks only its own planets.
            this.redPlanets.Clear();
            this.bluePlanets.Clear();
        }

    }
}
