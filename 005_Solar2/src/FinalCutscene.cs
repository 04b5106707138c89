/*
 * Plays the final cutscene. A Flash-style animation covers the screen while a script quietly
 * builds a new star system with a living planet, then the camera zooms onto that planet and
 * control passes to its star. The constructor loads the animation and the sprite sheets it uses,
 * then builds the script. Play resets both and starts the music. Update advances the script and
 * the animation and releases the script's Hold once the animation has finished. The last step
 * unlocks god mode according to story progress and the save's cheat flags.
 */
using System;
using Microsoft.Xna.Framework;
using Power;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using PowerRuntime;
using SpriteSheetRuntime;

namespace Solar2 {
	public class FinalCutscene : IDrawableObject {
		World world;
		bool isPlaying;

		public Script cutsceneScript;
		public FlashAnimation animation;
		Planet newPlanet;
		Body newStar;

		/// <summary>
		/// The zoom-in starts at 700 and eases to 0.65, the zoom the player is then given.
		/// </summary>
		private const float startZoomValue = 700f;
		float zoomValue;
		bool showAnimation = true;

		public FinalCutscene(World world, ContentManager content) {
			this.world = world;
			animation = new FlashAnimation(FlashAnimationContent.LoadFromXML("Cutscenes/cutscene_animation.xml"), 60);


			// The sheets are added to world.Graphics before InitializeGraphics, so the animation
			// can resolve its sprites from there.
			string[] sheetsNeeded = animation.GetSheetsUsed();
			for (int i=0; i<sheetsNeeded.Length; ++i) {
				world.Graphics.AddSheet(content.Load<SpriteSheet>("Cutscenes/" + sheetsNeeded[i]));
			}
			animation.InitializeGraphics(world.Graphics);
			
			SetScripts();
		}

