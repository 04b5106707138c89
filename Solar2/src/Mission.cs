/*
 * The abstract base for every mission. It holds the world, the mission API taken from
 * world.God.Missions, an identifier, an indicator value, a required player body type and optional
 * prerequisite mission identifiers. MissionReady combines the body-type test, this mission's own
 * completion state and the completion state of every prerequisite. Abort, player destruction and
 * control changes are routed into the subclass's MissionFail with a reason. Other game events are
 * no-op virtual hooks, and FinalSuccessMessage and FinalFailMessage are ready-made message
 * callbacks that end the mission.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SpriteSheetRuntime;
using Power;
using PowerRuntime;

namespace Solar2
{
    public abstract class Mission
    {
        public const float MessageTimeStandard = 8.0f, MessageTimeLong = 16.0f;

        protected World world;
        protected MissionAPI api;

        protected String identifier;
        public String Identifier
        {
            get
            {
                return identifier;
            }
        }
        
        protected int missionIndicator;
        public int MissionIndicator
        {
            get
            {
                return missionIndicator;
            }
        }

        /// <summary>
        /// None disables the body-type test in PlayerIsRequiredType.
        /// </summary>
        protected BodyType requiredPlayerBodyType = BodyType.None;
        /// <summary>
        /// Null means there are no prerequisites. An empty array behaves the same way, because the
        /// loop in MissionReady never runs.
        /// </summary>
        protected String[] requiredMissionsCompleted = null;

        public Mission(World world, String identifier, BodyType requiredPlayerBodyType, int missionIndicator, String[] requiredMissions)
        {
            this.world = world;
            this.identifier = identifier;
            this.missionIndicator = missionIndicator;
            this.api = world.God.Missions;
            this.requiredPlayerBodyType = requiredPlayerBodyType;
            this.requiredMissionsCompleted = requiredMissions;
        }

        /// <summary>
        /// Returns false if the player has the wrong body type, if this mission is completed or
        /// cheat-completed, or if any prerequisite is neither completed nor cheat-completed. For
        /// example, with prerequisites A and B where only A is completed, the loop reaches B and
        /// returns false.
        /// </summary>
        public virtual bool MissionReady()
        {
            if (PlayerIsRequiredType() == false)
                return false;

            if ((MissionData.IsCompleted(identifier)) || (MissionData.IsCheatCompleted(identifier)))
                return false;

            if(requiredMissionsCompleted != null)
            {
                for (int i = 0; i < requiredMissionsCompleted.Length; ++i)
                {
                    if ((MissionData.IsCompleted(requiredMissionsCompleted[i]) == false) && (MissionData.IsCheatCompleted(requiredMissionsCompleted[i]) == false))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        protected bool PlayerIsRequiredType()
        {
            // Star is treated as a family: a player that is a Star or a MultiStar passes. Any
            // other required type must match exactly through isType.
            if (requiredPlayerBodyType == BodyType.Star)
            {
                if ((world.Player.isType(BodyType.Star) == false) && (world.Player.isType(BodyType.MultiStar) == false))
                    return false;
            }
            else if (requiredPlayerBodyType != BodyType.None)
            {
                if (world.Player.isType(requiredPlayerBodyType) == false)
                    return false;
            }
            return true;
        }

        public virtual float GetMissionIconScale()
        {
            return 0.6f;
        }

        public virtual Color GetMissionIconColor()
        {
            return Color.White;
        }

        public virtual float GetMissionIconProximityDistance()
        {
            return 150.0f;
        }

        public virtual void Update(float elapsed)
        {
        }

        public abstract void Begin();
        public virtual void Reset()
        {
        }
        /// <summary>
        /// Abort, PlayerDestroyedEvent and PlayerControlChanged do nothing themselves. Each hands
        /// MissionFail a reason, and the subclass decides whether that reason ends the mission.
        /// </summary>
        public virtual void Abort()
        {
            MissionFail(MissionFailReason.Abort);
        }
        public abstract void MissionFail(MissionFailReason reason);

        public virtual void PlayerDestroyedEvent()
        {
            MissionFail(MissionFailReason.PlayerDestroyed);
        }
        public virtual void PlayerControlChanged()
        {
            MissionFail(MissionFailReason.PlayerControlChange);
        }

        /// <summary>
        /// These event hooks are empty by default, so a subclass overrides only the events it
        /// reacts to.
        /// </summary>
        public virtual void BodyCollisionEvent(Body body1, Body body2)
        {
        }
        public virtual void OrbitInitiatedEvent(Body parent, Body moon)
        {
        }
        public virtual void OrbitTerminatedEvent(Body parent, Body moon)
        {
        }
        public virtual void ShipDestroyedByBodyEvent(Body nearestBody, Ship shipKilled)
        {
        }
        public virtual void ShipDestroyedByObjectEvent(GameObject obj, Ship shipKilled)
        {
        }
        public virtual void BlackHoleSucked(BlackHole blackHole, GameObject sucked)
        {
        }
        public virtual void PlayerAbsorbedSomething(Body absorbed)
        {
        }

        /// <summary>
        /// Both callbacks take the message ID that callbacks receive and ignore it. They differ
        /// only in the success flag passed to EndMission.
        /// </summary>
        protected void FinalSuccessMessage(int msgID)
        {
            api.EndMission(true);
        }

        protected void FinalFailMessage(int msgID)
        {
            api.EndMission(false);
        }
    }
}
