/*
 * Runs the game's missions. It builds the mission lists, keeps at most one current mission, and on
 * each Update polls one-shot monitors, timed callbacks, mission indicators and the message queue.
 * World events arrive through the event methods, which forward to the current mission and then
 * fire any matching monitor. A monitor is removed from its list before its callback runs, so the
 * callback may register new monitors. Messages form a queue in which only the front entry is
 * drawn; it fades in, counts time, then fades out before the next one starts. CreateMissions must
 * run before Update, GetMission or the indicator methods, since the mission lists stay null until
 * then.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;
 
namespace Solar2
{
    /// <summary>
    /// Draw renders only the message box anchored to the bottom-right corner of the viewport.
    /// Indicators and bounding areas are created through world.Indicators and world.BoundingAreas
    /// and are not drawn here.
    /// </summary>
    public class MissionAPI : Power.IDrawableObject
    {
        /// <summary>
        /// Decides how the front message ends. Timed ends after its own time, PressToContinue on
        /// SingleInputPressed, YesOrNo on YesInputPressed or NoInputPressed, and Static only when
        /// something calls TransitionOutMessage. A message with timeOutEventually set also ends
        /// after 60 time units.
        /// </summary>
        protected enum MessageType
        {
            Static,
            Timed,
            PressToContinue,
            YesOrNo
        }
        /// <summary>
        /// Kinds of watch. Each kind is kept in its own list, and the checking code in Update and
        /// the event methods walks those lists.
        /// </summary>
        private enum MonitorType
        {
            TargetDistance,
            PositionDistance,
            Destroy,
            InOrbit,
            NotInOrbit,
            Collision,
            BlackHoleSucked,
            PlayerAbsorb
        }
        /// <summary>
        /// A one-shot watch. The code that checks it removes it from its list before calling back,
        /// so it fires at most once and the callback can add or clear monitors without the loop
        /// revisiting it.
        /// </summary>
        private struct Monitor
        {
            public MonitorType type;
            public MonitorEvent callback;
            public int eventID;
            public GameObject obj1;
            public GameObject obj2;
            public Vector2 targetPosition;
            public float distance;
            /// <summary>
            /// Pair form for orbit and collision monitors; the handlers compare obj1 and obj2 by
            /// reference against the bodies in the event.
            /// </summary>
            public Monitor(MonitorType type, GameObject obj1, GameObject obj2)
            {
                this.type = type;
                this.obj1 = obj1;
                this.obj2 = obj2;
                this.targetPosition = Vector2.Zero;
                this.distance = 0.0f;
                this.callback = null;
                this.eventID = 0;
            }
            /// <summary>
            /// Form for target-distance monitors: Update fires when the player comes within
            /// distance plus the player's radius of obj1.
            /// </summary>
            public Monitor(MonitorType type, GameObject obj1, float distance)
            {
                this.type = type;
                this.obj1 = obj1;
                this.obj2 = null;
                this.targetPosition = Vector2.Zero;
                this.distance = distance;
                this.callback = null;
                this.eventID = 0;
            }
            /// <summary>
            /// Form for position-distance monitors, measured against a fixed point instead of an
            /// object, so going inactive cannot drop it.
            /// </summary>
            public Monitor(MonitorType type, Vector2 targetPosition, float distance)
            {
                this.type = type;
                this.obj1 = null;
                this.obj2 = null;
                this.targetPosition = targetPosition;
                this.distance = distance;
                this.callback = null;
                this.eventID = 0;
            }
            /// <summary>
            /// Single-object form for destroy, black-hole and player-absorb monitors, which only
            /// look at obj1.
            /// </summary>
            public Monitor(MonitorType type, GameObject obj1)
            {
                this.type = type;
                this.obj1 = obj1;
                this.obj2 = null;
                this.targetPosition = Vector2.Zero;
                this.distance = 0.0f;
                this.callback = null;
                this.eventID = 0;
            }

            /// <summary>
            /// Monitor is a struct, so this must be called on the local value before it is added to
            /// a list; calling it on a list element would change only a temporary copy.
            /// </summary>
            public void SetCallback(MonitorEvent callback, int eventID)
            {
                this.callback = callback;
                this.eventID = eventID;
            }
        }
        /// <summary>
        /// One queued message. callback1 is the continue or yes handler, or the transition-off
        /// handler for Static and Timed messages; callback2 is set only for YesOrNo and is the no
        /// handler.
        /// </summary>
        private struct Message
        {
            public MessageType type;
            public int msgID;
            public MessageEvent callback1;
            public MessageEvent callback2;
            /// <summary>
            /// Sprite index of the speaker icon. A value of -1 means no icon is drawn and no
            /// "message_new" cue plays when the message reaches the front.
            /// </summary>
            public int entityIconIndex;
            public string msg;
            /// <summary>
            /// On-screen duration for Timed messages, compared with messageTimer, which accumulates
            /// the elapsed values passed to Update. It is 0 for the other types, where it is not
            /// read.
            /// </summary>
            public float time;
            /// <summary>
            /// When true, the message fades out once messageTimer passes timeOutTime.
            /// </summary>
            public bool timeOutEventually;
            public Message(MessageType type, int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callback)
            {
                this.type = type;
                this.msgID = msgID;
				this.entityIconIndex = entityIconIndex;
				this.msg = msg;
                this.callback1 = callback;
                this.callback2 = null;
                this.time = 0.0f;
                this.timeOutEventually = timeOutEventually;
            }
            public Message(MessageType type, int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callback, float time)
            {
                this.type = type;
                this.msgID = msgID;
				this.entityIconIndex = entityIconIndex;
				this.msg = msg;
                this.callback1 = callback;
                this.callback2 = null;
                this.time = time;
                this.timeOutEventually = timeOutEventually;
            }
            public Message(MessageType type, int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callback1, MessageEvent callback2)
            {
                this.type = type;
                this.msgID = msgID;
				this.entityIconIndex = entityIconIndex;
				this.msg = msg;
                this.callback1 = callback1;
                this.callback2 = callback2;
                this.time = 0.0f;
                this.timeOutEventually = timeOutEventually;
            }
        }
        /// <summary>
        /// A delayed callback. Update adds elapsed to currentTime each frame; once currentTime
        /// reaches totalTime, Update removes the entry and calls callback with msgID.
        /// </summary>
        private struct TimedEventStruct
        {
            public TimedEvent callback;
            public int msgID;
            public float currentTime;
            public float totalTime;
            public TimedEventStruct(TimedEvent callback, int msgID, float currentTime, float totalTime)
            {
                this.callback = callback;
                this.msgID = msgID;
                this.currentTime = currentTime;
                this.totalTime = totalTime;
            }
        }
        /// <summary>
        /// Ties a ready indicator mission to its arrow indicator and the bounding area drawn at the
        /// same spot. proximityDistance is copied from the mission when the indicator is made.
        /// </summary>
        private struct MissionIndicator
        {
            public Mission mission;
            public Indicator indicator;
            public BoundingArea area;
            public float proximityDistance;
            public bool closeProximity;
            public MissionIndicator(Mission mission, Indicator indicator, BoundingArea area, float proximityDistance)
            {
                this.mission = mission;
                this.indicator = indicator;
                this.area = area;
                this.proximityDistance = proximityDistance;
                this.closeProximity = false;
            }
        }
        /// <summary>
        /// target is null for indicators that point at a fixed position; the position overload of
        /// RemoveSimpleIndicator only considers such entries.
        /// </summary>
        private struct SimpleIndicator
        {
            public GameObject target;
            public Indicator indicator;
            public SimpleIndicator(GameObject target, Indicator indicator)
            {
                this.target = target;
                this.indicator = indicator;
            }
        }
        /// <summary>
        /// target is null for areas placed at a fixed position; the position overload of
        /// RemoveBoundingArea only considers such entries.
        /// </summary>
        private struct SimpleBoundingArea
        {
            public GameObject target;
            public BoundingArea area;
            public SimpleBoundingArea(GameObject target, BoundingArea area)
            {
                this.target = target;
                this.area = area;
            }
        }
        /// <summary>
        /// Each callback receives the ID given when it was registered, so one handler can serve
        /// several registrations; the xenos fleet, for example, passes each ship's list index.
        /// </summary>
        public delegate void MonitorEvent(int eventID);
        public delegate void MessageEvent(int msgID);
        public delegate void TimedEvent(int msgID);

        /// <summary>
        /// Offset of the message box from the bottom-right corner of the viewport, in screen
        /// pixels. SetViewport sets it.
        /// </summary>
        public static Vector2 InterfacePosition = Vector2.Zero;
        /// <summary>
        /// Ratio of viewport width to 1280, applied to the box, icon and text through
        /// TransformMatrix.
        /// </summary>
        public static float InterfaceScale = 1.0f;
        /// <summary>
        /// Unscaled size of the message box; BoxHitArea and TransformMatrix multiply it by
        /// InterfaceScale.
        /// </summary>
        public static readonly Vector2 BackgroundSize = new Vector2(1100, 85);

        World world;
        Mission currentMission;
        List<Mission> indicatorMissions;
        List<SideMission> sideMissions;
        List<Mission> specialMissions;
        List<ChallengeMission> challengeMissions;
        /// <summary>
        /// Latched flag passed, negated, to MissionData.SetCompleted. BeginMission sets it true,
        /// and during a mission Update drops it to false on the first frame the god setting is not
        /// default or the player is dark matter. Nothing in this class sets it true again before
        /// the next BeginMission.
        /// </summary>
        bool godIsDefaultDuringMission = true;

        /// <summary>
        /// One list per monitor kind. Every entry is removed when it fires, and target-distance
        /// entries are also dropped without firing when their object goes inactive.
        /// </summary>
        List<Monitor> targetDistanceMonitors = new List<Monitor>(10);
        List<Monitor> positionDistanceMonitors = new List<Monitor>(10);
        List<Monitor> destroyMonitors = new List<Monitor>(10);
        List<Monitor> inOrbitMonitors = new List<Monitor>(10);
        List<Monitor> notInOrbitMonitors = new List<Monitor>(10);
        List<Monitor> collisionMonitors = new List<Monitor>(10);
        List<Monitor> blackHoleAbsorbMonitors = new List<Monitor>(10);
        List<Monitor> playerAbsorbMonitors = new List<Monitor>(10);

        /// <summary>
        /// messageTextBox is shared by every message. Draw refills its text from the front message
        /// each frame, and every queueing method returns this same instance.
        /// </summary>
        TextBox messageTextBox;
        TextBox pressToContinueTextBox;
        TextBox yesOrNoTextBox;
        /// <summary>
        /// Message queue. Only messages[0] is shown, timed and given input, and it leaves the list
        /// only in TransitionOutFinished; the entries behind it are dropped only by
        /// ClearAllMessages.
        /// </summary>
        List<Message> messages = new List<Message>(10);
        /// <summary>
        /// Fade level of the front message. Transitions aim it at 1 to show or 0 to hide, and
        /// Update treats above 0.99 or below 0.01 as finished. Draw uses it as alpha and as the
        /// width fraction of the icon.
        /// </summary>
        EasedFloat messageTransition = new EasedFloat(1.0f, Ease.quartEaseOut);
        /// <summary>
        /// isTransition is true while a fade runs, and transitionIn gives its direction. The input
        /// handlers ignore presses during a fade-out, so a callback cannot run twice.
        /// </summary>
        bool isTransition = false;
        bool transitionIn = true;
        /// <summary>
        /// How long the front message has been fully visible. It grows only while no fade is
        /// running and is reset when the message is removed.
        /// </summary>
        float messageTimer = 0.0f;
        /// <summary>
        /// Time, in the units of elapsed, after which a message with timeOutEventually fades out.
        /// The constructor also uses this value as the Y offset of the two prompt text boxes.
        /// </summary>
        private const float timeOutTime = 60.0f;
        /// <summary>
        /// Typewriter counter. Update adds one per frame while a message is queued, and Draw shows
        /// that many characters of the front message, so the reveal speed follows the frame rate.
        /// It is reset to 0 when a message is removed.
        /// </summary>
        int characterCount = 0;

        /// <summary>
        /// Pending delayed callbacks from AddTimedEvent. Update runs them whether or not a mission
        /// is active.
        /// </summary>
        List<TimedEventStruct> timedEvents = new List<TimedEventStruct>(100);
        /// <summary>
        /// Indicators for indicator missions that are ready and waiting to be approached.
        /// BeginMission clears them all.
        /// </summary>
        List<MissionIndicator> missionIndicators = new List<MissionIndicator>(10);
        /// <summary>
        /// Value passed to Funk.RandVector when picking indicator positions around the camera
        /// centre.
        /// </summary>
        private const float spawnDistance = 8000.0f;
        /// <summary>
        /// An indicator whose Distance grows beyond this is moved to a fresh position picked by
        /// GetMissionIndicatorPosition.
        /// </summary>
        private const float maxDistance = 16000.0f;

        /// <summary>
        /// Objects flagged as mission objects. AddMissionObject ignores duplicates, and Update
        /// drops entries that have gone inactive.
        /// </summary>
        List<GameObject> missionObjects = new List<GameObject>(70);
        List<SimpleIndicator> simpleIndicators = new List<SimpleIndicator>(10);
        List<SimpleBoundingArea> boundingAreas = new List<SimpleBoundingArea>(10);

        /// <summary>
        /// While xenosFleetActive is true, Update steers the fleet ships toward the player.
        /// xenosFleetShips keeps a null in place of each destroyed ship, so list indexes used as
        /// monitor event IDs stay valid.
        /// </summary>
        bool xenosFleetActive = false;
        List<Ship> xenosFleetShips = new List<Ship>(70);
        /// <summary>
        /// When the surviving ship count drops to exactly indicatorAmount, every survivor gets an
        /// indicator; eventOnAllDead fires once the last ship is destroyed.
        /// </summary>
        int indicatorAmount;
        MonitorEvent eventOnAllDead = null;

        /// <summary>
        /// Highlight level of the message box background. Tapped drives it, and Draw multiplies it
        /// into the background fill.
        /// </summary>
        public DynamicEasedFloat textMessageBackgroundAlpha = new DynamicEasedFloat(10);

        /// <summary>
        /// Copied from the left interface's visibility by InterfaceToggled. While false,
        /// approaching an indicator moves it away instead of starting its mission.
        /// </summary>
        bool canStartLocationMissions = false;

        #region GET/SET
        public bool HasActiveMission { get { return currentMission != null; } }
        public Mission CurrentMission { get { return currentMission; } }
        public bool IsChallengeMission { get { return currentMission != null && currentMission is ChallengeMission; } }
        #endregion
        #region CONSTRUCTION
        /// <summary>
        /// Builds the three text boxes once. The message box starts empty and is filled in Draw.
        /// The two right-aligned prompts are drawn only for PressToContinue and YesOrNo messages.
        /// </summary>
        public MissionAPI(World world)
        {
            this.world = world;
            messageTransition.AbsoluteValue = 0;
            messageTextBox = new TextBox(world.epsilon.Main.FontsContent["venus_14"], null, new Vector2(0.7f, 1.0f));
            messageTextBox.Position = new Vector2(105.0f, 5.0f);
            messageTextBox.Color = Color.LightGray;
            
            string msg = Strung.Get("interface_missionapi_presscontinue_tablet");
            var font = world.epsilon.Main.FontsContent["venus_12"];
            var scale = Vector2.One * 0.833f;
            pressToContinueTextBox = new TextBox(font, msg, scale, 1000.0f, TextBoxAlign.Right);
            pressToContinueTextBox.Position = new Vector2(85.0f, timeOutTime);
            pressToContinueTextBox.Color = new Color(150, 150, 150);

            // The yes/no prompt text is chosen from Main.XboxControls only here, so later changes
            // to that setting leave this prompt as it was.
            msg = Strung.Get(Main.XboxControls ? "interface_missionapi_yesorno_xbox" : "interface_missionapi_yesorno_pc");
            yesOrNoTextBox = new TextBox(font, msg, scale, 1000.0f, TextBoxAlign.Right);
            yesOrNoTextBox.Position = new Vector2(85.0f, timeOutTime);
            yesOrNoTextBox.Color = new Color(150, 150, 150);
        }
        /// <summary>
        /// Fills the four mission lists. It must run before Update, GetMission,
        /// BeginMission(string) or the indicator methods, which index these lists. Order matters:
        /// GetMission returns the first match, and both the side-mission loop in Update and
        /// SpawnAllMissionIndicators walk the lists in this order.
        /// </summary>
        public void CreateMissions()
        {
            //Side Missions
            sideMissions = new List<SideMission>(10);
            sideMissions.Add(new Introduction(world, BodyType.Asteroid, null));
            sideMissions.Add(new IntroPlanet(world, BodyType.Planet, null));
            sideMissions.Add(new IntroLife(world, BodyType.Planet, null));
            sideMissions.Add(new IntroStar(world, BodyType.Star, null));
            sideMissions.Add(new IntroBlackHole(world, BodyType.BlackHole, null));
            sideMissions.Add(new IntroSaved(world, BodyType.Star, null));
            // The trial side mission is added only when not running the full version.
            if (!Main.IsFullVersion)
                sideMissions.Add(new TrialMission(world, BodyType.None, null));

            //Special (location unimportant) Missions
            specialMissions = new List<Mission>(5);
            specialMissions.Add(new IntroRespawn(world, BodyType.None, null));

            //Missions tied to a star, planet, asteroid, or black hole
            indicatorMissions = new List<Mission>(40);
            // Each indicator mission receives a body type, an integer and an optional array of
            // identifier strings, all handled inside the mission class. Here, only MissionReady
            // decides whether its indicator is spawned.
            indicatorMissions.Add(new AssassinMission1(world, BodyType.Asteroid, 23, null));
            indicatorMissions.Add(new AssassinMission2(world, BodyType.Asteroid, 23, new string[] { "m_assassin1" }));
            indicatorMissions.Add(new AssassinMission3(world, BodyType.Asteroid, 23, new string[] { "m_assassin2" }));
            indicatorMissions.Add(new MissileAvoider1(world, BodyType.Asteroid, 19, null));
            indicatorMissions.Add(new MissileAvoider2(world, BodyType.Asteroid, 19, new string[] { "m_missileAvoider1" }));
            indicatorMissions.Add(new StarDodger(world, BodyType.Asteroid, 17, new string[] { "m_missileAvoider2" }));
            indicatorMissions.Add(new Kamikaze1(world, BodyType.Asteroid, 21, null));
            indicatorMissions.Add(new Kamikaze2(world, BodyType.Asteroid, 24, new string[] { "m_kamikaze1" }));
            indicatorMissions.Add(new BestFriend(world, BodyType.Asteroid, 22, null));
            indicatorMissions.Add(new XenosPlanet1(world, BodyType.Planet, 23, null));
            indicatorMissions.Add(new XenosPlanet2(world, BodyType.Planet, 23, new string[] { "m_xenosPlanet1" }));
            indicatorMissions.Add(new XenosPlanet3(world, BodyType.Planet, 23, new string[] { "m_xenosPlanet2" }));
            indicatorMissions.Add(new DuelPlanet1(world, BodyType.Planet, 21, null));
            indicatorMissions.Add(new DuelPlanet2(world, BodyType.Planet, 24, new string[] { "m_duelPlanet1" }));
            indicatorMissions.Add(new Pruning1(world, BodyType.Planet, 20, null));
            indicatorMissions.Add(new OrbitFixer(world, BodyType.Planet, 20, new string[] { "m_pruning1" }));
            indicatorMissions.Add(new Pruning2(world, BodyType.Planet, 20, new string[] { "m_orbitFixer" }));
            indicatorMissions.Add(new UntouchablePlanet(world, BodyType.Planet, 13, null));
            indicatorMissions.Add(new PlanetDodger(world, BodyType.Planet, 22, new string[] { "m_untouchablePlanet" }));
            indicatorMissions.Add(new DuelStar2(world, BodyType.Star, 24, null));
            indicatorMissions.Add(new DuelStar3(world, BodyType.Star, 24, new string[] { "m_duelStar2" }));
            indicatorMissions.Add(new DuelStar4(world, BodyType.Star, 18, new string[] { "m_duelStar3" }));
            indicatorMissions.Add(new XenosStar1(world, BodyType.Star, 23, null));
            indicatorMissions.Add(new XenosStar2(world, BodyType.Star, 23, new string[] { "m_xenosStar1" }));
            indicatorMissions.Add(new XenosStar3(world, BodyType.Star, 23, new string[] { "m_xenosStar2" }));
            indicatorMissions.Add(new LifeProtector1(world, BodyType.Star, 17, null));
            indicatorMissions.Add(new UntouchableStar(world, BodyType.Star, 13, new string[] { "m_lifeProtector1" }));
            indicatorMissions.Add(new StripperStar(world, BodyType.Star, 15, new string[] { "m_untouchableStar" }));
            indicatorMissions.Add(new PlanetStealer1(world, BodyType.Star, 20, null));
            indicatorMissions.Add(new PlanetStealer2(world, BodyType.Star, 20, new string[] { "m_planetStealer1" }));
            indicatorMissions.Add(new Getaway(world, BodyType.Star, 22, new string[] { "m_planetStealer2" }));
            // FinalBossMessage goes into sideMissions although it is created in this block, and it
            // receives MissionTrees.StoryEndTierMissions; FinalBoss then lists
            // "m_finalBossMessage".
            sideMissions.Add(new FinalBossMessage(world, BodyType.None, MissionTrees.StoryEndTierMissions));
            indicatorMissions.Add(new FinalBoss(world, BodyType.Star, 16, new string[] { "m_finalBossMessage" }));

            //Challenges
            challengeMissions = new List<ChallengeMission>(10);
            // Challenge missions get no indicator and no side-mission update; within this class
            // they are reached only through GetMission.
            challengeMissions.Add(new ConcertChallenge(world));
            challengeMissions.Add(new StayYoungChallenge(world));
            challengeMissions.Add(new PlanetSurvivalChallenge(world));
            challengeMissions.Add(new GetawayChallenge(world));
            challengeMissions.Add(new PlanetStealerChallenge(world));
            challengeMissions.Add(new AtomChallenge(world));
            challengeMissions.Add(new DarkDodgerChallenge(world));
            challengeMissions.Add(new StarDuelChallenge(world));
            challengeMissions.Add(new GeometryChallenge(world));
            challengeMissions.Add(new SnowballFight(world));
        }
        /// <summary>
        /// Static, so it affects every instance. The margin stays at 20 pixels while the scale
        /// follows width: a 1920-wide viewport gives 1920 / 1280 = 1.5.
        /// </summary>
        public static void SetViewport(Viewport viewport)
        {
            InterfacePosition.X = 20.0f;
            InterfacePosition.Y = 20.0f;
            InterfaceScale = viewport.Width / 1280.0f;
        }
        /// <summary>
        /// Call whenever the left interface is shown or hidden, so proximity starts follow its
        /// current visibility.
        /// </summary>
        public void InterfaceToggled()
        {
            canStartLocationMissions = world.LeftInterface.InterfaceVisible;
        }
        #endregion
        #region INTERFACE
        /// <summary>
        /// Hit test for the message box, active only when the front message is PressToContinue;
        /// otherwise it returns false. With alphaOnHit, the highlight target becomes 1 on a hit and
        /// 0 off it. With totallyTapped, a hit sets the highlight's absolute value to 1 and its
        /// Value to 0. The hit result is returned either way.
        /// </summary>
        public bool Tapped(Vector2 screenMousePosition, bool alphaOnHit, bool totallyTapped)
        {
            if (messages.Count == 0 || messages[0].type != MessageType.PressToContinue)
                return false;
             
            var area = BoxHitArea();

            var hit = area.Contains((int)screenMousePosition.X, (int)screenMousePosition.Y);
            if (alphaOnHit)
            {
                textMessageBackgroundAlpha.Value = hit ? 1.0f : 0;
            }
            else if (totallyTapped)
            {
                if (hit)
                {
                    textMessageBackgroundAlpha.AbsoluteValue = 1;
                    textMessageBackgroundAlpha.Value = 0;
                }
            }
            return hit;
        }

        /// <summary>
        /// Screen rectangle of the message box: the box origin mapped through TransformMatrix, with
        /// the scaled BackgroundSize as its size. On a 1280x720 viewport at scale 1, this is
        /// (1280-20-1100, 720-20-85) = (160, 615) with size 1100x85.
        /// </summary>
        private Rectangle BoxHitArea()
        {
            var transform = TransformMatrix();

			Vector2 position = new Vector2(0, 0);
            
			position = Vector2.Transform(position, transform);
			return new Rectangle((int)position.X, (int)position.Y,  (int)(BackgroundSize.X * InterfaceScale), (int)(BackgroundSize.Y * InterfaceScale));
        }
        #endregion
        #region UPDATE & EVENT HANDLERS
        /// <summary>
        /// Per-frame driver. The order is destroy monitors, mission-object pruning, fleet steering,
        /// distance monitors (only with a player body), timed events, indicator and side-mission
        /// checks (only with no mission), the current mission's own Update, then message fades and
        /// timers.
        /// </summary>
        public void Update(float elapsed)
        {
            textMessageBackgroundAlpha.Update(elapsed);

            //
            //						Missions & Monitors
            //--------------------------------------------------------------
            //

            Body player = world.Player.Control;

            //Check Destroy monitors
            for (int i = destroyMonitors.Count - 1; i >= 0; --i)
            {
                // A callback fired earlier in this loop may have cleared or shrunk the list,
                // leaving i past its end; the same guard appears in every monitor loop.
                if (i >= destroyMonitors.Count)
                    continue;

                Monitor monitor = destroyMonitors[i];
                // Destroy monitors have no time-out: an entry stays until its object's isActive
                // turns false, and it is removed before its callback runs.
                if (!monitor.obj1.isActive)
                {
                    Monitor monitor2 = destroyMonitors[i];
                    destroyMonitors.RemoveAt(i);
                    monitor2.callback(monitor2.eventID);
                }
            }
            //Remove any mission objects that aren't active
            for (int i = missionObjects.Count - 1; i >= 0; --i)
            {
                // Inactive objects are dropped here without clearing their missionObject flag,
                // unlike RemoveMissionObject.
                if (i < missionObjects.Count)
                {
                    if (!missionObjects[i].isActive)
                    {
                        missionObjects.RemoveAt(i);
                    }
                }
            }
            //Xenos Fleet operations
            if (xenosFleetActive)
            {
                // Every frame, each live ship's home follows the player, or the camera centre when
                // there is no player body.
                Vector2 safePosition = SafePlayerPosition();
                for (int i = 0; i < xenosFleetShips.Count; ++i)
                {
                    // Null slots are destroyed ships, kept so that later ships keep their index.
                    if (xenosFleetShips[i] == null)
                    {
                        continue;
                    }
                    
                    xenosFleetShips[i].homePosition = safePosition;
                    // Only ships whose states.ActiveState is 0 also get their target moved; ships
                    // in other states keep their current target.
                    if (xenosFleetShips[i].states.ActiveState == 0)
                    {
                        xenosFleetShips[i].targetPosition = safePosition;
                    }
                }
            }

            // Rest of the functions depend on a player control
            if (player != null)
            {
                //Monitor target distance for missions
                for (int i = targetDistanceMonitors.Count - 1; i >= 0; --i)
                {
                    if (i >= targetDistanceMonitors.Count)
                        continue;

                    Monitor distanceMonitor = targetDistanceMonitors[i];
                    // An inactive target removes the monitor without calling back, unlike destroy
                    // monitors.
                    if (!distanceMonitor.obj1.isActive)
                    {
                        targetDistanceMonitors.RemoveAt(i);
                        continue;
                    }
                    Monitor distanceMonitor2 = targetDistanceMonitors[i];
                    // Compared squared to avoid a square root. With distance 100 and player radius
                    // 50, it fires once the squared gap is under 150 * 150 = 22500.
                    if (Vector2.DistanceSquared(distanceMonitor2.obj1.position, player.position) < (targetDistanceMonitors[i].distance + player.radius) * (targetDistanceMonitors[i].distance + player.radius))
                    {
                        Monitor distanceMonitor3 = targetDistanceMonitors[i];
                        targetDistanceMonitors.RemoveAt(i);
                        distanceMonitor3.callback(distanceMonitor3.eventID);
                    }
                }

                //Monitor position distance for missions
                for (int i = positionDistanceMonitors.Count - 1; i >= 0; --i)
                {
                    if (i >= positionDistanceMonitors.Count)
                        continue;

                    Monitor posDistanceMonitor = positionDistanceMonitors[i];
                    // Same test against a fixed point. These monitors stay until the player
                    // reaches the point or ClearAllMonitors runs.
                    if (Vector2.DistanceSquared(posDistanceMonitor.targetPosition, player.position) < (positionDistanceMonitors[i].distance + player.radius) * (positionDistanceMonitors[i].distance + player.radius))
                    {
                        Monitor posDistanceMonitor2 = positionDistanceMonitors[i];
                        positionDistanceMonitors.RemoveAt(i);
                        posDistanceMonitor2.callback(posDistanceMonitor2.eventID);
                    }
                }
            }

            //Update timedEvents
            for (int i = timedEvents.Count - 1; i >= 0; --i)
            {
                if (i >= timedEvents.Count)
                    continue;

                // Example: totalTime 2 with elapsed 0.5 per frame reaches 2.0 on the fourth frame,
                // so the event is removed and called then. A totalTime of 0 or less fires on the
                // next Update.
                TimedEventStruct timedEvent = timedEvents[i];
                timedEvent.currentTime += elapsed;
                if (timedEvent.currentTime < timedEvent.totalTime)
                {
                    // Written back because TimedEventStruct is a struct and timedEvent is a copy.
                    timedEvents[i] = timedEvent;
                    continue;
                }
                // Removed before the call so the callback may add a new timed event. The new event
                // is appended past i and is not reached by this backwards loop until the next
                // frame.
                timedEvents.RemoveAt(i);
                timedEvent.callback(timedEvent.msgID);
            }

            //Check if player is near any starting point for missions and their active state
            if (currentMission == null)
            {
                // Indicator missions can only start while there is no current mission and the
                // player has a body.
                if (player != null)
                {
                    //Check indicator missions
                    for (int i = missionIndicators.Count - 1; i >= 0; --i)
                    {
                        MissionIndicator missionIndicator = missionIndicators[i];
                        // Too far away: the old indicator is removed, a new one is made at a fresh
                        // spot, and the bounding area is retargeted. The updated copy is then
                        // stored back, since MissionIndicator is a struct.
                        if (missionIndicator.indicator.Distance > maxDistance)
                        {
                            //Remove and redo indicator with new location target
                            MissionIndicator missionIndicator2 = missionIndicators[i];
                            missionIndicator2.indicator.Remove();
                            Vector2 targetPosition = GetMissionIndicatorPosition();
                            MissionIndicator missionIndicator3 = missionIndicators[i];
                            missionIndicator3.area.SetTarget(targetPosition);
                            Mission mission = missionIndicator2.mission;
                            missionIndicator2.indicator = world.Indicators.AddMissionIndicator(targetPosition, mission.GetMissionIconColor(), mission.GetMissionIconScale(), new IndicatorTargetDestroyed(mission.MissionIndicator));
                            missionIndicators[i] = missionIndicator2;
                            continue;
                        }

                        float pDistance;
                        MissionIndicator missionIndicator4 = missionIndicators[i];
                        // The trigger radius is the mission's proximity plus the player radius,
                        // doubled while the interface is hidden. For example, proximity 200 and
                        // radius 50 give 250, or 500 when hidden.
                        pDistance = missionIndicator4.proximityDistance + player.radius;
                        
                        if (!canStartLocationMissions)
                            pDistance *= 2;

                        MissionIndicator missionIndicator5 = missionIndicators[i];
                        if (missionIndicator5.indicator.Distance < pDistance)
                        {
                            // BeginMission clears missionIndicators, so the loop must stop at once
                            // instead of indexing the emptied list.
                            if (canStartLocationMissions)
                            {
                                MissionIndicator missionIndicator6 = missionIndicators[i];
                                BeginMission(missionIndicator6.mission);
                                break;
                            }
                            else
                            {
                                //Remove and redo indicator with new location target
                                MissionIndicator missionIndicator2 = missionIndicators[i];
                                missionIndicator2.indicator.Remove();
                                Vector2 targetPosition = GetMissionIndicatorPosition();
                                missionIndicators[i].area.SetTarget(targetPosition);
                                {
                                    Mission mission = missionIndicator2.mission;
                                    missionIndicator2.indicator = world.Indicators.AddMissionIndicator(targetPosition, mission.GetMissionIconColor(), mission.GetMissionIconScale(), new IndicatorTargetDestroyed(mission.MissionIndicator));
                                    missionIndicators[i] = missionIndicator2;
                                }
                            }
                        }
                    }

                    //Check side missions
                    for (int i = 0; i < sideMissions.Count; ++i)
                    {
                        if (!sideMissions[i].MissionReady())
                            continue;

                        sideMissions[i].UpdateSideMission(elapsed);
                        if (currentMission != null)
                            break;
                    }
                }
            }
            // Also reached in the same frame a mission was started above, so a new mission gets
            // its first Update immediately.
            if (currentMission != null)
            {
                //Check misson status
                currentMission.Update(elapsed);
                
                // Update GOD status during missions
                if (godIsDefaultDuringMission)
                {
                    // Once the god setting is non-default or the player is dark matter, the flag
                    // stays false, because this block only runs while it is true.
                    if (GameStats.IsDefaultGod() && !world.Player.isDarkMatter())
                        godIsDefaultDuringMission = true;
                    else
                        godIsDefaultDuringMission = false;
                }
            } 
            
            //
            //						Messages
            //--------------------------------------------------------------
            //

            //Check message transition
            messageTransition.Update(elapsed);
            // Fades end by threshold instead of an exact value. TransitionOutFinished may start
            // the next message's fade-in straight away.
            if (isTransition && messages.Count > 0)
            {
                if (transitionIn && messageTransition.Value > 0.99f)
                {
                    //Transitioned finished
                    TransitionInFinished();
                }
                else if (!transitionIn && messageTransition.Value < 0.01f)
                {
                    //Transitioned finished
                    TransitionOutFinished();
                }
            }

            //Count time until message is timed out
            if (!isTransition && messages.Count > 0)
            {
                messageTimer += elapsed;
                if (messages[0].type == MessageType.Timed && messageTimer > messages[0].time)
                {
                    //Time's up for message
                    TransitionOutMessage();
                }
                else if (messages[0].timeOutEventually && messageTimer > timeOutTime)
                {
                    //Time's up for message
                    TransitionOutMessage();
                }
            }
            
            // Counts frames, not time. The counter keeps growing past the message length, and Draw
            // clamps it.
            if (messages.Count > 0)
            {
                characterCount++;
            }
        }
        /// <summary>
        /// Searches indicator, side, special and then challenge missions, returning the first
        /// identifier match. It throws if nothing matches, so every identifier passed in has to
        /// belong to a mission built in CreateMissions.
        /// </summary>
        public Mission GetMission(String missionIdentifier)
        {
            for (int i = 0; i < indicatorMissions.Count; ++i)
            {
                if (indicatorMissions[i].Identifier == missionIdentifier)
                    return indicatorMissions[i];
            }
            for (int i = 0; i < sideMissions.Count; ++i)
            {
                if (sideMissions[i].Identifier == missionIdentifier)
                    return sideMissions[i];
            }
            for (int i = 0; i < specialMissions.Count; ++i)
            {
                if (specialMissions[i].Identifier == missionIdentifier)
                    return specialMissions[i];
            }
            for (int i = 0; i < challengeMissions.Count; ++i)
            {
                if (challengeMissions[i].Identifier == missionIdentifier)
                    return challengeMissions[i];
            }
            throw new Exception("Mis: " + missionIdentifier + " missing mission object for mission identifier");
        }

        #endregion
        #region MISSIONS
        public void BeginMission(String missionIdentifier)
        {
            BeginMission(GetMission(missionIdentifier));
        }

        /// <summary>
        /// Throws if a mission is running, so callers must check HasActiveMission or end the
        /// mission first. The player state is saved before anything else changes; then all
        /// indicators are removed and the god latch is reset before Begin runs.
        /// </summary>
        public void BeginMission(Mission mission)
        {
            if (currentMission != null)
                throw new Exception("Cannot start a mission with one already running");
            #region Challenge Timer Check
            world.Player.SaveCurrentPlayerState();
            #endregion
            ClearAllMissionIndicators();
            godIsDefaultDuringMission = true;
            currentMission = mission;
            currentMission.Begin();
        }

        /// <summary>
        /// Ends without respawning the player, so indicators are spawned again.
        /// </summary>
        public void EndMission(bool missionPassed)
        {
            EndMission(missionPassed, false);
        }

        /// <summary>
        /// Throws if no mission runs. A pass is recorded with the inverted god latch, and the game
        /// is saved only the first time a mission is passed and only in the full version. Queued
        /// messages are cleared except the one on screen, which fades out. The mission is reset and
        /// detached before the player is respawned or indicators are spawned, so
        /// SpawnAllMissionIndicators sees no current mission.
        /// </summary>
        public void EndMission(bool missionPassed, bool respawnPlayer)
        {
            if (currentMission == null)
                throw new Exception("Cannot end a mission if there isn't one");
            
            if (missionPassed)
            {
                bool missionWasPreviouslyCompleted = MissionData.IsCompleted(currentMission.Identifier);
                MissionData.SetCompleted(currentMission.Identifier, true, !godIsDefaultDuringMission);

                // save game at end of first time missions
                if (!missionWasPreviouslyCompleted && Main.IsFullVersion)
                    world.epsilon.SaveGame(false);
            }
            
            ClearAllMessages();
            
            currentMission.Reset();
            currentMission = null;
            // Respawn happens after a heart collection style game over, spawning indicators is done in the respawn
            if (respawnPlayer)
            {
                world.Player.RespawnPlayerFromSaved();
            }
            else
            {
                SpawnAllMissionIndicators();
            }
        }

        /// <summary>
        /// Only asks the mission to abort; currentMission stays set until EndMission is called.
        /// </summary>
        public void AbortMission()
        {
            if (currentMission != null)
            {
                currentMission.Abort();
            }
        }
        public bool WasDefaultGodMode()
        {
            return godIsDefaultDuringMission;
        }
        #endregion
        #region EVENTS
        /// <summary>
        /// Each event method forwards to the current mission when there is one. Those with monitor
        /// lists then check their monitors whether or not a mission runs.
        /// </summary>
        public void PlayerDestroyedEvent()
        {
            if (currentMission != null)
                currentMission.PlayerDestroyedEvent();
        }
        /// <summary>
        /// With no mission running, a new player body triggers an indicator refresh, which adds or
        /// removes indicators to match MissionReady.
        /// </summary>
        public void PlayerControlChanged()
        {
            if (currentMission != null)
                currentMission.PlayerControlChanged();
            else if (world.Player.Control != null)
                UpdateMissionIndicatorsIfRequired();
        }
        /// <summary>
        /// A manual respawn during a mission fails it with MissionFailReason.ManualRespawn; with no
        /// mission, nothing happens.
        /// </summary>
        public void PlayerManualRespawnEvent()
        {
            if (currentMission != null)
                currentMission.MissionFail(MissionFailReason.ManualRespawn);
        }
        public void BodyCollisionEvent(Body body1, Body body2)
        {
            if (currentMission != null)
                currentMission.BodyCollisionEvent(body1, body2);

            // Matches the pair in either order. For a monitor on (A, B), an event (A, B) passes
            // the else branch. An event (B, A) passes the first branch, because obj1 equals body2
            // and obj2 equals body1.
            for (int i = collisionMonitors.Count - 1; i >= 0; --i)
            {
                if (i >= collisionMonitors.Count)
                    continue;

                Monitor collisionMonitor = collisionMonitors[i];
                if (collisionMonitor.obj1 != body1)
                {
                    Monitor collisionMonitor2 = collisionMonitors[i];
                    if (collisionMonitor2.obj1 != body2)
                        continue;
                    if (collisionMonitors[i].obj2 != body1)
                        continue;
                }
                else
                {
                    Monitor collisionMonitor3 = collisionMonitors[i];
                    if (collisionMonitor3.obj2 != body2)
                        continue;
                }

                Monitor collisionMonitor4 = collisionMonitors[i];
                collisionMonitors.RemoveAt(i);
                collisionMonitor4.callback(collisionMonitor4.eventID);
            }
        }
        public void OrbitInitiatedEvent(Body parent, Body moon)
        {
            if (currentMission != null)
                currentMission.OrbitInitiatedEvent(parent, moon);

            // Unlike collision monitors, orbit monitors are order-sensitive: obj1 must be the
            // parent and obj2 the moon.
            for (int i = inOrbitMonitors.Count - 1; i >= 0; --i)
            {
                if (i >= inOrbitMonitors.Count)
                    continue;

                Monitor orbitMonitor = inOrbitMonitors[i];
                if (orbitMonitor.obj1 != parent)
                    continue;

                if (inOrbitMonitors[i].obj2 != moon)
                    continue;

                Monitor monitor = inOrbitMonitors[i];
                inOrbitMonitors.RemoveAt(i);
                monitor.callback(monitor.eventID);
            }
        }
        public void OrbitTerminatedEvent(Body parent, Body moon)
        {
            if (currentMission != null)
                currentMission.OrbitTerminatedEvent(parent, moon);

            // Mirrors the in-orbit check, but fires when the parent-moon orbit ends.
            for (int i = notInOrbitMonitors.Count - 1; i >= 0; --i)
            {
                if (i >= notInOrbitMonitors.Count)
                    continue;

                Monitor notOrbitMonitor = notInOrbitMonitors[i];
                if (notOrbitMonitor.obj1 != parent)
                    continue;

                if (notInOrbitMonitors[i].obj2 != moon)
                    continue;

                Monitor monitor = notInOrbitMonitors[i];
                notInOrbitMonitors.RemoveAt(i);
                monitor.callback(monitor.eventID);
            }
        }
        public void ShipDestroyedByBodyEvent(Body nearestBody, Ship shipKilled)
        {
            if (currentMission != null)
                currentMission.ShipDestroyedByBodyEvent(nearestBody, shipKilled);
        }
        public void ShipDestroyedByObjectEvent(GameObject obj, Ship shipKilled)
        {
            if (currentMission != null)
                currentMission.ShipDestroyedByObjectEvent(obj, shipKilled);
        }
        public void BlackHoleSucked(BlackHole blackHole, GameObject sucked)
        {
            if (currentMission != null)
                currentMission.BlackHoleSucked(blackHole, sucked);

            // Only the absorbed object is matched; which black hole absorbed it is not checked.
            for (int i = blackHoleAbsorbMonitors.Count - 1; i >= 0; --i)
            {
                if (i >= blackHoleAbsorbMonitors.Count)
                    continue;

                if (blackHoleAbsorbMonitors[i].obj1 != sucked)
                    continue;

                Monitor monitor = blackHoleAbsorbMonitors[i];
                blackHoleAbsorbMonitors.RemoveAt(i);
                monitor.callback(monitor.eventID);
            }
        }
        public void PlayerAbsorbedSomething(Body absorbed)
        {
            if (currentMission != null)
                currentMission.PlayerAbsorbedSomething(absorbed);

            // Fires when the player absorbs the exact body given to MonitorPlayerAbsorb.
            for (int i = playerAbsorbMonitors.Count - 1; i >= 0; --i)
            {
                if (i >= playerAbsorbMonitors.Count)
                    continue;

                if (playerAbsorbMonitors[i].obj1 != absorbed)
                    continue;

                Monitor monitor = playerAbsorbMonitors[i];
                playerAbsorbMonitors.RemoveAt(i);
                monitor.callback(monitor.eventID);
            }
        }
        #endregion
        #region MONITORS
        /// <summary>
        /// Each registration method below builds a one-shot monitor and appends it. Duplicates are
        /// allowed and each fires separately, with eventID handed back to the callback.
        /// </summary>
        public void MonitorTargetDistance(int eventID, MonitorEvent callback, GameObject obj, float distanceForTrigger)
        {
            Monitor monitor = new Monitor(MonitorType.TargetDistance, obj, distanceForTrigger);
            monitor.SetCallback(callback, eventID);
            targetDistanceMonitors.Add(monitor);
        }
        public void MonitorPositionDistance(int eventID, MonitorEvent callback, Vector2 position, float distanceForTrigger)
        {
            Monitor monitor = new Monitor(MonitorType.PositionDistance, position, distanceForTrigger);
            monitor.SetCallback(callback, eventID);
            positionDistanceMonitors.Add(monitor);
        }
        public void MonitorDestruction(int eventID, MonitorEvent callback, GameObject obj)
        {
            Monitor monitor = new Monitor(MonitorType.Destroy, obj);
            monitor.SetCallback(callback, eventID);
            destroyMonitors.Add(monitor);
        }
        public void MonitorNotInOrbit(int eventID, MonitorEvent callback, Body parent, Body moon)
        {
            Monitor monitor = new Monitor(MonitorType.NotInOrbit, parent, moon);
            monitor.SetCallback(callback, eventID);
            notInOrbitMonitors.Add(monitor);
        }
        public void MonitorInOrbit(int eventID, MonitorEvent callback, Body parent, Body moon)
        {
            Monitor monitor = new Monitor(MonitorType.InOrbit, parent, moon);
            monitor.SetCallback(callback, eventID);
            inOrbitMonitors.Add(monitor);
        }
        public void MonitorCollision(int eventID, MonitorEvent callback, Body obj1, Body obj2)
        {
            Monitor monitor = new Monitor(MonitorType.Collision, obj1, obj2);
            monitor.SetCallback(callback, eventID);
            collisionMonitors.Add(monitor);
        }
        public void MonitorBlackHoleSuck(int eventID, MonitorEvent callback, GameObject obj)
        {
            Monitor monitor = new Monitor(MonitorType.BlackHoleSucked, obj);
            monitor.SetCallback(callback, eventID);
            blackHoleAbsorbMonitors.Add(monitor);
        }
        public void MonitorPlayerAbsorb(int eventID, MonitorEvent callback, Body obj)
        {
            Monitor monitor = new Monitor(MonitorType.PlayerAbsorb, obj);
            monitor.SetCallback(callback, eventID);
            playerAbsorbMonitors.Add(monitor);
        }
        /// <summary>
        /// Drops every monitor of every kind without calling any callback.
        /// </summary>
        public void ClearAllMonitors()
        {
            targetDistanceMonitors.Clear();
            positionDistanceMonitors.Clear();
            destroyMonitors.Clear();
            inOrbitMonitors.Clear();
            notInOrbitMonitors.Clear();
            collisionMonitors.Clear();
            blackHoleAbsorbMonitors.Clear();
            playerAbsorbMonitors.Clear();
        }
        #endregion
        #region MESSAGES
        /// <summary>
        /// Queues a message that stays until TransitionOutMessage is called or, with
        /// timeOutEventually, until the time-out. callbackOnTransitionOff runs when its fade-out
        /// finishes.
        /// </summary>
        public TextBox AddStaticMessageToQueue(int msgID, int entityIconIndex, String msg, bool timeOutEventually, MessageEvent callbackOnTransitionOff)
        {
            Message message = new Message(MessageType.Static, msgID, entityIconIndex, msg, timeOutEventually, callbackOnTransitionOff);
            messages.Add(message);
            MessageAdded();
            return messageTextBox;
        }
        /// <summary>
        /// upTime starts counting only after the fade-in ends, and the callback runs after the
        /// fade-out.
        /// </summary>
        public TextBox AddTimedMessageToQueue(int msgID, int entityIconIndex, String msg, float upTime, MessageEvent callbackOnTransitionOff)
        {
            Message message = new Message(MessageType.Timed, msgID, entityIconIndex, msg, false, callbackOnTransitionOff, upTime);
            messages.Add(message);
            MessageAdded();
            return messageTextBox;
        }
        /// <summary>
        /// callbackOnInput runs at the key press, before the fade-out starts, not when the message
        /// leaves the queue.
        /// </summary>
        public TextBox AddInputMessageToQueue(int msgID, int entityIconIndex, String msg, bool timeOutEventually, MessageEvent callbackOnInput)
        {
            Message message = new Message(MessageType.PressToContinue, msgID, entityIconIndex, msg, timeOutEventually, callbackOnInput);
            messages.Add(message);
            MessageAdded();
            return messageTextBox;
        }
        /// <summary>
        /// Yes runs callback1 and No runs callback2, both at the key press.
        /// </summary>
        public TextBox AddInputMessageToQueue(int msgID, int entityIconIndex, String msg, bool timeOutEventually, MessageEvent callbackOnYes, MessageEvent callbackOnNo)
        {
            Message message = new Message(MessageType.YesOrNo, msgID, entityIconIndex, msg, timeOutEventually, callbackOnYes, callbackOnNo);
            messages.Add(message);
            MessageAdded();
            return messageTextBox;
        }
        /// <summary>
        /// Starts a fade-out of the front message; Update calls TransitionOutFinished once the fade
        /// drops below 0.01. Calling this during a fade-in reverses that fade.
        /// </summary>
        public void TransitionOutMessage()
        {
            if (messages.Count == 0)
                return;
            
            isTransition = true;
            transitionIn = false;
            messageTransition.Value = 0;
        }
        /// <summary>
        /// Ignored unless the front message is PressToContinue, and ignored during its fade-out, so
        /// repeated presses cannot run the callback again. A press during the fade-in is accepted.
        /// </summary>
        public void SingleInputPressed()
        {
            if (messages.Count == 0 || messages[0].type != MessageType.PressToContinue)
                return;

            if (isTransition && !transitionIn)
                return;

            if (messages[0].callback1 != null)
            {
                Message message = messages[0];
                message.callback1(messages[0].msgID);
            }
            TransitionOutMessage();
        }
        /// <summary>
        /// Same rules as SingleInputPressed, for YesOrNo messages, running the yes callback.
        /// </summary>
        public void YesInputPressed()
        {
            if (messages.Count == 0 || messages[0].type != MessageType.YesOrNo)
                return;

            if (isTransition && !transitionIn)
                return;

            if (messages[0].callback1 != null)
            {
                Message message = messages[0];
                message.callback1(messages[0].msgID);
            }
            TransitionOutMessage();
        }
        /// <summary>
        /// Same rules again, running the no callback, callback2.
        /// </summary>
        public void NoInputPressed()
        {
            if (messages.Count == 0 || messages[0].type != MessageType.YesOrNo)
                return;

            if (isTransition && !transitionIn)
                return;

            if (messages[0].callback2 != null)
            {
                Message message = messages[0];
                message.callback2(messages[0].msgID);
            }
            TransitionOutMessage();
        }
        /// <summary>
        /// Drops every queued message except the one on screen, then fades that one out. A Static
        /// or Timed front message still runs its callback when the fade ends.
        /// </summary>
        public void ClearAllMessages()
        {
            if (messages.Count == 0)
                return;

            //Preserve current message
            Message currentMessage = messages[0];
            messages.Clear();
            messages.Add(currentMessage);
            TransitionOutMessage();
        }
        public bool HasActiveMessage()
        {
            return messages.Count > 0;
        }
        /// <summary>
        /// Called from Update only while messages is non-empty. Static and Timed callbacks run
        /// before the message is removed, so a message queued by the callback lands behind it and
        /// is then started by the branch below.
        /// </summary>
        private void TransitionOutFinished()
        {
            Message message = messages[0];
             if (message.type == MessageType.Timed || message.type== MessageType.Static)
             {
                 Message message2 = messages[0];
                 if (message2.callback1 != null)
                 {
                     Message message3 = messages[0];
                     message3.callback1(messages[0].msgID);
                 }
             }
             messages.RemoveAt(0);
            messageTimer = 0.0f;
            characterCount = 0;
            //Proceed to transition in new message
            if (messages.Count > 0)
            {
                // The next message fades in from 0, and its cue plays if it has an icon.
                isTransition = true;
                transitionIn = true;
                messageTransition.AbsoluteValue = 0;
                messageTransition.Value = 1;
                if (messages[0].entityIconIndex != -1)
                    world.AudioXACT.PlayBasicCue("message_new");
            }
            else
            {
                // Queue empty: the fade stays at 0 with nothing running.
                isTransition = false;
                messageTransition.AbsoluteValue = 0.0f;
            }
        }
        private void TransitionInFinished()
        {
            isTransition = false;
        }
        /// <summary>
        /// Only a message added to an empty queue starts fading in here; later ones wait until
        /// TransitionOutFinished brings them to the front.
        /// </summary>
        private void MessageAdded()
        {
            if (messages.Count == 1)
            {
                isTransition = true;
                transitionIn = true;
                messageTransition.Value = 1;
                if (messages[0].entityIconIndex != -1)
                    world.AudioXACT.PlayBasicCue("message_new");
            }
        }
        #endregion
        #region TIMED EVENTS
        /// <summary>
        /// Fires once after totalTime has accumulated in Update, handing msgID back to the
        /// callback.
        /// </summary>
        public void AddTimedEvent(TimedEvent callback, int msgID, float totalTime)
        {
            timedEvents.Add(new TimedEventStruct(callback, msgID, 0.0f, totalTime));
        }
        /// <summary>
        /// Drops pending events without calling them.
        /// </summary>
        public void ClearAllTimedEvents()
        {
            timedEvents.Clear();
        }
        #endregion
        #region MISSION INDICATORS
        /// <summary>
        /// Creates the arrow indicator and a bounding area at the same point, coloured and sized
        /// from the mission; the area fades with the interface. doFlash is passed to ForceTicks on
        /// the new indicator.
        /// </summary>
        public void AddMissionIndicator(Mission mission, Vector2 targetPosition, bool doFlash)
        {
            Indicator indicator = world.Indicators.AddMissionIndicator(targetPosition, mission.GetMissionIconColor(), mission.GetMissionIconScale(), new IndicatorTargetDestroyed(mission.MissionIndicator));
            BoundingArea area = world.BoundingAreas.AddBoundingArea(targetPosition, mission.GetMissionIconColor(), mission.GetMissionIconProximityDistance());
            area.FadesWithInterface = true;

            MissionIndicator missionIndicator = new MissionIndicator(mission, indicator, area, mission.GetMissionIconProximityDistance());
            missionIndicators.Add(missionIndicator);

            indicator.ForceTicks(doFlash);
        }
        /// <summary>
        /// Removes every entry for this mission, walking backwards so RemoveAt does not shift
        /// unvisited entries.
        /// </summary>
        public void RemoveMissionIndicator(Mission mission)
        {
            for (int i = missionIndicators.Count - 1; i >= 0; --i)
            {
                if (missionIndicators[i].mission == mission)
                {
                    PrepForRemoveMissionIndicator(missionIndicators[i]);
                    missionIndicators.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Removes both visual parts; the caller removes the list entry.
        /// </summary>
        private void PrepForRemoveMissionIndicator(MissionIndicator missionIndicator)
        {
            missionIndicator.indicator.Remove();
            missionIndicator.area.Remove();
        }
        /// <summary>
        /// Best-of-N sampling. It tries Count * 6 candidates around the camera centre and keeps the
        /// one whose nearest existing indicator is farthest away. With 3 indicators, that is 18
        /// candidates; with none, the loop does not run and the first random point is returned.
        /// </summary>
        private Vector2 GetMissionIndicatorPosition()
        {
            Vector2 cameraBoard = world.Camera.CameraCenter();
            Vector2 farthestTargetPosition = cameraBoard + Funk.RandVector(spawnDistance);
            float maxDistanceSquared = float.MinValue;
            int iterations = (missionIndicators.Count) * 6;
            for (int i = 0; i < iterations; ++i)
            {
                Vector2 testTargetPosition = cameraBoard + Funk.RandVector(spawnDistance);
                float testMaxDistanceSquared = float.MaxValue;
                for (int j = 0; j < missionIndicators.Count; ++j)
                {
                    float distanceSquared = Vector2.DistanceSquared(missionIndicators[j].indicator.GetTargetPosition(), testTargetPosition);
                    if (distanceSquared < testMaxDistanceSquared)
                        testMaxDistanceSquared = distanceSquared;
                }
                if (testMaxDistanceSquared > maxDistanceSquared)
                {
                    farthestTargetPosition = testTargetPosition;
                    maxDistanceSquared = testMaxDistanceSquared;
                }
            }
            return farthestTargetPosition;
        }
        /// <summary>
        /// Needs a player body and the full version. It adds an indicator for every ready indicator
        /// mission without checking for an existing one, unlike UpdateMissionIndicatorsIfRequired.
        /// </summary>
        public void SpawnAllMissionIndicators()
        {
            // Wait until player bodies have spawned
            if (world.Player.Control == null )
            {
                return;
            }
            
            // Don't spawn mission indicators after game max
            if (!Main.IsFullVersion)
                return;

            for (int i = 0; i < indicatorMissions.Count; ++i)
            {
                if (indicatorMissions[i].MissionReady())
                {
                    AddMissionIndicator(indicatorMissions[i], GetMissionIndicatorPosition(), false);
                }
            }
        }
        /// <summary>
        /// Removes every indicator and its area, then empties the list.
        /// </summary>
        public void ClearAllMissionIndicators()
        {
            for (int i = missionIndicators.Count - 1; i >= 0; --i)
            {
                PrepForRemoveMissionIndicator(missionIndicators[i]);
            }
            missionIndicators.Clear();
        }
        private bool HasActiveMissionIndicator(Mission mission)
        {
            for (int i = 0; i < missionIndicators.Count; ++i)
            {
                if (missionIndicators[i].mission == mission)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds indicators for ready missions that lack one, but only while no mission runs. It
        /// also removes indicators for missions that are no longer ready.
        /// </summary>
        public void UpdateMissionIndicatorsIfRequired()
        {
            // Wait until player bodies have spawned
            if (world.Player.Control == null)
            {
                return;
            }
            
            // Don't update mission indicators after game max
            if (!Main.IsFullVersion)
                return;

            for (int i = 0; i < indicatorMissions.Count; ++i)
            {
                if (!HasActiveMission && indicatorMissions[i].MissionReady() && !HasActiveMissionIndicator(indicatorMissions[i]))
                {
                    AddMissionIndicator(indicatorMissions[i], GetMissionIndicatorPosition(), false);
                }
                else if (!indicatorMissions[i].MissionReady() && HasActiveMissionIndicator(indicatorMissions[i]))
                {
                    RemoveMissionIndicator(indicatorMissions[i]);
                }
            }
        }
        #endregion
        #region MISSION OBJECTS
        /// <summary>
        /// Adding sets the object's missionObject flag; an object already in the list is ignored.
        /// </summary>
        public void AddMissionObject(GameObject obj)
        {
            if (missionObjects.Contains(obj))
                return;

            obj.missionObject = true;
            missionObjects.Add(obj);
        }
        /// <summary>
        /// Clears the flag only for objects still in the list.
        /// </summary>
        public void RemoveMissionObject(GameObject obj)
        {
            if (!missionObjects.Contains(obj))
            {
                return;
            }
            obj.missionObject = false;
            missionObjects.Remove(obj);
        }
        /// <summary>
        /// Clears the flag on every listed object, then empties the list.
        /// </summary>
        public void ClearAllMissionObjects()
        {
            for (int i = 0; i < missionObjects.Count; ++i)
            {
                missionObjects[i].missionObject = false;
            }
            missionObjects.Clear();
        }
        #endregion
        #region INDICATORS
        /// <summary>
        /// One indicator per target: a second call for the same target does nothing.
        /// IndicatorTargetDestroyed is passed along so the entry can be dropped when the indicator
        /// reports its target destroyed.
        /// </summary>
        public void AddSimpleIndicator(GameObject target, Color color, float scale)
        {
            for (int i = 0; i < simpleIndicators.Count; ++i)
            {
                if (simpleIndicators[i].target == target)
                    return; // Already targetting
            }

            Indicator indicator = world.Indicators.AddSimpleIndicator(target, color, scale, new IndicatorTargetDestroyed(IndicatorTargetDestroyed));
            SimpleIndicator simpleIndicator = new SimpleIndicator(target, indicator);
            simpleIndicators.Add(simpleIndicator);
        }
        /// <summary>
        /// Position indicators are not deduplicated, so repeated calls add more.
        /// </summary>
        public void AddSimpleIndicator(Vector2 targetPosition, Color color, float scale)
        {
            Indicator indicator = world.Indicators.AddSimpleIndicator(targetPosition, color, scale);
            SimpleIndicator simpleIndicator = new SimpleIndicator(null, indicator);
            simpleIndicators.Add(simpleIndicator);
        }
        /// <summary>
        /// maxDist is passed through to the distance indicator; a target that already has an
        /// indicator is ignored.
        /// </summary>
        public void AddSimpleDistanceIndicator(GameObject target, Color color, float scale, float maxDist)
        {
            for (int i = 0; i < simpleIndicators.Count; ++i)
            {
                if (simpleIndicators[i].target == target)
                    return; // Already targetting
            }

            Indicator indicator = world.Indicators.AddSimpleDistanceIndicator(target, color, scale, maxDist, new IndicatorTargetDestroyed(IndicatorTargetDestroyed));
            SimpleIndicator simpleIndicator = new SimpleIndicator(target, indicator);
            simpleIndicators.Add(simpleIndicator);
        }
        public void AddSimpleDistanceIndicator(Vector2 targetPosition, Color color, float scale, float maxDist)
        {
            Indicator indicator = world.Indicators.AddSimpleDistanceIndicator(targetPosition, color, scale, maxDist);
            SimpleIndicator simpleIndicator = new SimpleIndicator(null, indicator);
            simpleIndicators.Add(simpleIndicator);
        }
        /// <summary>
        /// Removes the first indicator for this target, both from the screen and from the list.
        /// </summary>
        public void RemoveSimpleIndicator(GameObject target)
        {
            for (int i = 0; i < simpleIndicators.Count; ++i)
            {
                SimpleIndicator simpleIndicator = simpleIndicators[i];
                if (simpleIndicator.target == target)
                {
                    simpleIndicators[i].indicator.Remove();
                    simpleIndicators.RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        /// Matches position-only entries whose target point lies within 2 units, that is, a squared
        /// distance under 4.
        /// </summary>
        public void RemoveSimpleIndicator(Vector2 targetPosition)
        {
            for (int i = 0; i < simpleIndicators.Count; ++i)
            {
                SimpleIndicator simpleIndicator = simpleIndicators[i];
                if (simpleIndicator.target == null)
                {
                    SimpleIndicator simpleIndicator2 = simpleIndicators[i];
                    if (Vector2.DistanceSquared(simpleIndicator2.indicator.GetTargetPosition(), targetPosition) < 2 * 2)
                    {
                        simpleIndicators[i].indicator.Remove();
                        simpleIndicators.RemoveAt(i);
                    }
                }
            }
        }
        /// <summary>
        /// Drops only the list entry; Remove is not called on the indicator here.
        /// </summary>
        private void IndicatorTargetDestroyed(GameObject target, Indicator indicator)
        {
            for (int i = 0; i < simpleIndicators.Count; ++i)
            {
                if (simpleIndicators[i].target == target)
                {
                    simpleIndicators.RemoveAt(i);
                    break;
                }
            }
        }
        public void ClearAllSimpleIndicators()
        {
            for (int i = 0; i < simpleIndicators.Count; ++i)
            {
                simpleIndicators[i].indicator.Remove();
            }
            simpleIndicators.Clear();
        }
        #endregion
        #region BOUNDING AREAS
        /// <summary>
        /// One area per target, so duplicates are ignored. radius is passed to world.BoundingAreas.
        /// </summary>
        public void AddBoundingArea(GameObject target, Color color, float radius)
        {
            for (int i = 0; i < boundingAreas.Count; ++i)
            {
                if (boundingAreas[i].target == target)
                    return; // Already targetting
            }

            BoundingArea area = world.BoundingAreas.AddBoundingArea(target, color, radius);
            SimpleBoundingArea simpleBoundingArea = new SimpleBoundingArea(target, area);
            boundingAreas.Add(simpleBoundingArea);
        }
        public void AddBoundingArea(Vector2 targetPosition, Color color, float radius)
        {
            BoundingArea area = world.BoundingAreas.AddBoundingArea(targetPosition, color, radius);
            SimpleBoundingArea simpleBoundingArea = new SimpleBoundingArea(null, area);
            boundingAreas.Add(simpleBoundingArea);
        }
        public void RemoveBoundingArea(GameObject target)
        {
            for (int i = 0; i < boundingAreas.Count; ++i)
            {
                SimpleBoundingArea simpleBoundingArea = boundingAreas[i];
                if (simpleBoundingArea.target == target)
                {
                    boundingAreas[i].area.Remove();
                    boundingAreas.RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        /// Matches position-only areas within a squared distance of 10, about 3.16 units.
        /// </summary>
        public void RemoveBoundingArea(Vector2 targetPosition)
        {
            for (int i = 0; i < boundingAreas.Count; ++i)
            {
                SimpleBoundingArea simpleBoundingArea = boundingAreas[i];
                if (simpleBoundingArea.target == null)
                {
                    SimpleBoundingArea simpleBoundingArea2 = boundingAreas[i];
                    if (Vector2.DistanceSquared(simpleBoundingArea2.area.GetTargetPosition(), targetPosition) < 10)
                    {
                        boundingAreas[i].area.Remove();
                        boundingAreas.RemoveAt(i);
                    }
                }
            }
        }
        private void BoundingAreaTargetDestroyed(GameObject target, Indicator indicator)
        {
            for (int i = 0; i < boundingAreas.Count; ++i)
            {
                if (boundingAreas[i].target == target)
                {
                    boundingAreas.RemoveAt(i);
                    break;
                }
            }
        }
        public void ClearAllBoundingAreas()
        {
            for (int i = 0; i < boundingAreas.Count; ++i)
            {
                boundingAreas[i].area.Remove();
            }
            boundingAreas.Clear();
        }
        #endregion
        #region QUARANTINE
        /// <summary>
        /// Forwards to the seed system in world.God, passing type, location and buffer unchanged.
        /// </summary>
        public void AddQuarantine(QuarantineType type, Vector2 location, float buffer)
        {
            world.God.Seeds.AddQuarantine(type, location, buffer);
        }
        public void ClearAllQuarantine()
        {
            world.God.Seeds.ClearQuarantines();
        }
        #endregion
        #region XENOS FLEET
        /// <summary>
        /// Does nothing while a fleet is active, so a second fleet needs ClearXenosFleet first.
        /// Each ship is placed at a random offset from spawnLocation. SpawnXenosShip may skip a
        /// ship, so the fleet can be smaller than the counts asked for.
        /// </summary>
        public void SpawnXenosFleet(int indicatorAmount, MonitorEvent eventOnAllDead, int strikerCount, int capitalCount, int heavyCount, Vector2 spawnLocation, float spawnRadius)
        {
            if (xenosFleetActive)
                return;

            xenosFleetActive = true;
            this.eventOnAllDead = eventOnAllDead;
            this.indicatorAmount = indicatorAmount;
            for (int i = 0; i < strikerCount; ++i)
            {
                Vector2 targetLocation = spawnLocation + Funk.RandVector(spawnRadius);
                SpawnXenosShip(ShipType.Striker, targetLocation);
            }
            for (int i = 0; i < capitalCount; ++i)
            {
                Vector2 targetLocation = spawnLocation + Funk.RandVector(spawnRadius);
                SpawnXenosShip(ShipType.Capital, targetLocation);
            }
            for (int i = 0; i < heavyCount; ++i)
            {
                Vector2 targetLocation = spawnLocation + Funk.RandVector(spawnRadius);
                SpawnXenosShip(ShipType.Heavy, targetLocation);
            }
        }
        /// <summary>
        /// Same as the overload above, but ships start just beyond the screen edge from the player,
        /// in a random direction and 100 to 300 units out.
        /// </summary>
        public void SpawnXenosFleet(int indicatorAmount, MonitorEvent eventOnAllDead, int strikerCount, int capitalCount, int heavyCount)
        {
            if (xenosFleetActive)
                return;

            xenosFleetActive = true;
            this.eventOnAllDead = eventOnAllDead;
            this.indicatorAmount = indicatorAmount;
            Vector2 safePosition = SafePlayerPosition();

            for (int i = 0; i < strikerCount; ++i)
            {
                Vector2 targetLocation = world.Camera.BeyondScreen(safePosition, Funk.RandAngle(), Funk.RandFloat(100, 300));
                SpawnXenosShip(ShipType.Striker, targetLocation);
            }
            for (int i = 0; i < capitalCount; ++i)
            {
                Vector2 targetLocation = world.Camera.BeyondScreen(safePosition, Funk.RandAngle(), Funk.RandFloat(100, 300));
                SpawnXenosShip(ShipType.Capital, targetLocation);
            }
            for (int i = 0; i < heavyCount; ++i)
            {
                Vector2 targetLocation = world.Camera.BeyondScreen(safePosition, Funk.RandAngle(), Funk.RandFloat(100, 300));
                SpawnXenosShip(ShipType.Heavy, targetLocation);
            }
        }
        /// <summary>
        /// Skips positions that are on screen with a 30-unit margin, and ship types that
        /// CanCreateShip refuses. The ship's index in xenosFleetShips becomes its destroy-monitor
        /// event ID, which stays valid because destroyed ships are nulled instead of removed.
        /// </summary>
        private void SpawnXenosShip(ShipType shipType, Vector2 spawnLocation)
        {
            if (world.Camera.OnScreen(spawnLocation, 30.0f))
                return;

            Ship spawn;
            switch (shipType)
            {
                case ShipType.Striker:
                    if (!world.God.Create.CanCreateShip<Striker>(world.strikers))
                        return;
                    spawn = Striker.NewStriker(world.strikers, spawnLocation);
                    break;
                case ShipType.Capital:
                    if (!world.God.Create.CanCreateShip<Capital>(world.capitals))
                        return;
                    spawn = Capital.NewCapital(world.capitals, spawnLocation);
                    break;
                case ShipType.Heavy:
                    if (!world.God.Create.CanCreateShip<Heavy>(world.heavys))
                        return;
                    spawn = Heavy.NewHeavy(world.heavys, spawnLocation);
                    break;
                default:
                    throw new Exception("Trying to spawn not compatible xenos fleet ship: " + shipType);
            }
            spawn.targetPosition = SafePlayerPosition();
            spawn.homePosition = SafePlayerPosition();
            spawn.maxRange = 1080.0f;
            xenosFleetShips.Add(spawn);
            MonitorDestruction(xenosFleetShips.IndexOf(spawn), new MonitorEvent(XenosFleetShipDestroyed), spawn);
            // Fleet ships are also registered as mission objects.
            AddMissionObject(spawn);
        }
        /// <summary>
        /// Receives the ship's list index. Example: in a fleet of 10 with indicatorAmount 3, the 3
        /// survivors get indicators when the seventh ship dies. When the last one dies, the handler
        /// is copied out first, because ClearXenosFleet nulls the field, and then called with 0.
        /// </summary>
        private void XenosFleetShipDestroyed(int shipID)
        {
            xenosFleetShips[shipID] = null;
            int count = XenosTotalActiveShips();
            if (count == 0)
            {
                MonitorEvent eventCopy = eventOnAllDead;
                ClearXenosFleet();
                if (eventCopy != null)
                    eventCopy.Invoke(0);
            }
            else if (count == indicatorAmount)
            {
                for (int i = 0; i < xenosFleetShips.Count; ++i)
                {
                    if (xenosFleetShips[i] == null)
                        continue;
                    AddSimpleIndicator(xenosFleetShips[i], Color.White, 0.5f);
                }
            }
        }
        private int XenosTotalActiveShips()
        {
            int count = 0;
            for (int i = 0; i < xenosFleetShips.Count; ++i)
            {
                if (xenosFleetShips[i] != null)
                    count++;
            }
            return count;
        }
        /// <summary>
        /// Resets fleet state so Update stops steering and a new fleet may be spawned.
        /// </summary>
        public void ClearXenosFleet()
        {
            xenosFleetActive = false;
            eventOnAllDead = null;
            xenosFleetShips.Clear();
        }
        #endregion
        #region UTILITIES
        /// <summary>
        /// The player body's position, or the camera centre while the player has no body.
        /// </summary>
        public Vector2 SafePlayerPosition()
        {
            return world.Player.Control != null ? world.Player.Control.position : world.Camera.CameraCenter();
        }

        /// <summary>
        /// For a planet player, the planet's own life ignores the system. For a star or multistar
        /// player, the life on each orbiting planet does. Other player types are left unchanged.
        /// </summary>
        public void SetPlayerShipsIgnoreSystem(Body system)
        {
            if (world.Player.isType(BodyType.Planet))
            {
                Planet planet = world.Player.Control as Planet;
                planet.life.SetIgnoresSystem(system);
            }
            else if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar))
            {
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; ++i)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType != BodyType.Planet)
                        continue;
                    Planet planet = world.Player.Control.moonOrbits[i].moon as Planet;
                    planet.life.SetIgnoresSystem(system);
                }
            }
        }
        /// <summary>
        /// Clears ship ignores on the same set of planets that SetPlayerShipsIgnoreSystem chooses
        /// for the current player body.
        /// </summary>
        public void ClearPlayerShipsIgnore()
        {
            if (world.Player.isType(BodyType.Planet))
            {
                Planet planet = world.Player.Control as Planet;
                planet.life.ClearShipIgnores();
            }
            else if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar))
            {
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; ++i)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType != BodyType.Planet)
                        continue;
                    Planet planet = world.Player.Control.moonOrbits[i].moon as Planet;
                    planet.life.ClearShipIgnores();
                }
            }
        }
        #endregion

        /// <summary>
        /// Maps box-local coordinates to the screen: it scales by InterfaceScale, then moves to the
        /// bottom-right corner minus the margin and the scaled size. For 1920x1080 at scale 1.5,
        /// the origin lands at (1920-20-1650, 1080-20-127.5) = (250, 932.5).
        /// </summary>
        private Matrix TransformMatrix()
        {
			var container = world.epsilon.Main.SpriteBatch;

			var viewport = container.GraphicsDevice.Viewport;
            var c = viewport.Bounds;
            var position = new Vector2(c.Right, container.GraphicsDevice.Viewport.Bounds.Bottom);

            position -= InterfacePosition;
            position -= BackgroundSize * InterfaceScale;

			return
                Matrix.Identity *
                Matrix.CreateScale(InterfaceScale, InterfaceScale, 0) *
                Matrix.CreateTranslation(new Vector3(position, 0));
        }
        #region DRAW
        /// <summary>
        /// Draws nothing while paused or with an empty queue. The background is drawn in a
        /// screen-space batch using BoxHitArea. The icon, text and prompt follow in a second batch
        /// under TransformMatrix, so their positions are in box-local units.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (world.epsilon.isPaused)
                return;
            //
            //								Messages
            //------------------------------------------------------------------------------------
            //
            if (messages.Count > 0)
            {
                float alpha = messageTransition.Value;
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                // Background alpha is 0.12 times the highlight times the fade, so the fill follows
                // Tapped as well as the message fade.
                spriteBatch.Draw(Power.PowerMain.BlankTexture, BoxHitArea(), MenuScreen.SolarYellow * 0.12f * textMessageBackgroundAlpha.Value * alpha);
                spriteBatch.End();

                Matrix transform = TransformMatrix();

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transform);
                if (messages[0].entityIconIndex != -1)
                {
                    Rectangle iconSpriteRectangle = spriteSheet.GetAnimRect(messages[0].entityIconIndex);
                    // Cropping the icon width by the fade makes it wipe in and out horizontally.
                    iconSpriteRectangle.Width = (int)Math.Ceiling(iconSpriteRectangle.Width * messageTransition.Value);
                    spriteBatch.Draw(spriteSheet.Texture, new Vector2(13, 10), iconSpriteRectangle, Color.White * alpha * 0.6f, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
                }
                if (!String.IsNullOrEmpty(messages[0].msg))
                {
                    // Typewriter reveal: only the first characterCount characters are copied into
                    // the text box.
                    int renderCount;
                    renderCount = characterCount;
                    if (renderCount > messages[0].msg.Length)
                    {
                        renderCount = messages[0].msg.Length;
                    }

                    messageTextBox.TextBuilder.Remove(0, messageTextBox.TextBuilder.Length);
                    messageTextBox.TextBuilder.Append(messages[0].msg, 0, renderCount);
                }

                messageTextBox.Alpha = alpha;
                messageTextBox.Draw(spriteBatch);
                if (messages[0].type == MessageType.PressToContinue)
                {
                    // Squared alpha makes the prompt trail the message: at fade 0.5 it is drawn at
                    // 0.25.
                    pressToContinueTextBox.Alpha = alpha * alpha;
                    pressToContinueTextBox.Draw(spriteBatch);
                }
                else if (messages[0].type == MessageType.YesOrNo)
                {
                    yesOrNoTextBox.Alpha = alpha * alpha;
                    yesOrNoTextBox.Draw(spriteBatch);
                }
                spriteBatch.End();
            }

        }
        #endregion
    }
}
