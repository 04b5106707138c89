/*
 * Builds and runs two timed cutscene scripts for the endgame. bigBang plays the birth of a
 * universe with particles and new stars, then respawns the player as an asteroid in a fresh field.
 * bigSuck has a black-hole player absorb every body and ends by calling God.BeginEndgame(BigBang),
 * so the crunch leads into the bang. SetScripts must run before Update, because Update advances
 * both scripts every frame. If the player stops being a black hole during the crunch, the script
 * aborts and the stage returns to None.
 */
using System;
using Microsoft.Xna.Framework;
using Power;
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;

namespace Solar2 {
	public class EndGame {
		
		World world;
		public Script bigBang;
		public Script bigSuck;

		public EndGame(World world) {
			this.world = world;
		}

		/// <summary>
		/// Steps are added in order with Event (one-off), Wait (delay) and UpdateEvent (per-frame
		/// callback for a duration), then closed with EndBuild; God later starts a script through
		/// BeginEndgame.
		/// </summary>
		public void SetScripts() {
			bigBang = new Script(true);
				// Pins the camera 320 units right of Start_Position at zoom .6; later steps and
				// every tick of BigBangObjectParticles reapply the same view so it cannot drift.
				bigBang.Event(delegate { world.Player.SetCamera(World.Start_Position + new Vector2(320f,0f), .6f);
										world.SetBackgroundAbsoluteFade(0f);
										world.Music.PlayTrack("music_bigbang", false);	} );
				bigBang.Wait(2f);
				
				bigBang.Event(delegate {
					//Create the big blue star grow effect.
					world.Particles.CutsceneParticles.NewParticle(world.Graphics.GetAnim("gameplay", 1),
						0, ParticleAnimationType.Copy, null, world.Camera.CameraCenter(), Vector2.Zero,
						0f, 20f, 3.2f, Color.White, Color.White, new Vector2(0f),
						new Vector2(7f), SpriteEffects.None); 
					world.Player.SetCamera(World.Start_Position + new Vector2(320f, 0f), .6f);	} );

				bigBang.Wait(3f);

				bigBang.Event(delegate {
					Vector2 bigBangSpot = world.Camera.CameraCenter();
					//Initiate the explosion in the center.
					for (int i=0; i<3000; ++i) {	
						// quadEaseIn squares the random roll, which skews amount toward 0. With
						// the usual t² curve, a roll of 0.5 gives 375, so that spark's vector lies
						// between 2625 and 3000, and most sparks end up near the outer 3000.
						float amount = 1500f * Ease.quadEaseIn( (float)Funk.R.NextDouble(), 0f, 1f, 1f );
						Vector2 randPos = Funk.RandVector(3000-amount, 3000);
						world.Particles.CutsceneSparkParticles.AddParticle(bigBangSpot, randPos, Color.White, 4f );
					}
					//And fade out the bkgd.
					world.SetBackgroundFadeIn(6f);	} );

				// Calls BigBangObjectParticles for 4 seconds with the script-local time, which is
				// why that method fades out between 3 and 4 seconds.
				bigBang.UpdateEvent(4f, BigBangObjectParticles);
				
				bigBang.Wait(.5f);

				bigBang.Event(BigBangOver);

			bigBang.EndBuild();
			
			//*******************************************************
			//BIG CRUNCH HERE
			//*******************************************************

			bigSuck = new Script(true);
				bigSuck.Event( delegate { world.SetBackgroundFadeOut(4f); 
										world.Music.PlayTrack("music_bigcrunch", false); } );
				// Gradual phase: for 3 seconds, particles stream inward and one body of each kind
				// is absorbed per triggered tick.
				bigSuck.UpdateEvent(3f, delegate(float elapsed, float time) {
					if (!world.frameRate60Trigger) { return; }

					// The cast to BlackHole further down depends on this check. If the player is
					// no longer a black hole, the crunch is cancelled and the background, stage
					// and ambient music are restored.
					if (!world.Player.isType(BodyType.BlackHole)) {
						world.SetBackgroundFadeIn(1f);
						bigSuck.Abort();
						world.God.GameStage = Solar2.GameStage.None;
						world.Music.PlayAmbient();
						return;
					}

					SpriteSheetRuntime.Anim blueParticle = world.Graphics.GetAnim("gameplay", 1);
					//Create some big particles
					for (int i = 0; i < 5; i++) {
						// pos is an offset from the player to a point beyond the screen edge.
						// Velocity pos * -speed over a lifetime of 1/speed covers exactly -pos, so
						// each particle ends on the player, which is passed as its parent; for
						// example, speed 2 gives a half-second flight.
						Vector2 pos = world.Camera.BeyondScreen(world.Player.Control.Position, Funk.RandAngle(), 100f) - world.Player.Control.Position;
						float speed = Funk.RandFloat(0.8f, 2f);
						Vector2 moveSpeed = pos * -speed;
						world.Particles.CutsceneParticles.NewSimpleParticle(blueParticle, world.Player.Control,
							pos,
							moveSpeed,
							4f, 1f / speed, Color.White, 1f, 0f,
							6f, 2f, SpriteEffects.None);
					}

					BlackHole thePlayer = world.Player.Control as BlackHole;

					if (world.allPlanets.Count > 0) {
						thePlayer.Absorb(world.allPlanets[0]);
					}

					if (world.allStars.Count > 0) {
						thePlayer.Absorb(world.allStars[0]);
					}

					if (world.allAsteroids.Count > 0) {
					 	thePlayer.Absorb(world.allAsteroids[0]);
					}

					if (world.allShips.Count > 0) {
						thePlayer.AbsorbShip(world.allShips[0]);
					}

				});

				bigSuck.Wait(2f);
				// Final sweep after the 2-second wait; it repeats the black-hole check because
				// control may have changed during the wait.
				bigSuck.Event(delegate {
					if (!world.Player.isType(BodyType.BlackHole)) {
						world.SetBackgroundFadeIn(1f);
						bigSuck.Abort();
						world.God.GameStage = Solar2.GameStage.None;
						world.Music.PlayAmbient();
						return;
					}
					
					BlackHole thePlayer = world.Player.Control as BlackHole;
					// Counting down keeps these loops valid if absorbing a body removes it from
					// its list.
					for (int i = world.allPlanets.Count - 1; i >= 0; --i) {
						thePlayer.Absorb( world.allPlanets[i] );
					}
					for (int i = world.allStars.Count - 1; i >= 0; --i) {
						thePlayer.Absorb( world.allStars[i] );
					}
					for (int i = world.allAsteroids.Count - 1; i >= 0; --i) {
						thePlayer.Absorb( world.allAsteroids[i] );
					}
					for (int i = world.blackHoles.objects.Count - 1; i >= 0; --i) {
						thePlayer.Absorb(world.blackHoles.objects[i]);
					}
					for (int i = world.allShips.Count - 1; i >= 0; --i) {
						thePlayer.AbsorbShip(world.allShips[i]);
					}

					// Leaves the player with no body, so God.Update skips stage logic and clears
					// the black-hole indicators until the big bang respawns the player.
					world.Player.SetControl(null);
					
				});
				
				bigSuck.Wait(2f);
				// At this point GameStage is BigCrunch, so BeginEndgame's duplicate check passes
				// for BigBang.
				bigSuck.Event(delegate {world.God.BeginEndgame(GameStage.BigBang);} );
			
			bigSuck.EndBuild();
		}

