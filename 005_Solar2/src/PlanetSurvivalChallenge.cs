/*
 * Runs a timed defence challenge in which the player controls a fully populated planet against
 * endless alien fleets. InitPlayerSystem builds the planet with boosted defences, and
 * StartChallenge, fired four seconds after InitChallenge, shows a countdown and sends the first
 * fleet. Each fleet's destruction callback enlarges the counts and spawns the next. Update counts
 * down the 60 seconds and ends the challenge on timeout, when mass drops below 80 or when the
 * planet loses life. The score is the latest kill count rather than the time.
 */
#region using

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;
using MissionAPI = Solar2.ChallengeMission.MissionAPI;

#endregion

namespace Solar2
{
   public class PlanetSurvivalChallenge : ChallengeMission
   {
      #region Variables

      private bool begun;
      private float time;
      private const int totalTime = 60;
      private RightPopup popup;
      /// <summary>
      /// Cached each frame while life exists, so a score survives the planet's later destruction or
      /// loss of life.
      /// </summary>
      private int latestKills;

      /// <summary>
      /// Fleet composition; these grow after each destroyed fleet and are restored to 8, 2 and 2 by
      /// ResetChallenge.
      /// </summary>
      private int strikerCount = 8;
      private int capitalCount = 2;
      private int heavyCount = 2;
      #endregion

      #region Constructor

      public PlanetSurvivalChallenge(World world)
         : base(world, "c_planetSurvival",
         "s_planetSurvival", 20, 40, 60, false, false)
      {
      }

      #endregion

      #region Methods

      #region XNA Methods

      public override void Update(float elapsed)
      {
         if (begun && !challengeFinished)
         {
            time += elapsed;

            //attempt to take the latest kills, in case we are destroyed this counts towards the score
            if (((Planet)world.Player.Control).life.HasEvolvedLife)
            {
               latestKills = ((Planet)world.Player.Control).life.kills;
            }

            if (world.Player.Control.mass < 80f || ! ((Planet) world.Player.Control).life.HasEvolvedLife)
            {
               //lost due to shrinking or losing life
               MissionOver();
            }
            else if (time >= totalTime)
            {
               MissionOver();
            }
            else
            {
               popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
               // Shows the remaining time; at 12.5 s elapsed this formats 47500 ms.
               FormatTimeAppendToStringBuilder((int) Math.Floor((totalTime - time)* 1000), ref popup.UnderBox.TextBuilder);
            }
         }
      }

      #endregion

      #region Protected Methods

      protected override Body InitPlayerSystem()
      {
         Vector2 spawn = RandomSpawnPoint(6000);
         Planet planet = Planet.NewPlanet(world.planets, spawn, 90f);
         // Starts from maxed life values, then overrides the three unit counts before applying
         // them to the planet.
         Create.MaxedLife(ref Create.TempLifeValues);

         Create.TempLifeValues.turrets = 15;
         Create.TempLifeValues.capitals = 10;
         Create.TempLifeValues.strikers = 10;
         planet.life.SetLife(ref Create.TempLifeValues);
         planet.shield.SetFullStrength();

         return planet;
      }

      protected override void InitPhysicsOptions()
      {
         GameStats.Adjust_ExtraShips_Factor.SetOverride(true, 10f);
         GameStats.Adjust_ExtraTurrets_Factor.SetOverride(true, 10f);
         GameStats.Adjust_LifeCreationTime_Factor.SetOverride(true, 0.1f);
      }

      protected override void InitChallenge()
      {
         api.ClearAllMessages();
         api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(this.Identifier), 8f, null);
         world.DespawnAllOffscreen(400f);
         api.AddQuarantine(MissionAPI.QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);
         api.AddTimedEvent(StartChallenge, 0, 4f);

         world.Music.PlayTrack("music_constel", true);
      }

      protected void StartChallenge(int msgID)
      {
         popup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_timeleft"), null, 0f);
         popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
         FormatTimeAppendToStringBuilder((int)Math.Floor((totalTime - time) * 1000), ref popup.UnderBox.TextBuilder);

         begun = true;

         //spawn the first ships
         SpawnFleetOnCounts();
      }

      private void SpawnFleetOnCounts()
      {
         // A coin flip picks an angle of 0 or pi for where the fleet appears beyond the screen
         // edge, 400 units out.
         float direction = !Funk.Coin() ? MathHelper.Pi : 0f;
         Vector2 fleetStart = world.Camera.BeyondScreen(api.SafePlayerPosition(), direction, 400f);

         // The first argument is a quarter of the total ship count, rounded down: 12 ships give 3.
         api.SpawnXenosFleet((strikerCount + capitalCount + heavyCount) / 4, FleetDestroyed, strikerCount, capitalCount,
            heavyCount, fleetStart, 300f);
      }

      private void FleetDestroyed(int msgID)
      {
         // Each destroyed fleet raises the counts, for example from 8, 2, 2 to 13, 4, 3, and the
         // next fleet is sent at once.
         strikerCount += 5;
         capitalCount += 2;
         heavyCount ++;

         SpawnFleetOnCounts();
      }

      private void MissionOver()
      {
         // Shared by timeout, shrinking, loss of life and destruction, so every ending scores the
         // same way.
         MissionDone(2f, latestKills); //so the challenge timer can have a different score from kills
      }

      public override void MissionFail(MissionFailReason reason)
      {
         base.MissionFail(reason);

         MissionFailControlChanged(reason);

         // The finished check keeps destruction after another ending from reporting a second
         // result.
         if (reason == MissionFailReason.PlayerDestroyed && !challengeFinished)
         {
            MissionOver();
         }
      }

      protected override void ResetChallenge()
      {
         if (popup != null)
         {
            popup.BeginFadeOut();
            popup = null;
         }

         time = 0f;
         begun = false;
         latestKills = 0;
         strikerCount = 8;
         capitalCount = 2;
         heavyCount = 2;
      }

      #endregion

      #endregion
   }
}
