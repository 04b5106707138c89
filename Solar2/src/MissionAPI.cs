/*
 * Runs the mission layer of the game. It builds the mission objects and runs one current mission
 * at a time, starting and ending it. It forwards world events such as collisions, orbits,
 * absorptions and ship kills to that mission. Missions register one-shot monitors and get back an
 * eventID when a matching event is reported here. They also queue on-screen messages, which are
 * shown one at a time with an eased fade in and out, in a box anchored to the bottom-right of the
 * safe area. While no mission runs, Update polls the side missions so one can start itself, and
 * map markers show indicator missions that are ready to begin. The class also holds the helper
 * state that missions set up and clear: simple indicators, bounding areas, quarantines, flagged
 * mission objects and a spawned xenos fleet whose last kill triggers a callback. CreateMissions
 * must run before Update or any lookup, because the mission lists are only built there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Input;

namespace Solar2 {
    /// <summary>
    /// Implements IDrawableObject through Draw, which renders only the head of the message queue.
    /// </summary>
    public class MissionAPI : IDrawableObject {

        /// <summary>
        /// Called with the msgID of the message it was attached to, when that message is answered
        /// or leaves the screen.
        /// </summary>
        public delegate void MessageEvent(int msgID);
        /// <summary>
        /// Signature for callbacks stored by AddTimedEvent; it receives the msgID given there.
        /// </summary>
        public delegate void TimedEvent(int msgID);

        /// <summary>
        /// One-shot watch registered by a mission. Which fields matter depends on type: obj1 and
        /// obj2 for pair events, obj1 alone for single-object events, and targetPosition or
        /// distance for the distance kinds. When its event is reported, the monitor is removed from
        /// its list and callback receives eventID.
        /// </summary>
        private struct Monitor {
            public MonitorType type;
            public MonitorEvent callback;
            public int eventID;

            public GameObject obj1;
            public GameObject obj2;
            public Vector2 targetPosition;
            public float distance;

            /// <summary>
            /// Pair form, used for orbit and collision watches, where obj1 and obj2 are compared
            /// against the two bodies of the event.
            /// </summary>
            public Monitor(MonitorType type, GameObject obj1, GameObject obj2) {
                this.type = type;
                this.obj1 = obj1;
                this.obj2 = obj2;

                targetPosition = Vector2.Zero;
                distance = 0;

                callback = null;
                eventID = 0;
            }

            /// <summary>
            /// Object-plus-radius form, used by MonitorTargetDistance.
            /// </summary>
            public Monitor(MonitorType type, GameObject obj1, float distance) {
                this.type = type;
                this.obj1 = obj1;
                this.obj2 = null;

                targetPosition = Vector2.Zero;
                this.distance = distance;

                this.callback = null;
                eventID = 0;
            }

            /// <summary>
            /// Fixed-point form, used by MonitorPositionDistance; no object is tied to it.
            /// </summary>
            public Monitor(MonitorType type, Vector2 targetPosition, float distance) {
                this.type = type;
                this.obj1 = null;
                this.obj2 = null;

                this.targetPosition = targetPosition;
                this.distance = distance;

                this.callback = null;
                eventID = 0;
            }

            /// <summary>
            /// Single-object form, used for destruction, black hole and player absorb watches.
            /// </summary>
            public Monitor(MonitorType type, GameObject obj1) {
                this.type = type;
                this.obj1 = obj1;
                this.obj2 = null;

                targetPosition = Vector2.Zero;
                distance = 0;

                callback = null;
                eventID = 0;
            }

            /// <summary>
            /// Monitor is a struct, so this must be called on the local copy before it is added to
            /// a list; changing a copy read back from the list would leave the stored entry
            /// unchanged.
            /// </summary>
            public void SetCallback(MonitorEvent callback, int eventID) {
                this.callback = callback;
                this.eventID = eventID;
            }
        }
        /// <summary>
        /// Receives the eventID the mission chose when registering, so one handler can tell several
        /// monitors apart.
        /// </summary>
        public delegate void MonitorEvent(int eventID);
        private enum MonitorType {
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
        /// Static stays until removed or timed out, Timed leaves after its own time,
        /// PressToContinue waits for one input, and YesOrNo waits for a yes or a no input.
        /// </summary>
        protected enum MessageType {
            Static,
            Timed,
            PressToContinue,
            YesOrNo
        }
        /// <summary>
        /// callback1 is the on-leave callback for Static and Timed, the on-input callback for
        /// PressToContinue, and the yes callback for YesOrNo; callback2 is only the no callback. An
        /// entityIconIndex of -1 means no icon is drawn and no arrival sound plays.
        /// </summary>
        private struct Message {
            public MessageType type;
            public int msgID;

            public MessageEvent callback1;
            public MessageEvent callback2;

            public int entityIconIndex;
            public string msg;

            public float time;

            public bool timeOutEventually;

            public Message(MessageType type, int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callback) {
                this.type = type;
                this.msgID = msgID;
                this.entityIconIndex = entityIconIndex;
                this.msg = msg;

                callback1 = callback;
                callback2 = null;

                time = 0;
                this.timeOutEventually = timeOutEventually;
            }

            /// <summary>
            /// time is read only for Timed messages: it is how long, in the same units as elapsed,
            /// the message stays after its fade-in completes.
            /// </summary>
            public Message(MessageType type, int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callback, float time) {
                this.type = type;
                this.msgID = msgID;
                this.entityIconIndex = entityIconIndex;
                this.msg = msg;

                this.callback1 = callback;
                this.callback2 = null;

                this.time = time;
                this.timeOutEventually = timeOutEventually;
            }

            public Message(MessageType type, int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callback1, MessageEvent callback2) {
                this.type = type;
                this.msgID = msgID;
                this.entityIconIndex = entityIconIndex;
                this.msg = msg;

                this.callback1 = callback1;
                this.callback2 = callback2;

                time = 0;
                this.timeOutEventually = timeOutEventually;
            }
        }
        /// <summary>
        /// Pairs a callback with its current and total time; AddTimedEvent always creates one with
        /// currentTime 0.
        /// </summary>
        private struct TimedEventStruct {
            public TimedEvent callback;
            public int msgID;
            public float currentTime;
            public float totalTime;

            public TimedEventStruct(TimedEvent callback, int msgID, float currentTime, float totalTime) {
                this.callback = callback;
                this.msgID = msgID;
                this.currentTime = currentTime;
                this.totalTime = totalTime;
            }
        }
        /// <summary>
        /// Links a mission to its map marker and to the bounding area drawn around it, so both can
        /// be removed together.
        /// </summary>
        private struct MissionIndicator {
            public Mission mission;
            public Indicator indicator;
            public BoundingArea area;

            public float proximityDistance;
            public bool closeProximity;

            public MissionIndicator(Mission mission, Indicator indicator, BoundingArea area, float proximityDistance) {
                this.mission = mission;
                this.indicator = indicator;
                this.area = area;

                this.proximityDistance = proximityDistance;
                closeProximity = false;
            }
        }
        /// <summary>
        /// target is null for indicators placed on a fixed position; removal by position relies on
        /// that null to tell such indicators apart from object ones.
        /// </summary>
        private struct SimpleIndicator {
            public GameObject target;
            public Indicator indicator;

            public SimpleIndicator(GameObject target, Indicator indicator) {
                this.target = target;
                this.indicator = indicator;
            }
        }
        /// <summary>
        /// As with SimpleIndicator, a null target marks an area placed on a fixed position.
        /// </summary>
        private struct SimpleBoundingArea {
            public GameObject target;
            public BoundingArea area;

            public SimpleBoundingArea(GameObject target, BoundingArea area) {
                this.target = target;
                this.area = area;
            }
        }

        private World world;

        /// <summary>
        /// Indicator missions get map markers when ready. Side missions are polled in Update and
        /// start themselves. Special and challenge missions are reached only by identifier through
        /// GetMission.
        /// </summary>
        private List<Mission> indicatorMissions;
        private List<SideMission> sideMissions;
        private List<Mission> specialMissions;
        private List<ChallengeMission> challengeMissions;

        /// <summary>
        /// At most one mission runs: BeginMission throws if this is set, and EndMission clears it.
        /// </summary>
        private Mission currentMission = null;
        public bool HasActiveMission {
            get { return currentMission != null; }
        }
        public Mission CurrentMission {
            get {
                return currentMission;
            }
        }
        public bool IsChallengeMission {
            get {
                return currentMission != null && currentMission is ChallengeMission;
            }
        }
        /// <summary>
        /// Set to true by each BeginMission. Update latches it to false the first time the god
        /// settings are not default or the player is dark matter, and nothing sets it back to true
        /// during that mission. EndMission passes its inverse to MissionData.SetCompleted.
        /// </summary>
        private bool godIsDefaultDuringMission = true;
        /// <summary>
        /// When true, a passed mission is not recorded as completed; BeginMission resets it to
        /// false.
        /// </summary>
        private bool doesntCountAsCompleted = false;

        /// <summary>
        /// One list per monitor kind, so each event handler scans only the watches it can match.
        /// </summary>
        private List<Monitor> targetDistanceMonitors      = new List<Monitor>(10);
        private List<Monitor> positionDistanceMonitors    = new List<Monitor>(10);
        private List<Monitor> destroyMonitors             = new List<Monitor>(10);
        private List<Monitor> inOrbitMonitors             = new List<Monitor>(10);
        private List<Monitor> notInOrbitMonitors          = new List<Monitor>(10);
        private List<Monitor> collisionMonitors           = new List<Monitor>(10);
        private List<Monitor> blackHoleAbsorbMonitors     = new List<Monitor>(10);
        private List<Monitor> playerAbsorbMonitors        = new List<Monitor>(10);

        /// <summary>
        /// Queue whose head, messages[0], is the only message shown; later entries wait until the
        /// head has faded out.
        /// </summary>
        private List<Message> messages = new List<Message>(10);
        /// <summary>
        /// Eases between 0 (hidden) and 1 (shown); its Value drives the opacity of the box, icon
        /// and text.
        /// </summary>
        private EasedFloat messageTransition = new EasedFloat(1, Ease.quartEaseOut);
        /// <summary>
        /// isTransition is true while a fade runs, and transitionIn gives its direction; the
        /// message timer and the input handlers check both.
        /// </summary>
        private bool isTransition = false;
        private bool transitionIn = true;
        /// <summary>
        /// Time the head message has been fully shown; it only grows while no fade runs and resets
        /// when a message leaves.
        /// </summary>
        private float messageTimer = 0;
        /// <summary>
        /// Raised by one on each Update while a message exists. Draw uses it as the number of
        /// characters revealed, so text types out at one character per update.
        /// </summary>
        private int characterCount = 0;

        private TextBox messageTextBox;
        private TextBox pressToContinueTextBox;
        private TextBox yesOrNoTextBox;

        /// <summary>
        /// Time after which a message with timeOutEventually leaves, in the same units as elapsed.
        /// </summary>
        const float timeOutTime = 60;

        /// <summary>
        /// Filled by AddTimedEvent and emptied by ClearAllTimedEvents.
        /// </summary>
        private List<TimedEventStruct> timedEvents = new List<TimedEventStruct>(100);

        private List<MissionIndicator> missionIndicators = new List<MissionIndicator>(10);
        /// <summary>
        /// Objects whose missionObject flag this class has set, kept so the flags can be cleared
        /// together.
        /// </summary>
        private List<GameObject> missionObjects = new List<GameObject>(70);
        private List<SimpleIndicator> simpleIndicators = new List<SimpleIndicator>(10);
        private List<SimpleBoundingArea> boundingAreas = new List<SimpleBoundingArea>(10);

        /// <summary>
        /// Radius around the camera centre within which mission markers are placed; maxDistance is
        /// twice that, 16000.
        /// </summary>
        const float spawnDistance = 8000f;
        const float maxDistance = spawnDistance * 2;

        /// <summary>
        /// xenosFleetActive blocks a second fleet until ClearXenosFleet runs. xenosFleetShips keeps
        /// destroyed ships as null entries, so each ship's index, used as its monitor eventID,
        /// stays valid.
        /// </summary>
        private bool xenosFleetActive = false;
        private List<Ship> xenosFleetShips = new List<Ship>(70);
        /// <summary>
        /// Number of surviving fleet ships at which every survivor gets an indicator.
        /// </summary>
        private int indicatorAmount = 0;
        private MonitorEvent eventOnAllDead = null;

        /// <summary>
        /// Margin kept from the bottom-right corner of the safe area; SetViewport sets each axis to
        /// 0 or 20.
        /// </summary>
        public static Vector2 InterfacePosition = Vector2.Zero;
        public static float InterfaceScale = 1.0f;
        /// <summary>
        /// Message box size in unscaled interface pixels; it is scaled by InterfaceScale both for
        /// drawing and for hit testing.
        /// </summary>
        public static readonly Vector2 BackgroundSize = new Vector2(1150, 85);
        /// <summary>
        /// Extra highlight factor for the box background; Tapped drives it, and Update eases it
        /// over time.
        /// </summary>
        public DynamicEasedFloat textMessageBackgroundAlpha = new DynamicEasedFloat(10f);
        /// <summary>
        /// Mirrors whether the left interface is visible; InterfaceToggled sets it.
        /// </summary>
        private bool canStartLocationMissions = false;

        /// <summary>
        /// Sets up the three text boxes that Draw uses. The world's fonts must already be loaded,
        /// because the font is fetched by key.
        /// </summary>
        public MissionAPI(World world) {
            this.world = world;
            // Starts fully hidden, so the first queued message fades in from 0 instead of
            // appearing at once.
            messageTransition.AbsoluteValue = 0;
            messageTextBox = new TextBox(world.epsilon.Main.FontsContent["venus_12"]);
            // Positions are in the unscaled 1150 by 85 box space; TransformMatrix scales them and
            // moves them onto the screen.
            messageTextBox.Position = new Vector2(105, 5);
            messageTextBox.TextColor = Color.LightGray;
            messageTextBox.ScaleVector = Vector2.One * 1;
            messageTextBox.TextAlign = Align.Top | Align.LeftCK;

            {
                // The press-to-continue and yes-or-no hints share one font at a smaller 0.833
                // scale. Each is right-aligned within a width of 1000 and centred vertically.
                SpriteFont font = world.epsilon.Main.FontsContent["venus_12"];
                const float messageSubTextScale = 0.833f;
                Vector2 scaleVector = Vector2.One * messageSubTextScale;

                pressToContinueTextBox = new TextBox(font);
                pressToContinueTextBox.Position = new Vector2(85, timeOutTime);
                pressToContinueTextBox.TextColor = new Color(150, 150, 150);
                pressToContinueTextBox.ScaleVector = scaleVector;
                pressToContinueTextBox.Width = 1000;
                pressToContinueTextBox.TextAlign = Align.CenteredY | Align.RightCK;

                yesOrNoTextBox = new TextBox(font);
                yesOrNoTextBox.Position = new Vector2(85, timeOutTime);
                yesOrNoTextBox.TextColor = new Color(150, 150, 150);
                yesOrNoTextBox.ScaleVector = scaleVector;
                yesOrNoTextBox.Width = 1000;
                yesOrNoTextBox.TextAlign = Align.CenteredY | Align.RightCK;
            }
        }

        /// <summary>
        /// Builds every mission list. It must run once before Update, GetMission or any marker
        /// call, because those read the lists without null checks. The order of sideMissions
        /// matters, because Update stops at the first ready side mission that begins a mission.
        /// </summary>
        public void CreateMissions() {
            sideMissions = new List<SideMission>(10);
            sideMissions.Add(new Introduction(world, BodyType.Asteroid));
            sideMissions.Add(new IntroPlanet(world, BodyType.Planet));
            sideMissions.Add(new IntroLife(world, BodyType.Planet));
            sideMissions.Add(new IntroStar(world, BodyType.Star));
            sideMissions.Add(new IntroBlackHole(world, BodyType.BlackHole));
            sideMissions.Add(new IntroSaved(world, BodyType.Star));
            // TrialMission is added only when the game is not the full version.
            if (!Main.IsFullVersion) sideMissions.Add(new TrialMission(world, BodyType.None));

            specialMissions = new List<Mission>(5);
            specialMissions.Add(new IntroRespawn(world, BodyType.None));

            indicatorMissions = new List<Mission>(40);
            indicatorMissions.Add(new AssassinMission1(world, BodyType.Asteroid, 23));
            // Some missions also receive a string array naming another mission, such as
            // m_assassin1 here; how the array is used is up to each mission's own class.
            indicatorMissions.Add(new AssassinMission2(world, BodyType.Asteroid, 23, new string[] { "m_assassin1" }));
            indicatorMissions.Add(new AssassinMission3(world, BodyType.Asteroid, 23, new string[] { "m_assassin2" }));

            indicatorMissions.Add(new MissileAvoider1(world, BodyType.Asteroid, 19));
            indicatorMissions.Add(new MissileAvoider2(world, BodyType.Asteroid, 19, new string[] { "m_missileAvoider1" }));
            indicatorMissions.Add(new StarDodger(world, BodyType.Asteroid, 17, new string[] { "m_missileAvoider2" }));
            
            indicatorMissions.Add(new Kamikaze1(world, BodyType.Asteroid, 21));
            indicatorMissions.Add(new Kamikaze2(world, BodyType.Asteroid, 24, new string[] { "m_kamikaze1" }));
            indicatorMissions.Add(new BestFriend(world,BodyType.Asteroid, 22));

            indicatorMissions.Add(new XenosPlanet1(world, BodyType.Planet, 23));
            indicatorMissions.Add(new XenosPlanet2(world, BodyType.Planet, 23, new string[] { "m_xenosPlanet1" }));
            indicatorMissions.Add(new XenosPlanet3(world, BodyType.Planet, 23, new string[] { "m_xenosPlanet2" }));

            indicatorMissions.Add(new DuelPlanet1(world, BodyType.Planet, 21));
            indicatorMissions.Add(new DuelPlanet2(world, BodyType.Planet, 24, new string[] { "m_duelPlanet1" }));

            indicatorMissions.Add(new Pruning1(world, BodyType.Planet, 20));
            indicatorMissions.Add(new OrbitFixer(world, BodyType.Planet, 20, new string[] { "m_pruning1" }));
            indicatorMissions.Add(new Pruning2(world, BodyType.Planet, 20, new string[] { "m_orbitFixer" }));

            indicatorMissions.Add(new UntouchablePlanet(world, BodyType.Planet, 13));
            indicatorMissions.Add(new PlanetDodger(world, BodyType.Planet, 22, new string[] { "m_untouchablePlanet" }));            

            indicatorMissions.Add(new DuelStar2(world, BodyType.Star, 24));
            indicatorMissions.Add(new DuelStar3(world, BodyType.Star, 24, new string[] { "m_duelStar2" }));
            indicatorMissions.Add(new DuelStar4(world, BodyType.Star, 18, new string[] { "m_duelStar3" }));

            indicatorMissions.Add(new XenosStar1(world, BodyType.Star, 23));
            indicatorMissions.Add(new XenosStar2(world, BodyType.Star, 23, new string[] { "m_xenosStar1" }));
            indicatorMissions.Add(new XenosStar3(world, BodyType.Star, 23, new string[] { "m_xenosStar2" }));

            indicatorMissions.Add(new LifeProtector1(world, BodyType.Star, 17));
            indicatorMissions.Add(new UntouchableStar(world, BodyType.Star, 13, new string[] { "m_lifeProtector1" }));
            indicatorMissions.Add(new StripperStar(world, BodyType.Star, 15, new string[] { "m_untouchableStar" }));

            indicatorMissions.Add(new PlanetStealer1(world, BodyType.Star, 20));
            indicatorMissions.Add(new PlanetStealer2(world, BodyType.Star, 20, new string[] { "m_planetStealer1" }));
            indicatorMissions.Add(new Getaway(world, BodyType.Star, 22, new string[] { "m_planetStealer2" }));

            // FinalBossMessage is appended after the trial mission, so it is the last side mission
            // Update polls.
            sideMissions.Add(new FinalBossMessage(world, BodyType.None, MissionTrees.StoryEndTierMissions));
            indicatorMissions.Add(new FinalBoss(world, BodyType.Star, 16, new string[] { "m_finalBossMessage" }));


            challengeMissions = new List<ChallengeMission>(10);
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
        /// Recomputes the static anchor and scale shared by all instances. The margin on an axis is
        /// 20 only when the platform safe area has no inset on that side. The scale is the safe
        /// width over 1280 times the multiplier, capped at the unmultiplied ratio. For a 1920-wide
        /// safe area, a multiplier of 1.2 gives 1.8, which is clamped to 1.5, while 0.8 gives 1.2.
        /// </summary>
        public static void SetViewport(Rectangle viewport, float interfaceScaleMultiplier) {
            

            if (PowerMain.SafeBottom > 0) {
                InterfacePosition.Y = 0;
            } else {
                InterfacePosition.Y = 20;
            }

            if (PowerMain.SafeRight > 0) {
                InterfacePosition.X = 0;
            } else {
                InterfacePosition.X = 20;
            }

            InterfaceScale = MathHelper.Clamp(PowerMain.SafeArea.Width / (float)1280 * interfaceScaleMultiplier, 0, (float)PowerMain.SafeArea.Width / (float)1280);
        }

        /// <summary>
        /// Copies the left interface's visibility into canStartLocationMissions each time the
        /// interface is toggled.
        /// </summary>
        public void InterfaceToggled() {
            canStartLocationMissions = world.LeftInterface.InterfaceVisible;
        }

        /// <summary>
        /// Reacts only while the head message is PressToContinue and returns false otherwise. With
        /// alphaOnHit, the background highlight eases toward 1 on a hit and toward 0 on a miss, as
        /// for hover. Otherwise a full tap on the box sets the highlight to 1 at once and lets it
        /// ease back to 0, which gives a flash. Returning hit does not advance the message; the
        /// caller decides what a hit means.
        /// </summary>
        public bool Tapped(Vector2 screenMousePosition, bool alphaOnHit, bool totallyTapped) {
            if (messages.Count == 0 || messages[0].type != MessageType.PressToContinue) return false;
            bool hit = BoxHitArea().Contains((int)screenMousePosition.X, (int)screenMousePosition.Y);

            if (alphaOnHit) {
                textMessageBackgroundAlpha.Value = hit ? 1 : 0;
            } else if (totallyTapped && hit) {
                textMessageBackgroundAlpha.AbsoluteValue = 1;
                textMessageBackgroundAlpha.Value = 0;
            }
            return hit;
        }

        /// <summary>
        /// Maps the box origin through TransformMatrix to get its screen corner, then scales
        /// BackgroundSize for the size. With a safe area ending at (1280, 720), a margin of 20 and
        /// scale 1, the corner is (110, 615) and the rectangle is 1150 by 85.
        /// </summary>
        private Rectangle BoxHitArea() {
            Matrix transformMatrix = TransformMatrix();

            Vector2 boxPos = new Vector2(0, 0);
            boxPos = Vector2.Transform(boxPos, transformMatrix);

            Rectangle boxHitBox = new Rectangle((int)boxPos.X, (int)boxPos.Y, (int)((BackgroundSize.X + 0) * InterfaceScale), (int)(BackgroundSize.Y * InterfaceScale));
            return boxHitBox;
        }

        /// <summary>
        /// Each call runs in this order: ease the highlight, let a side mission start, update the
        /// running mission, then advance the message fade and timers.
        /// </summary>
        public void Update(float elapsed) {
            textMessageBackgroundAlpha.Update(elapsed);

            Body playerControl = world.Player.Control;

            // Side missions are polled only when no mission runs and a body is under control.
            // UpdateSideMission may call BeginMission, and the loop stops as soon as one has, so
            // at most one mission starts per update.
            if (currentMission == null && playerControl != null) {
                for (int i = 0; i < sideMissions.Count; i++) {
                    if (sideMissions[i].MissionReady()) {
                        sideMissions[i].UpdateSideMission(elapsed);
                        if (currentMission != null) {
                            break;
                        }
                    }
                }
            }

            if (currentMission != null) {
                currentMission.Update(elapsed);
                // A latching check: once the flag is false it is not evaluated again, so a single
                // update with non-default god settings or dark matter marks the whole run.
                if (godIsDefaultDuringMission) {
                    godIsDefaultDuringMission = GameStats.IsDefaultGod() && !world.Player.isDarkMatter();
                }
            }

            messageTransition.Update(elapsed);

            // The thresholds of 0.99 and 0.01 end a fade slightly before the eased value reaches
            // its target.
            if (isTransition && messages.Count > 0) {
                if (transitionIn) {
                    if(messageTransition.Value > 0.99f) {
                        TransitionInFinished();
                    }
                } else {
                    if(messageTransition.Value < 0.01f) {
                        TransitionOutFinished();
                    }
                }
            }

            // The head's timer only runs once the message is fully shown. A Timed message leaves
            // after its own time, and any message with timeOutEventually leaves after timeOutTime.
            // For example, a Timed message with time 5 starts fading out on the first update where
            // messageTimer passes 5.
            if (!isTransition && messages.Count > 0) {
                messageTimer += elapsed;
                if (messages[0].type == MessageType.Timed && messageTimer > messages[0].time) {
                    TransitionOutMessage();
                } else if (messages[0].timeOutEventually && messageTimer > timeOutTime) {
                    TransitionOutMessage();
                }
            }

            // Counts updates while any message exists, including during fades;
            // TransitionOutFinished resets it for the next message.
            if (messages.Count > 0) {
                characterCount++;
            }
        }

        /// <summary>
        /// Searches indicator, side, special and challenge missions in that order and returns the
        /// first match by identifier. An unknown identifier throws instead of returning null.
        /// </summary>
        public Mission GetMission(string missionIdentifier) {
            for (int i = 0; i < indicatorMissions.Count; i++) {
                if (indicatorMissions[i].Identifier == missionIdentifier) return indicatorMissions[i];
            }
            for (int i = 0; i < sideMissions.Count; i++) {
                if (sideMissions[i].Identifier == missionIdentifier) return sideMissions[i];
            }
            for (int i = 0; i < specialMissions.Count; i++) {
                if (specialMissions[i].Identifier == missionIdentifier) return specialMissions[i];
            }
            for (int i = 0; i < challengeMissions.Count; i++) {
                if (challengeMissions[i].Identifier == missionIdentifier) return challengeMissions[i];
            }
            throw new Exception("Mis: " + missionIdentifier + " missing mission object for mission identifier");
        }
        public void BeginMission(string missionIdentifier) {
            BeginMission(GetMission(missionIdentifier));
        }

        /// <summary>
        /// Throws if a mission is already running. The player state is saved first, so EndMission
        /// can restore it on respawn. Markers are removed for the mission's duration, and both
        /// completion flags are reset before the mission's Begin runs.
        /// </summary>
        public void BeginMission(Mission mission) {
            if (currentMission != null) {
                throw new Exception("Cannot start a mission with one already running");
            }
            world.Player.SaveCurrentPlayerState();

            ClearAllMissionIndicators();
            godIsDefaultDuringMission = true;
            doesntCountAsCompleted = false;

            currentMission = mission;
            currentMission.Begin();
        }

        /// <summary>
        /// Respawns the player manually through the world objectives, then starts the mission by
        /// identifier.
        /// </summary>
        public void BeginHackMission(string mission) {
            world.WorldObjectives.PlayerManualRespawn();
            BeginMission(mission);
        }

        public void EndMission(bool missionPassed) {
            EndMission(missionPassed, false);
        }
        /// <summary>
        /// Throws if no mission is running. On a pass, completion is read before it is recorded, so
        /// the game is saved only the first time that mission is passed, and only in the full
        /// version. Recording is skipped when doesntCountAsCompleted is set, and a run with changed
        /// god settings is recorded as non-default. Then messages are cleared, the mission is reset
        /// and dropped, and the player is either restored from the state saved in BeginMission or
        /// the mission markers are spawned again.
        /// </summary>
        public void EndMission(bool missionPassed, bool respawnPlayer) {
            if (currentMission == null) {
                throw new Exception("Cannot end a mission if there isn't one");
            }

            if (missionPassed) {
                bool alreadyComplete = MissionData.IsCompleted(currentMission.Identifier);
                if (!doesntCountAsCompleted) {
                    MissionData.SetCompleted(currentMission.Identifier, true, !godIsDefaultDuringMission);
                }

                if (!alreadyComplete && Main.IsFullVersion) {
                    world.epsilon.SaveGame(false);
                }
            }
            // The head message still fades out after the mission has ended, and a Static or Timed
            // head still fires its callback when it leaves.
            ClearAllMessages();

            currentMission.Reset();
            currentMission = null;

            if (respawnPlayer) {
                world.Player.RespawnPlayerFromSaved();
            } else {
                SpawnAllMissionIndicators();
            }
        }

        /// <summary>
        /// Delegates to the running mission; nothing here clears currentMission.
        /// </summary>
        public void AbortMission() {
            if(currentMission != null) currentMission.Abort();
        }

        /// <summary>
        /// Reports the latched flag for the current or most recent run.
        /// </summary>
        public bool WasDefaultGodMode() {
            return godIsDefaultDuringMission;
        }

        public void PlayerDestroyedEvent() {
            if(currentMission != null) currentMission.PlayerDestroyedEvent();
        }

        /// <summary>
        /// Without a running mission, a new controlled body may change which indicator missions are
        /// ready, so markers are added or removed to match.
        /// </summary>
        public void PlayerControlChanged() {
            if (currentMission != null) {
                currentMission.PlayerControlChanged();
            } else {
                if (world.Player.Control != null) {
                    UpdateMissionIndicatorsIfRequired();
                }
            }
        }

        /// <summary>
        /// A manual respawn counts as a failure of the running mission.
        /// </summary>
        public void PlayerManualRespawnEvent() {
            if(currentMission != null) currentMission.MissionFail(MissionFailReason.ManualRespawn);
        }

        /// <summary>
        /// Forwards the event to the mission first, then fires each collision monitor that matches
        /// the pair in either order. The loop runs backwards and removes each monitor before
        /// calling it, so each one fires once. The index check skips positions that a callback made
        /// invalid by removing or clearing monitors.
        /// </summary>
        public void BodyCollisionEvent(Body body1, Body body2) {
            if(currentMission != null) currentMission.BodyCollisionEvent(body1, body2);
            for (int i = collisionMonitors.Count - 1; i >= 0; i--) {
                if (i >= collisionMonitors.Count) continue;
                if ((collisionMonitors[i].obj1 == body1 && collisionMonitors[i].obj2 == body2) ||
                    (collisionMonitors[i].obj1 == body2 && collisionMonitors[i].obj2 == body1)) {
                    Monitor m = collisionMonitors[i];
                    collisionMonitors.RemoveAt(i);
                    m.callback(m.eventID);
                }
            }
        }

        /// <summary>
        /// Unlike collision monitors, orbit monitors match only when parent is obj1 and moon is
        /// obj2.
        /// </summary>
        public void OrbitInitiatedEvent(Body parent, Body moon) {
            if(currentMission != null) currentMission.OrbitInitiatedEvent(parent, moon);

            for (int i = inOrbitMonitors.Count - 1; i >= 0; i--) {
                if (i >= inOrbitMonitors.Count) continue;
                if (inOrbitMonitors[i].obj1 == parent && inOrbitMonitors[i].obj2 == moon) {
                    Monitor m = inOrbitMonitors[i];
                    inOrbitMonitors.RemoveAt(i);
                    m.callback(m.eventID);
                }
            }
        }

        /// <summary>
        /// Same scheme as OrbitInitiatedEvent, applied to the not-in-orbit watches.
        /// </summary>
        public void OrbitTerminatedEvent(Body parent, Body moon) {
            if(currentMission != null) currentMission.OrbitTerminatedEvent(parent, moon);

            for (int i = notInOrbitMonitors.Count - 1; i >= 0; i--) {
                if (i >= notInOrbitMonitors.Count) continue;
                if (notInOrbitMonitors[i].obj1 == parent && notInOrbitMonitors[i].obj2 == moon) {
                    Monitor m = notInOrbitMonitors[i];
                    notInOrbitMonitors.RemoveAt(i);
                    m.callback(m.eventID);
                }
            }
        }

        /// <summary>
        /// Only forwarded to the mission; no monitor list is checked for ship kills here.
        /// </summary>
        public void ShipDestroyedByBodyEvent(Body nearestBody, Ship shipKilled) {
            if(currentMission != null) currentMission.ShipDestroyedByBodyEvent(nearestBody, shipKilled);
        }
        public void ShipDestroyedByObjectEvent(GameObject obj, Ship shipKilled) {
            if(currentMission != null) currentMission.ShipDestroyedByObjectEvent(obj, shipKilled);
        }

        /// <summary>
        /// Fires every black hole monitor whose obj1 is the object taken, whichever black hole took
        /// it.
        /// </summary>
        public void BlackHoleSucked(BlackHole blackHole, GameObject sucked) {
            if(currentMission != null) currentMission.BlackHoleSucked(blackHole, sucked);

            for (int i = blackHoleAbsorbMonitors.Count - 1; i >= 0; i--) {
                if (i >= blackHoleAbsorbMonitors.Count) continue;
                if (blackHoleAbsorbMonitors[i].obj1 == sucked) {
                    Monitor m = blackHoleAbsorbMonitors[i];
                    blackHoleAbsorbMonitors.RemoveAt(i);
                    m.callback(m.eventID);
                }
            }
        }

        /// <summary>
        /// Fires every player absorb monitor whose obj1 is the absorbed body, using the same
        /// backwards remove-then-call loop.
        /// </summary>
        public void PlayerAbsorbedSomething(Body absorbed) {
            if(currentMission != null) currentMission.PlayerAbsorbedSomething(absorbed);

            for (int i = playerAbsorbMonitors.Count - 1; i >= 0; i--) {
                if (i >= playerAbsorbMonitors.Count) continue;
                if (playerAbsorbMonitors[i].obj1 == absorbed) {
                    Monitor m = playerAbsorbMonitors[i];
                    playerAbsorbMonitors.RemoveAt(i);
                    m.callback(m.eventID);
                }
            }
        }

        /// <summary>
        /// Stores a one-shot watch on obj with its trigger distance; callback receives eventID when
        /// the watch fires.
        /// </summary>
        public void MonitorTargetDistance(int eventID, MonitorEvent callback, GameObject obj, float distanceForTrigger) {
            Monitor m = new Monitor(MonitorType.TargetDistance, obj, distanceForTrigger);
            m.SetCallback(callback, eventID);
            targetDistanceMonitors.Add(m);
        }

        /// <summary>
        /// Stores a one-shot watch around a fixed point with its trigger distance.
        /// </summary>
        public void MonitorPositionDistance(int eventID, MonitorEvent callback, Vector2 position, float distanceForTrigger) {
            Monitor m = new Monitor(MonitorType.PositionDistance, position, distanceForTrigger);
            m.SetCallback(callback, eventID);
            positionDistanceMonitors.Add(m);
        }

        /// <summary>
        /// Stores a one-shot watch for the destruction of obj; the xenos fleet registers each of
        /// its ships this way.
        /// </summary>
        public void MonitorDestruction(int eventID, MonitorEvent callback, GameObject obj) {
            Monitor m = new Monitor(MonitorType.Destroy, obj);
            m.SetCallback(callback, eventID);
            destroyMonitors.Add(m);
        }

        /// <summary>
        /// parent goes in obj1 and moon in obj2, the order that OrbitTerminatedEvent compares.
        /// </summary>
        public void MonitorNotInOrbit(int eventID, MonitorEvent callback, Body parent, Body moon) {
            Monitor m = new Monitor(MonitorType.NotInOrbit, parent, moon);
            m.SetCallback(callback, eventID);
            notInOrbitMonitors.Add(m);
        }
        public void MonitorInOrbit(int eventID, MonitorEvent callback, Body parent, Body moon) {
            Monitor m = new Monitor(MonitorType.InOrbit, parent, moon);
            m.SetCallback(callback, eventID);
            inOrbitMonitors.Add(m);
        }

        /// <summary>
        /// The order of obj1 and obj2 does not matter, because BodyCollisionEvent matches either
        /// order.
        /// </summary>
        public void MonitorCollision(int eventID, MonitorEvent callback, Body obj1, Body obj2) {
            Monitor m = new Monitor(MonitorType.Collision, obj1, obj2);
            m.SetCallback(callback, eventID);
            collisionMonitors.Add(m);
        }

        public void MonitorBlackHoleSuck(int eventID, MonitorEvent callback, GameObject obj) {
            Monitor m = new Monitor(MonitorType.BlackHoleSucked, obj);
            m.SetCallback(callback, eventID);
            blackHoleAbsorbMonitors.Add(m);
        }

        public void MonitorPlayerAbsorb(int eventID, MonitorEvent callback, Body obj) {
            Monitor m = new Monitor(MonitorType.PlayerAbsorb, obj);
            m.SetCallback(callback, eventID);
            playerAbsorbMonitors.Add(m);
        }

        /// <summary>
        /// Drops every pending watch without calling any callback.
        /// </summary>
        public void ClearAllMonitors() {
            targetDistanceMonitors.Clear();
            positionDistanceMonitors.Clear();
            destroyMonitors.Clear();
            inOrbitMonitors.Clear();
            notInOrbitMonitors.Clear();
            collisionMonitors.Clear();
            blackHoleAbsorbMonitors.Clear();
            playerAbsorbMonitors.Clear();            
        }

        /// <summary>
        /// Every add returns the shared messageTextBox, the same instance for every message, so
        /// changes a caller makes to it apply to whichever message is shown. Here the callback
        /// fires with msgID once the message has faded out.
        /// </summary>
        public TextBox AddStaticMessageToQueue(int msgID, int entityIconIndex, string msg, bool timeOutEventually = false, MessageEvent callbackOnTransitionOff = null) {
            Message m = new Message(MessageType.Static, msgID, entityIconIndex, msg, timeOutEventually, callbackOnTransitionOff);
            messages.Add(m);
            MessageAdded();
            return messageTextBox;
        }

        /// <summary>
        /// The message leaves upTime after its fade-in completes, and the callback fires once it
        /// has faded out.
        /// </summary>
        public TextBox AddTimedMessageToQueue(int msgID, int entityIconIndex, string msg, float upTime, MessageEvent callbackOnTransitionOff = null) {
            Message m = new Message(MessageType.Timed, msgID, entityIconIndex, msg, false, callbackOnTransitionOff, upTime);
            messages.Add(m);
            MessageAdded();
            return messageTextBox;
        }

        /// <summary>
        /// Picks the hint strings for the current input device and sets them on the shared subtext
        /// boxes when the message is queued, so the hint reflects the device at that moment, not
        /// when the message is shown. The callback fires with msgID when SingleInputPressed accepts
        /// the input.
        /// </summary>
        public TextBox AddInputMessageToQueue(int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callbackOnInput = null) {
            string pressToContinueString = "";
            string yesOrNoString = "";
            switch (world.epsilon.Main.CurrentInput) {
                case InputActive.GamePad: {
                        pressToContinueString = Strung.Get("interface_missionapi_presscontinue_tablet");
                        break;
                    }
                case InputActive.Xbox: {
                        pressToContinueString = Strung.Get("interface_missionapi_presscontinue_xbox");
                        yesOrNoString = Strung.Get("interface_missionapi_yesorno_xbox");
                        break;
                    }
                default: {
                        pressToContinueString = Strung.Get("interface_missionapi_presscontinue_pc");
                        yesOrNoString = Strung.Get("interface_missionapi_yesorno_pc");
                        break;
                    }
            }

            pressToContinueTextBox.SetText(pressToContinueString);
            yesOrNoTextBox.SetText(yesOrNoString);

            Message m = new Message(MessageType.PressToContinue, msgID, entityIconIndex, msg, timeOutEventually, callbackOnInput);
            messages.Add(m);
            MessageAdded();
            return messageTextBox;
        }

        /// <summary>
        /// callbackOnYes is stored as callback1 and callbackOnNo as callback2; the subtext box
        /// keeps whatever hint was last set.
        /// </summary>
        public TextBox AddInputMessageToQueue(int msgID, int entityIconIndex, string msg, bool timeOutEventually, MessageEvent callbackOnYes, MessageEvent callbackOnNo) {
            Message m = new Message(MessageType.YesOrNo, msgID, entityIconIndex, msg, timeOutEventually, callbackOnYes, callbackOnNo);
            messages.Add(m);
            MessageAdded();
            return messageTextBox;
        }

        /// <summary>
        /// Starts fading out the head message; TransitionOutFinished removes it once Update sees
        /// the value below 0.01. Calling this again during a fade-out only sets the same target of
        /// 0.
        /// </summary>
        public void TransitionOutMessage() {
            if (messages.Count == 0) return;
            isTransition = true;
            transitionIn = false;
            messageTransition.Value = 0;
        }

        /// <summary>
        /// Ignored unless the head is PressToContinue and is not already fading out, so repeated
        /// presses fire the callback only once. Input during the fade-in is accepted, and the
        /// callback runs before the fade-out starts.
        /// </summary>
        public void SingleInputPressed() {
            if (messages.Count == 0 || messages[0].type != MessageType.PressToContinue) return;
            if (isTransition && !transitionIn) return;
            if (messages[0].callback1 != null) messages[0].callback1(messages[0].msgID);

            TransitionOutMessage();
        }

        /// <summary>
        /// Yes input runs callback1 under the same guards as SingleInputPressed.
        /// </summary>
        public void YesInputPressed() {
            if (messages.Count == 0 || messages[0].type != MessageType.YesOrNo) return;
            if (isTransition && !transitionIn) return;
            if (messages[0].callback1 != null) messages[0].callback1(messages[0].msgID);

            TransitionOutMessage();
        }

        /// <summary>
        /// No input runs callback2 under the same guards as SingleInputPressed.
        /// </summary>
        public void NoInputPressed() {
            if (messages.Count == 0 || messages[0].type != MessageType.YesOrNo) return;
            if (isTransition && !transitionIn) return;
            if (messages[0].callback2 != null) messages[0].callback2(messages[0].msgID);

            TransitionOutMessage();
        }

        /// <summary>
        /// Drops every queued message except the head, which is faded out so it leaves smoothly. A
        /// dropped message never calls its callback, while the head's callback still fires if it is
        /// Static or Timed.
        /// </summary>
        public void ClearAllMessages() {
            if (messages.Count == 0) return;
            Message m = messages[0];
            messages.Clear();
            messages.Add(m);
            TransitionOutMessage();
        }

        public bool HasActiveMessage() {
            return messages.Count > 0;
        }

        /// <summary>
        /// Static and Timed messages call callback1 as they leave. Input messages already called
        /// theirs on input, so one that timed out leaves with no callback. The timer and character
        /// count are reset, and then the next message, if any, fades in with the arrival sound when
        /// it has an icon.
        /// </summary>
        private void TransitionOutFinished() {
            if (messages[0].type == MessageType.Timed || messages[0].type == MessageType.Static) {
                if (messages[0].callback1 != null) messages[0].callback1(messages[0].msgID);
            }

            messages.RemoveAt(0);

            messageTimer = 0;
            characterCount = 0;

            if (messages.Count > 0) {
                isTransition = true;
                transitionIn = true;
                // Setting AbsoluteValue to 0 before targeting 1 makes the next message fade in
                // from hidden.
                messageTransition.AbsoluteValue = 0;
                messageTransition.Value = 1;
                if(messages[0].entityIconIndex != -1) world.Audio.PlayBasicCue("message_new");
            } else {
                isTransition = false;
                messageTransition.AbsoluteValue = 0;
            }
        }

        private void TransitionInFinished() {
            isTransition = false;
        }

        /// <summary>
        /// Only the message that makes the queue non-empty starts a fade-in; later ones wait for
        /// TransitionOutFinished to bring them in.
        /// </summary>
        private void MessageAdded() {
            if(messages.Count == 1) {
                isTransition = true;
                transitionIn = true;
                messageTransition.Value = 1;
                if (messages[0].entityIconIndex != -1) world.Audio.PlayBasicCue("message_new");
            }
        }



        /// <summary>
        /// Queues a callback with its total time, starting from 0 elapsed.
        /// </summary>
        public void AddTimedEvent(TimedEvent callback, int msgID, float totalTime) {
            timedEvents.Add(new TimedEventStruct(callback, msgID, 0, totalTime));
        }

        public void ClearAllTimedEvents() {
            timedEvents.Clear();
        }

        /// <summary>
        /// Creates a map marker and a proximity area at the position, both in the mission's icon
        /// colour, with the area sized by the mission's proximity distance. Both are recorded so
        /// they can be removed together. The area fades with the interface, and doFlash is passed
        /// to ForceTicks.
        /// </summary>
        public void AddMissionIndicator(Mission mission, Vector2 targetPosition, bool doFlash) {
            Indicator indicator = world.Indicators.AddMissionIndicator(targetPosition, mission.GetMissionIconColor(),
                mission.GetMissionIconScale(), mission.MissionIndicator);
            BoundingArea area = world.BoundingAreas.AddBoundingArea(targetPosition, mission.GetMissionIconColor(),
                mission.GetMissionIconProximityDistance());
            area.FadesWithInterface = true;
            MissionIndicator ind = new MissionIndicator(mission, indicator, area, mission.GetMissionIconProximityDistance());
            missionIndicators.Add(ind);
            indicator.ForceTicks(doFlash);
        }

        /// <summary>
        /// Removes every record for the mission, iterating backwards so removals do not shift
        /// entries not yet visited.
        /// </summary>
        public void RemoveMissionIndicator(Mission mission) {
            for (int i = missionIndicators.Count - 1; i >= 0; i--) {
                if (missionIndicators[i].mission == mission) {
                    PrepForRemoveMissionIndicator(missionIndicators[i]);
                    missionIndicators.RemoveAt(i);
                }
            }
        }
        private void PrepForRemoveMissionIndicator(MissionIndicator missionIndicator) {
            missionIndicator.indicator.Remove();
            missionIndicator.area.Remove();
        }

        /// <summary>
        /// Picks a random point within spawnDistance of the camera centre that lies far from
        /// existing markers. It tries six candidates per marker and keeps the one whose nearest
        /// marker is farthest, comparing squared distances. With three markers, 18 candidates are
        /// tried; with none, no candidates are tried and the first random point is returned.
        /// </summary>
        private Vector2 GetMissionIndicatorPosition() {
            Vector2 camCenter = world.Camera.CameraCenter();
            Vector2 bestPos = camCenter + Funk.RandVector(spawnDistance);
            // Starts below any real distance, so the first candidate always replaces the initial
            // point.
            float currentBestDist = float.MinValue;

            int posAttemptAmount = missionIndicators.Count * 6;
            for (int j = 0; j < posAttemptAmount; j++) {
                Vector2 testPos = camCenter + Funk.RandVector(spawnDistance);
                float closestDist = float.MaxValue;
                for (int i = 0; i < missionIndicators.Count; i++) {
                    float dist = Vector2.DistanceSquared(missionIndicators[i].indicator.GetTargetPosition(), testPos);
                    if (dist < closestDist) {
                        closestDist = dist;
                    }
                }
                if (closestDist > currentBestDist) {
                    bestPos = testPos;
                    currentBestDist = closestDist;
                }
            }
            return bestPos;
        }

        /// <summary>
        /// Adds a marker for each ready indicator mission. Markers are added one at a time, so each
        /// placement avoids those already placed. Nothing happens without a controlled body or
        /// outside the full version. It does not check for existing markers, so markers are
        /// expected to have been cleared first, as BeginMission does.
        /// </summary>
        public void SpawnAllMissionIndicators() {
            if (world.Player.Control == null) return;
            if (!Main.IsFullVersion) return;
            for (int i = 0; i < indicatorMissions.Count; i++) {
                if (indicatorMissions[i].MissionReady()) {
                    AddMissionIndicator(indicatorMissions[i], GetMissionIndicatorPosition(), false);
                }
            }
        }

        /// <summary>
        /// Removes every marker and area from the world, then empties the records.
        /// </summary>
        public void ClearAllMissionIndicators() {
            for (int i = missionIndicators.Count - 1; i >= 0; i--) {
                PrepForRemoveMissionIndicator(missionIndicators[i]);
            }
            missionIndicators.Clear();
        }

        private bool HasActiveMissionIndicator(Mission mission) {
            for (int i = 0; i < missionIndicators.Count; i++) {
                if (missionIndicators[i].mission == mission) return true;

            }
            return false;
        }

        /// <summary>
        /// Brings markers in line with readiness. A ready mission without a marker gets one, but
        /// only while no mission runs, and a mission that is no longer ready loses its marker at
        /// any time.
        /// </summary>
        public void UpdateMissionIndicatorsIfRequired() {
            if (world.Player.Control == null) return;
            if (!Main.IsFullVersion) return;
            for (int i = 0; i < indicatorMissions.Count; i++) {
                if (!HasActiveMission && indicatorMissions[i].MissionReady() && !HasActiveMissionIndicator(indicatorMissions[i])) {
                    AddMissionIndicator(indicatorMissions[i], GetMissionIndicatorPosition(), false);
                } else if (!indicatorMissions[i].MissionReady() && HasActiveMissionIndicator(indicatorMissions[i])) {
                    RemoveMissionIndicator(indicatorMissions[i]);
                }
            }
        }

        /// <summary>
        /// Flags the object as a mission object; duplicates are ignored, so the list holds each
        /// object once.
        /// </summary>
        public void AddMissionObject(GameObject obj) {
            if (!missionObjects.Contains(obj)) {
                obj.missionObject = true;
                missionObjects.Add(obj);
            }
        }
        public void RemoveMissionObject(GameObject obj) {
            if (missionObjects.Contains(obj)) {
                obj.missionObject = false;
                missionObjects.Remove(obj);
            }
        }

        /// <summary>
        /// Resets the flag on every recorded object before forgetting them.
        /// </summary>
        public void ClearAllMissionObjects() {
            for (int i = 0; i < missionObjects.Count; i++) {
                missionObjects[i].missionObject = false;
            }
            missionObjects.Clear();
        }

        /// <summary>
        /// Allows at most one simple indicator per target, so a repeated call is ignored.
        /// IndicatorTargetDestroyed is passed as the callback for when the target is destroyed.
        /// </summary>
        public void AddSimpleIndicator(GameObject target, Color color, float scale) {
            for (int i = 0; i < simpleIndicators.Count; i++) {
                if (simpleIndicators[i].target == target) return;
            }
            Indicator indicator = world.Indicators.AddSimpleIndicator(target, color,
                scale, IndicatorTargetDestroyed);
            SimpleIndicator ind = new SimpleIndicator(target, indicator);
            simpleIndicators.Add(ind);
        }
        /// <summary>
        /// Position indicators are not deduplicated and are stored with a null target.
        /// </summary>
        public void AddSimpleIndicator(Vector2 targetPosition, Color color, float scale) {
            Indicator indicator = world.Indicators.AddSimpleIndicator(targetPosition, color, scale);
            SimpleIndicator ind = new SimpleIndicator(null, indicator);
            simpleIndicators.Add(ind);
        }
        /// <summary>
        /// Same deduplication by target as AddSimpleIndicator, with maxDist passed to the world's
        /// distance indicator.
        /// </summary>
        public void AddSimpleDistanceIndicator(GameObject target, Color color, float scale, float maxDist) {
            for (int i = 0; i < simpleIndicators.Count; i++) {
                if (simpleIndicators[i].target == target) return;
            }
            Indicator indicator = world.Indicators.AddSimpleDistanceIndicator(target, color,
                scale, maxDist, IndicatorTargetDestroyed);
            SimpleIndicator ind = new SimpleIndicator(target, indicator);
            simpleIndicators.Add(ind);
        }
        /// <summary>
        /// Position form: it is not deduplicated and is stored with a null target.
        /// </summary>
        public void AddSimpleDistanceIndicator(Vector2 targetPosition, Color color, float scale, float maxDist) {
            Indicator indicator = world.Indicators.AddSimpleDistanceIndicator(targetPosition, color, scale, maxDist);
            SimpleIndicator ind = new SimpleIndicator(null, indicator);
            simpleIndicators.Add(ind);
        }

        /// <summary>
        /// Removes the first entry for the target, which is the only one because adding
        /// deduplicates by target.
        /// </summary>
        public void RemoveSimpleIndicator(GameObject target) {
            for (int i = 0; i < simpleIndicators.Count; i++) {
                if (simpleIndicators[i].target == target) {
                    simpleIndicators[i].indicator.Remove();
                    simpleIndicators.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes every position indicator within 2 units of the point (squared distance under 4),
        /// stepping i back after each removal so the shifted entry is checked.
        /// </summary>
        public void RemoveSimpleIndicator(Vector2 targetPosition) {
            for (int i = 0; i < simpleIndicators.Count; i++) {
                if (simpleIndicators[i].target == null &&
                    Vector2.DistanceSquared(simpleIndicators[i].indicator.GetTargetPosition(), targetPosition) < 4) {
                    simpleIndicators[i].indicator.Remove();
                    simpleIndicators.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Only drops the record for the destroyed target; it does not call Remove on the
        /// indicator.
        /// </summary>
        private void IndicatorTargetDestroyed(GameObject target, Indicator indicator) {
            for (int i = 0; i < simpleIndicators.Count; i++) {
                if (simpleIndicators[i].target == target) {
                    simpleIndicators.RemoveAt(i);
                    return;
                }
            }
        }

        public void ClearAllSimpleIndicators() {
            for (int i = 0; i < simpleIndicators.Count; i++) {
                simpleIndicators[i].indicator.Remove();
            }
            simpleIndicators.Clear();
        }

        /// <summary>
        /// Allows at most one area per target, so a repeated call is ignored.
        /// </summary>
        public void AddBoundingArea(GameObject target, Color color, float radius) {
            for (int i = 0; i < boundingAreas.Count; i++) {
                if (boundingAreas[i].target == target) return;
            }
            BoundingArea area = world.BoundingAreas.AddBoundingArea(target, color, radius);
            SimpleBoundingArea bA = new SimpleBoundingArea(target, area);
            boundingAreas.Add(bA);
        }
        /// <summary>
        /// Position areas are not deduplicated and are stored with a null target.
        /// </summary>
        public void AddBoundingArea(Vector2 targetPosition, Color color, float radius) {
            BoundingArea area = world.BoundingAreas.AddBoundingArea(targetPosition, color, radius);
            SimpleBoundingArea bA = new SimpleBoundingArea(null, area);
            boundingAreas.Add(bA);
        }

        /// <summary>
        /// Removes the area and record for the first entry matching the target.
        /// </summary>
        public void RemoveBoundingArea(GameObject target) {
            for (int i = 0; i < boundingAreas.Count; i++) {
                if (boundingAreas[i].target == target) {
                    boundingAreas[i].area.Remove();
                    boundingAreas.RemoveAt(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Removes every position area within about 3.16 units of the point (squared distance under
        /// 10), stepping i back after each removal.
        /// </summary>
        public void RemoveBoundingArea(Vector2 targetPosition) {
            for (int i = 0; i < boundingAreas.Count; i++) {
                if (boundingAreas[i].target == null &&
                    Vector2.DistanceSquared(boundingAreas[i].area.GetTargetPosition(), targetPosition) < 10) {
                    boundingAreas[i].area.Remove();
                    boundingAreas.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Drops the first record for the target without calling Remove on its area.
        /// </summary>
        private void BoundingAreaTargetDestroyed(GameObject target, Indicator indicator) {
            for (int i = 0; i < boundingAreas.Count; i++) {
                if (boundingAreas[i].target == target) {
                    boundingAreas.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes every area from the world, then empties the records.
        /// </summary>
        public void ClearAllBoundingAreas() {
            for (int i = 0; i < boundingAreas.Count; i++) {
                boundingAreas[i].area.Remove();
            }
            boundingAreas.Clear();
        }


        /// <summary>
        /// Passes the quarantine to world.God.Seeds; ClearAllQuarantine removes all quarantines
        /// there.
        /// </summary>
        public void AddQuarantine(QuarantineType type, Vector2 location, float buffer) {
            world.God.Seeds.AddQuarantine(type, location, buffer);
        }

        public void ClearAllQuarantine() {
            world.God.Seeds.ClearQuarantines();
        }

        /// <summary>
        /// Ignored while a fleet is active. Each ship is placed at a random offset within
        /// spawnRadius of spawnLocation. SpawnXenosShip may skip a ship, so fewer ships than
        /// requested can exist.
        /// </summary>
        public void SpawnXenosFleet(int indicatorAmount, MonitorEvent eventOnAllDead, int strikerCount, int capitalCount, int heavyCount, Vector2 spawnLocation, float spawnRadius) {
            if (xenosFleetActive) return;
            xenosFleetActive = true;
            this.eventOnAllDead = eventOnAllDead;

            this.indicatorAmount = indicatorAmount;

            for (int i = 0; i < strikerCount; i++) {
                Vector2 currentSpawn = spawnLocation + Funk.RandVector(spawnRadius);
                SpawnXenosShip(ShipType.Striker, currentSpawn);
            }
            for (int i = 0; i < capitalCount; i++) {
                Vector2 currentSpawn = spawnLocation + Funk.RandVector(spawnRadius);
                SpawnXenosShip(ShipType.Capital, currentSpawn);
            }
            for (int i = 0; i < heavyCount; i++) {
                Vector2 currentSpawn = spawnLocation + Funk.RandVector(spawnRadius);
                SpawnXenosShip(ShipType.Heavy, currentSpawn);
            }          
        }

        /// <summary>
        /// Without a location, ships are placed through Camera.BeyondScreen around the player
        /// position, or around the camera centre when no body is controlled, with a random angle
        /// and a random value from 100 to 300.
        /// </summary>
        public void SpawnXenosFleet(int indicatorAmount, MonitorEvent eventOnAllDead, int strikerCount, int capitalCount, int heavyCount) {
            if (xenosFleetActive) return;
            xenosFleetActive = true;
            this.eventOnAllDead = eventOnAllDead;

            this.indicatorAmount = indicatorAmount;
            Vector2 focusPosition = SafePlayerPosition();
            for (int i = 0; i < strikerCount; i++) {
                Vector2 currentSpawn = world.Camera.BeyondScreen(focusPosition, Funk.RandAngle(), Funk.RandFloat(100,300));
                SpawnXenosShip(ShipType.Striker, currentSpawn);
            }
            for (int i = 0; i < capitalCount; i++) {
                Vector2 currentSpawn = world.Camera.BeyondScreen(focusPosition, Funk.RandAngle(), Funk.RandFloat(100, 300));
                SpawnXenosShip(ShipType.Capital, currentSpawn);
            }
            for (int i = 0; i < heavyCount; i++) {
                Vector2 currentSpawn = world.Camera.BeyondScreen(focusPosition, Funk.RandAngle(), Funk.RandFloat(100, 300));
                SpawnXenosShip(ShipType.Heavy, currentSpawn);
            }
        }

        /// <summary>
        /// Skips positions that are on screen within a margin of 30 and types the creator refuses,
        /// so a skipped ship gets no entry and no monitor. Each spawned ship targets and is homed
        /// at the player position at spawn time, with a max range of 1080.
        /// </summary>
        private void SpawnXenosShip(ShipType shipType, Vector2 spawnLocation) {
            if (world.Camera.OnScreen(spawnLocation, 30)) return;
            Ship ship;
            switch (shipType) {
                case ShipType.Striker: {
                        if (!world.God.Create.CanCreateShip<Striker>(world.strikers)) return;
                        ship = Striker.NewStriker(world.strikers, spawnLocation);
                        break;
                    }
                case ShipType.Capital: {
                        if (!world.God.Create.CanCreateShip<Capital>(world.capitals)) return;
                        ship = Capital.NewCapital(world.capitals, spawnLocation);
                        break;
                    }
                case ShipType.Heavy: {
                        if (!world.God.Create.CanCreateShip<Heavy>(world.heavys)) return;
                        ship = Heavy.NewHeavy(world.heavys, spawnLocation);
                        break;
                    }
                default:
                    throw new Exception("Trying to spawn not compatible xenos fleet ship: " + shipType.ToString());
            }
            ship.targetPosition = SafePlayerPosition();
            ship.homePosition = SafePlayerPosition();
            ship.maxRange = 1080;

            xenosFleetShips.Add(ship);
            // IndexOf right after Add gives the new last index, which stays valid because
            // destroyed ships are set to null instead of being removed.
            MonitorDestruction(xenosFleetShips.IndexOf(ship), XenosFleetShipDestroyed, ship);
            AddMissionObject(ship);
        }

        /// <summary>
        /// Sets the ship's slot to null and counts the survivors. When none remain, the callback is
        /// copied before ClearXenosFleet erases it and is called afterwards with 0, so the callback
        /// may start a new fleet. When survivors drop exactly to indicatorAmount, each one gets a
        /// white indicator; with 10 ships and indicatorAmount 3, that happens on the seventh kill.
        /// </summary>
        private void XenosFleetShipDestroyed(int shipID) {
            xenosFleetShips[shipID] = null;
            int totalActiveShips = XenosTotalActiveShips();
            if (totalActiveShips == 0) {
                MonitorEvent callback = eventOnAllDead;
                ClearXenosFleet();
                if(callback != null) callback(0);
            } else if (totalActiveShips == indicatorAmount) {
                for (int i = 0; i < xenosFleetShips.Count; i++) {
                    if (xenosFleetShips[i] == null) continue;
                    AddSimpleIndicator(xenosFleetShips[i], Color.White, 0.5f);
                }
            }
        }

        private int XenosTotalActiveShips() {
            int total = 0;
            for (int i = 0; i < xenosFleetShips.Count; i++) {
                if (xenosFleetShips[i] != null) total++;
            }
            return total;
        }

        /// <summary>
        /// Resets the state so another fleet may spawn. It does not remove ships, their monitors or
        /// their mission object flags.
        /// </summary>
        public void ClearXenosFleet() {
            xenosFleetActive = false;
            eventOnAllDead = null;
            xenosFleetShips.Clear();
        }

        /// <summary>
        /// Falls back to the camera centre when no body is controlled, so callers always get a
        /// position.
        /// </summary>
        public Vector2 SafePlayerPosition() {
            return (world.Player.Control == null ? world.Camera.CameraCenter() : world.Player.Control.position);
        }

        /// <summary>
        /// For a planet player, the planet's life ignores the system. For a star or multistar, the
        /// life of each orbiting planet does. Other body types change nothing.
        /// </summary>
        public void SetPlayerShipsIgnoreSystem(Body system) {
            if (world.Player.isType(BodyType.Planet)) {
                (world.Player.Control as Planet).life.SetIgnoresSystem(system);
            } else if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar)) {
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++) {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType != BodyType.Planet) continue;
                    (world.Player.Control.moonOrbits[i].moon as Planet).life.SetIgnoresSystem(system);
                }
            }
        }
        /// <summary>
        /// Mirrors SetPlayerShipsIgnoreSystem, clearing the ignores on the same planets.
        /// </summary>
        public void ClearPlayerShipsIgnore() {
            if (world.Player.isType(BodyType.Planet)) {
                (world.Player.Control as Planet).life.ClearShipIgnores();
            } else if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar)) {
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++) {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType != BodyType.Planet) continue;
                    (world.Player.Control.moonOrbits[i].moon as Planet).life.ClearShipIgnores();
                }
            }
        }

        /// <summary>
        /// Scales interface space by InterfaceScale, then moves its origin so the bottom-right of
        /// the scaled box sits InterfacePosition in from the safe area's bottom-right corner.
        /// BoxHitArea and the text pass of Draw both use it, which keeps hit testing and drawing
        /// aligned.
        /// </summary>
        private Matrix TransformMatrix() {
            Vector2 interfacePosition = new Vector2(PowerMain.SafeArea.Right, PowerMain.SafeArea.Bottom);
            interfacePosition -= InterfacePosition;
            interfacePosition -= BackgroundSize * InterfaceScale;
            return Matrix.Identity *
                Matrix.CreateScale(InterfaceScale, InterfaceScale, 0) *
                Matrix.CreateTranslation(new Vector3(interfacePosition, 0));
        }

        /// <summary>
        /// Draws nothing while the game is paused, during the BigCrunch stage, or when no message
        /// is queued. The background is drawn with a screen-space rectangle, while the icon and
        /// text are drawn in a second batch through the interface transform.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet) {
            if (world.epsilon.isPaused || world.God.GameStage == GameStage.BigCrunch) return;
            if (messages.Count > 0) {
                float alpha = messageTransition.Value;

                // Background draw
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null);
                // Background opacity is the product of 0.12, the tap highlight and the fade value,
                // so the background stays invisible unless highlighted.
                spriteBatch.Draw(PowerMain.BlankTexture, BoxHitArea(), MenuScreen.SolarYellow * 0.12f * textMessageBackgroundAlpha.Value * alpha);
                spriteBatch.End();

                Matrix transformMatrix = TransformMatrix();
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);

                // Message icon draw
                if (messages[0].entityIconIndex != -1) {
                    // The icon index selects an animation in the sprite sheet passed to Draw.
                    Anim anim = spriteSheet.GetAnim(messages[0].entityIconIndex);

                    Rectangle rect = anim.GetRectangle();
                    // Cropping the source width by the fade value wipes the icon in and out: an
                    // icon 80 wide shows 40 columns at 0.5.
                    rect.Width = (int)Math.Ceiling(rect.Width * messageTransition.Value);

                    spriteBatch.Draw(anim.SpriteSheet.Texture,
                        new Vector2(13, 10),
                        rect,
                        Color.White * alpha * 0.6f, 0,
                        Vector2.Zero, 1, SpriteEffects.None, 1);
                }

                // Message text draw
                if (!string.IsNullOrEmpty(messages[0].msg)) {
                    int charAmount = (int)Math.Ceiling(messages[0].msg.Length * messageTransition.Value);
                    // The number of characters shown comes from characterCount, capped at the
                    // message length. The builder is cleared and refilled on every draw.
                    charAmount = characterCount;

                    if (charAmount > messages[0].msg.Length) charAmount = messages[0].msg.Length;
                    messageTextBox.TextBuilder.Remove(0, messageTextBox.TextBuilder.Length);
                    messageTextBox.TextBuilder.Append(messages[0].msg, 0, charAmount);
                }

                messageTextBox.Alpha = alpha;
                messageTextBox.Draw(spriteBatch);


                // Message subtext
                if (messages[0].type == MessageType.PressToContinue) {
                    // Squaring the alpha makes the hint fade faster than the message: 0.5 becomes
                    // 0.25.
                    pressToContinueTextBox.Alpha = alpha * alpha;
                    pressToContinueTextBox.Draw(spriteBatch);
                } else if(messages[0].type == MessageType.YesOrNo) {
                    yesOrNoTextBox.Alpha = alpha * alpha;
                    yesOrNoTextBox.Draw(spriteBatch);
                }
                spriteBatch.End();
            }
        }
    }
}