		public void Update(float elapsed) {
			bigBang.Update(elapsed);
			bigSuck.Update(elapsed);
		}

		/// <summary>
		/// scriptTime runs from 0 to 4, matching the UpdateEvent length.
		/// </summary>
		public void BigBangObjectParticles(float elapsed, float scriptTime) {
			if (!world.frameRate60Trigger) return;

			Vector2 bigBangSpot = world.Camera.CameraCenter();
			int amount = 80;
			//Increment the big bang explosion.
			if (scriptTime > 3f) {
				float amountTime = (scriptTime - 3f) / 1f;
				amount = 80 - (int)(amountTime * 80f);
			}
			Color newColor = Color.White;
			//Fade into white for big bang.
			if (scriptTime > 3f) {
				float fadeAmount = (scriptTime - 3f) / 1f;
				newColor = Color.White * (1f - fadeAmount);
			}

			for (int i = 0; i < amount; i++) {
				Vector2 randPos = Funk.RandVector(0f, 2600f);
				world.Particles.CutsceneSparkParticles.AddParticle(bigBangSpot, randPos, newColor, 4f);
			}

			//And screw it, start making stars.
			if (scriptTime > 0.2f && scriptTime < 3.5f && Funk.RandFloat() < 0.4f) {
				StarColorType colorType = StarColorType.None;
				//So screw it, creat some random colored stars.
				switch (Funk.R.Next(3)) {
					case 0: colorType = StarColorType.Blue; break;
					case 1: colorType = StarColorType.Blue; break;
					case 2: colorType = StarColorType.Yellow; break;
				}
				MakeStar(colorType, bigBangSpot, Funk.RandFloat(0.3f, 0.9f));
			}

			world.Player.SetCamera(World.Start_Position + new Vector2(320f, 0f), .6f);


		}

