/*
 * Runs a survival challenge around a fixed circle, timed in milliseconds. InitChallenge records
 * the player's position as the circle centre, draws its boundary and schedules StartChallenge one
 * second later. From then on, Update spawns dark-matter asteroids on the spawn timer and bounces
 * any that cross the edge back inward. It fails the run once the player's body lies fully outside
 * the circle. Being destroyed ends the challenge with the survived time as the score, and
 * ResetChallenge returns every field to its pre-start state.
 */
#region using

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;

#endregion

namespace Solar2
{
   public class DarkDodgerChallenge : ChallengeMission
   {
      #region Variables

      /// <summary>
      /// Stays false until the delayed StartChallenge runs, so neither spawning nor timing happens
      /// during the opening message.
      /// </summary>
      private bool begun = false;
      private float currentAngle;
      private const int aroundCircle = 21;
      private BoundingArea area;
      private const float areaRadius = 800f;
      /// <summary>
      /// Seconds survived since StartChallenge; multiplied by 1000 and truncated for display and
      /// scoring, so 12.3456 s becomes 12345.
      /// </summary>
      private float time;
      private RightPopup popup;
      /// <summary>
      /// Starts at zero, so the first asteroid spawns on the first update after the challenge
      /// begins.
      /// </summary>
      private Timer spawnTimer = new Timer(0f);
      /// <summary>
      /// Circle centre, captured once in InitChallenge and used by every spawn, bounce and boundary
      /// check.
      /// </summary>
      private Vector2 startPosition = Vector2.Zero;
      /// <summary>
      /// Holds spawned asteroids for the bounce pass; despawned entries stay listed but are
      /// skipped.
      /// </summary>
      private List<Body> activeAsteroids = new List<Body>(20);

      #endregion

      #region Constructor

      public DarkDodgerChallenge(World world)
         : base(world, "c_darkDodger",
         "s_darkDodger", 15, 25, 35, false, true)
      {
      }

      #endregion

      #region Methods

      #region XNA Methods

      public override void Update(float elapsed)
      {
         if (challengeFinished)
         {
            return;
         }

         //spawn asteroids
         if (begun && spawnTimer.Update(elapsed) && !world.asteroids.objects.IsPoolEmpty())
         {
            // Points from the player toward the centre, so adding it to the centre reaches the far
            // side of the circle from the player.
            Vector2 otherDirection = Vector2.Subtract(startPosition,
                                          world.Player.Control.position);
            float playerDistance = otherDirection.Length();

            Funk.SafeNormalizeNeverZero(ref otherDirection);
            // 798 keeps the spawn just inside the 800 radius, so a new asteroid is not bounced at
            // once. Within 400 of the centre the player has no clear far side, so a random offset
            // is used instead.
            Vector2 asteroidStart = startPosition +
                                      ((playerDistance <= 400f) ? Funk.RandVector(798f) :
                              otherDirection * 798f);

            Asteroid ast = Asteroid.NewAsteroid(world.asteroids, asteroidStart,
                                                AsteroidType.DarkMatter);
            activeAsteroids.Add(ast);
            api.AddMissionObject(ast);
            // Reversed, the direction points from the centre toward the player, so asteroids are
            // launched roughly at them.
            Funk.RotateVector(ref otherDirection, MathHelper.Pi);
            ast.velocity = Funk.RandSpread(otherDirection, 120f, 100f);

            // The next delay is computed from the elapsed time.
            spawnTimer.Reset(Funk.FactorInverseFunction(time, 1f, 3f, 60f)); //spawn a new one later
            currentAngle += (MathHelper.TwoPi/aroundCircle);
         }

         if (begun)
         {
            //track progress
            time += elapsed;
            // The popup text is cleared and rewritten every frame with the current time.
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            FormatTimeAppendToStringBuilder((int) (time*1000), ref popup.UnderBox.TextBuilder);

            //update all asteroids velocity, they should orbit around the challenge position, not rush off the screen
            int index;
            for (index = 0; index < activeAsteroids.Count; index ++)
            {
               Body ast = activeAsteroids[index];
               if (! ast.isActive)
               {
                  continue; //de spawned
               }

               Vector2 direction = Vector2.Subtract(ast.position, startPosition);
               Funk.SafeNormalizeNeverZero(ref direction);
               float asteroidAngle = Funk.VectorToAngle(direction);

               // Only asteroids beyond the radius and heading outward (velocity within 90 degrees
               // of the outward direction) are reflected about the outward normal. This turns them
               // back inward, and the heading test stops an already turned asteroid from being
               // flipped out again.
               if (Vector2.Distance(ast.position, startPosition) > areaRadius &&
                  Funk.AbsAngleDiff(asteroidAngle, Funk.VectorToAngle(ast.velocity)) < MathHelper.PiOver2)
               {
                  ast.velocity = Vector2.Reflect(ast.velocity, direction);
               }
            }

            float distance = Vector2.Distance(startPosition, world.Player.Control.position);
            // Subtracting the radius means failure only once the whole body is outside. A radius
            // of 50 at distance 840 leaves 790 and is still inside.
            if (distance - world.Player.Control.radius > areaRadius)
            {
               MissionFailCircleLeft();
            }
         }
      }

      #endregion

      #region Protected Methods

      protected override Body InitPlayerSystem()
      {
         Vector2 spawn = RandomSpawnPoint(5000);
         Star star = Star.NewStar(world.stars, spawn, 3500);

         return star;
      }

      protected override void InitPhysicsOptions()
      {
         GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 4);
         GameStats.Adjust_Grav_Factor.SetOverride(true, 2);
      }

      protected override void InitChallenge()
      {
         api.ClearAllMessages();
         // The mission description is queued at once and stays up for 8 seconds.
         api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8f, null);
         world.DespawnAllOffscreen(400f);
         api.AddQuarantine(MissionAPI.QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);
         api.AddTimedEvent(StartChallenge, 0, 1f);

         // Read after the offscreen despawn and quarantine, from wherever the player is at this
         // moment.
         startPosition = world.Player.Control.position;

         area = world.BoundingAreas.AddBoundingArea(startPosition, Color.White, areaRadius);

         world.Music.PlayTrack("music_suspense", true);
      }

      protected void StartChallenge(int msgID)
      {
         begun = true;

         popup = world.RightInterface.AddBasicPopup(59, Strung.Get("challenge_units_time"), null, 0f);
         popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
         FormatTimeAppendToStringBuilder(0, ref popup.UnderBox.TextBuilder);
      }

      public override void MissionFail(MissionFailReason reason)
      {
         base.MissionFail(reason);

         // Handled before the score check, whatever the failure reason.
         MissionFailControlChanged(reason);

         // Destruction is the normal end of this challenge and reports the survived time as the
         // score; the finished check stops a second report.
         if (reason == MissionFailReason.PlayerDestroyed && ! challengeFinished)
         {
            MissionDone(2f, (int) (time * 1000));
         }
      }

      protected override void ResetChallenge()
      {
         // Clears the timer along with the popup, area and asteroid list, so a restart spawns on
         // its first update.
         spawnTimer.Reset();
         if (popup != null)
         {
            popup.BeginFadeOut();
            popup = null;
         }

         if (area != null)
         {
            area.Remove();
            area = null;
         }

         activeAsteroids.Clear();

         begun = false;
         time = 0f;
      }

      #endregion

      #endregion
   }
}