		public void SetScripts() {
			cutsceneScript = new Script(true);

				//Eh, using the animation to handle the timing of this scene.
				cutsceneScript.Wait(5f);

				cutsceneScript.Event(delegate {
					world.Player.SetControl(null);
					world.DespawnAllOffscreen(-10000f);
					world.God.Missions.ClearAllMissionIndicators();

					if (world.LeftInterface.InterfaceVisible) {
						world.LeftInterface.Toggle();
					}

					world.Player.SetCamera(World.Start_Position + new Vector2(10000f, 10000f), .4f);
					world.SetBackgroundAbsoluteFade(0f);

					float distance;
					// distance comes out of the star creation and is passed by ref to each planet
					// call, so each call can move it on.
					newStar = world.God.Create.createCustomStar(World.Start_Position, 1, Create.RandLargeStarMass, out distance);

					for (int i=0; i<2; ++i) {
						world.God.Create.createCustomPlanet(newStar, ref distance, Create.RandSmallPlanetMass, Create.EmptyLife, 0);
					}

					// The third of five planets is the large one with evolving life, and it is the
					// one the camera later targets.
					newPlanet = world.God.Create.createCustomPlanet(newStar, ref distance, Create.RandLargePlanetMass, Create.EvolvingLife, 1);

					for (int i = 0; i < 2; ++i) {
						world.God.Create.createCustomPlanet(newStar, ref distance, Create.RandSmallPlanetMass, Create.EmptyLife, 0);
					}

					//Make a nice nest egg for the planet.
					Create.EvolvingLife.Invoke( ref Create.TempLifeValues );
					Create.TempLifeValues.evolutionTime = 25f;
					Create.TempLifeValues.phase = 0;
					newPlanet.life.SetLife( ref Create.TempLifeValues );

					newPlanet.life.queue.Clear();
					// The very long build time keeps this turret pending until the post-animation
					// event replaces it with an 8-second one.
					newPlanet.life.AddToQueue(100000f, LifeBuildType.Turret);

					world.Player.SetCamera(World.Start_Position, .4f);
				});


				// Holds the script here until Update sees the animation finish and calls
				// SkipElement.
				cutsceneScript.Hold();

				cutsceneScript.Event(delegate {
					world.SetBackgroundAbsoluteFade(1f);
					newPlanet.life.queue.Clear();
					newPlanet.life.queueTime = 0f;
					newPlanet.life.AddToQueue(8f, LifeBuildType.Turret);
					newPlanet.life.FillTurretSlots();
					newPlanet.life.FillShipSlots();
					world.Camera.SetCamera(newPlanet.position, startZoomValue);
					// Draw checks this flag, so the animation stops drawing as the world is
					// revealed at zoom 700.
					showAnimation = false;
					System.GC.Collect();
				});
				
				cutsceneScript.UpdateEvent(1f, delegate(float elapsed, float time) {
					// Eases from 700 to 0.65 over one second; quadEaseOut makes most of the zoom
					// happen early.
					zoomValue = MathHelper.Lerp(startZoomValue, 0.65f, Ease.quadEaseOut(time / 1f, 0f, 1f, 1f));
					world.Camera.SetCamera(newPlanet.position, zoomValue);
				});
				
				cutsceneScript.Event(delegate {
					world.Player.SetCamera(newPlanet.position, .65f);
					// Control goes to the star, not the planet. GameStage None lets God.Update
					// choose a star stage on the next tick.
					world.Player.SetControl(newStar);
					newPlanet = null; newStar = null;
					world.God.GameStage = GameStage.None;
					isPlaying = false;

					// With neither flag set, finishing all story missions sets both flags, and
					// otherwise only the cheat flag is set. Either way the second message follows,
					// and the game is saved in the full version.
					if (!Main.CurrentSaveGame.godModeUnlocked && !Main.CurrentSaveGame.godModeUnlockedWithCheats) {
						if (MissionTrees.StoryAllMissionsComplete(false)) {
							Main.CurrentSaveGame.godModeUnlocked = true;
							Main.CurrentSaveGame.godModeUnlockedWithCheats = true;
							world.God.Missions.AddTimedMessageToQueue(0, -1,
								Strung.Get("missions_godmodeunlocked_1_1"), 8f);
							world.WorldObjectives.TryTripObjective("o_iDontSuck");
						}
						else {
							Main.CurrentSaveGame.godModeUnlockedWithCheats = true;
							world.God.Missions.AddTimedMessageToQueue(0, -1,
									Strung.Get("missions_godmodeunlocked_1_2"), 12f);
						}

						world.God.Missions.AddTimedMessageToQueue(0, -1, 
							Strung.Get("missions_godmodeunlocked_2"), 20f);

						if (Main.IsFullVersion) {
							world.epsilon.SaveGame(false);
						}
					}
					//Enabling godmode kills cheats.. check if it's due.
					else if (Main.CurrentSaveGame.godModeUnlockedWithCheats && !Main.CurrentSaveGame.godModeUnlocked) {
						if (MissionTrees.StoryAllMissionsComplete(false)) {
							Main.CurrentSaveGame.godModeUnlocked = true;
							Main.CurrentSaveGame.godModeUnlockedWithCheats = true;
							world.WorldObjectives.TryTripObjective("o_iDontSuck");
							world.God.Missions.AddTimedMessageToQueue(0, -1,
								Strung.Get("missions_godmodeunlocked_cheatbeaten"), 8f);

							if (Main.IsFullVersion) {
								world.epsilon.SaveGame(false);
							}
						}
						else {
						world.God.Missions.AddTimedMessageToQueue(0, -1, 
								Strung.Get("missions_godmodeunlocked_cheat"), 12f);
						}
					}

					world.WorldObjectives.TryTripObjective("o_entity");
				});
			cutsceneScript.EndBuild();
		}

		/// <summary>
		/// Resets the animation and sets showAnimation so the overlay draws again.
		/// </summary>
		public void Play() {
			newPlanet = null;
			showAnimation = true;
			animation.Reset();
			cutsceneScript.Start();
			isPlaying = true;
			world.Music.PlayTrack("music_finalcutscene", false);
		}

		public void Update(float elapsed) {
			if (!isPlaying) return;

			cutsceneScript.Update(elapsed);

			animation.Update(elapsed);
			// This is the only place that releases the script's Hold.
			if (animation.AnimationFinished && cutsceneScript.IsHolding()) {
				cutsceneScript.SkipElement();
			}
		}

		public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet) {
			// Draws only while playing and before the reveal, using the screen matrix at the
			// camera's zoom factor.
			if (!isPlaying || !showAnimation) { return; }

			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, 
				null, null, null, null, (world.epsilon.Main as Main).GetScreenMatrix(WorldCamera.ZoomFactor));
			//Start the video (cutscene) portion.
			animation.Draw(spriteBatch, spriteSheet);
			spriteBatch.End();
		}

	}
}