		/// <summary>
		/// Fakes a flying star from one glow particle plus 12 layered sprites, all sharing one
		/// velocity and lifetime. Dividing the random vector by time makes short-lived stars
		/// faster, so each covers roughly the same distance.
		/// </summary>
		public void MakeStar(StarColorType starType, Vector2 startPosition, float time) {
			SpriteSheetRuntime.SpriteSheet sheet = world.Graphics.GetSheetOnName("gameplay");
			Vector2 moveSpeed = Funk.RandVector(1300f) / time;
			float sizeMod = 0.35f;

			sizeMod = Funk.RandFloat(0.2f, 0.5f);
			SpriteSheetRuntime.Anim starAnim = sheet.GetAnim( 70 );
			
			// The glow is the type's glow colour moved 30% toward white, then scaled to 80%.
			Color glowColor = Color.Lerp(Star.GlowColorOnType(starType), Color.White, 0.3f) * 0.8f;
			world.Particles.StarAbsorbParticles.NewSimpleParticle(starAnim, null, 
				startPosition, moveSpeed, 0f, time, glowColor, 1f, 1f,
				(sizeMod * 0.1f) * 1.8f, sizeMod * 1.8f, SpriteEffects.None);
				
			for (int i=0; i<12; ++i) {
				// The layers blend from pure white (i = 0) toward the star colour. The last layer
				// is 11/12 of the way, so full star colour is never reached.
				float percent = ((float)i) / 12f;
				Color seperate = Color.Lerp( Color.White, Star.StarColorOnType(starType), percent );
				world.Particles.StarAbsorbParticles.NewSimpleParticle(sheet.GetAnim( 69 ), null, startPosition,
					moveSpeed, Funk.RandAngle(), time, seperate, 1f, 1f, sizeMod * .1f, sizeMod, SpriteEffects.None); 
			}
		}

		/// <summary>
		/// Ends the big bang by recording the asteroid as played and respawning the player as one.
		/// With GameStage set to None, the next God.Update sees an asteroid and seeds the Asteroid
		/// stage.
		/// </summary>
		public void BigBangOver() {
			if (!Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Asteroid)) {
				Main.CurrentSaveGame.bodiesPlayedAs.Add(BodyType.Asteroid);
			}

			world.Player.ManualRespawnPlayer(BasicPlayerRespawn.Asteroid);
			world.God.GameStage = GameStage.None;
			world.WorldObjectives.BeginSpeedCycle();
		

			//New asteroid field.
			for (int i=0; i<30; ++i) {
				// Thirty asteroids placed outside the visible screen in random directions from the
				// camera centre, each with a random drift of 10 to 30.
				Vector2 position = world.Camera.BeyondScreen(world.Camera.CameraCenter(), Funk.RandAngle(),
					Funk.RandFloat(2*100, 17*100));
				Asteroid rock = Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.Normal);
				rock.velocity = Funk.RandVector(10f, 30f);
			}

			//Clear ram.
			System.GC.Collect();
			
			//Move missions ahead.
			if (!MissionData.IsCompleted("m_introCutscene")) {
				MissionData.SetCompleted("m_introCutscene", true, false);
			}
			else if (!Main.CurrentSaveGame.godModeUnlocked && !Main.CurrentSaveGame.godModeUnlockedWithCheats) {
				world.God.Missions.AddTimedMessageToQueue(0, 3, 
					Strung.Get("missions_bigcrunch"), 16f);
			}
			
		}
	}
}
