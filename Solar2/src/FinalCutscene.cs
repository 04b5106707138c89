/*
 * Plays the closing sequence. A frame animation is drawn over the screen while a script, hidden
 * from view, builds a new star with five planets. Once the animation ends, the camera zooms from
 * 700 to .65 onto the living planet, the new star is handed to the player, and the god-mode unlock
 * flags are updated. Play resets state and starts both the script and the animation. Update
 * advances them and releases the script's Hold when the animation finishes. Draw shows the
 * animation only while both isPlaying and showAnimation are set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using PowerRuntime;
using Power;

namespace Solar2
{
    public class FinalCutscene : IDrawableObject
    {
        World world;

        public Script cutsceneScript;
        public FlashAnimation animation;

        const float startZoomValue = 700;
        /// <summary>
        /// Current zoom during the one-second zoom-in step.
        /// </summary>
        float zoomValue = 0;

        /// <summary>
        /// Gates both Update and Draw; set by Play and cleared by the script's last event.
        /// </summary>
        bool isPlaying = false;


        /// <summary>
        /// Created by the first script event and read by later steps; cleared again at the end.
        /// </summary>
        Planet newPlanet = null;
        Body newStar = null;

        /// <summary>
        /// Cleared when the script passes its Hold, so the overlay stops drawing as the new system
        /// is revealed.
        /// </summary>
        bool showAnimation = true;


        public FinalCutscene(World world, ContentManager content)
        {
            this.world = world;            

            // Every sheet the animation references is loaded and registered before
            // InitializeGraphics, so the animation can resolve its graphics.
            animation = new FlashAnimation(FlashAnimationContent.LoadFromXML(content.RootDirectory, "Cutscenes/cutscene_animation.xml"), 60);

            string[] sheetsUsed = animation.GetSheetsUsed();
            for (int i = 0; i < sheetsUsed.Length; i++)
            {
                world.Graphics.AddSheet(content.Load<SpriteSheet>("Cutscenes/"+sheetsUsed[i]));
            }
            animation.InitializeGraphics(world.Graphics);

            // The script is built once here; each Play restarts the same script.
            SetScripts();
        }

        public void SetScripts()
        {
            cutsceneScript = new Script(true);
            // Five seconds of the animation run before the hidden system is built.
            cutsceneScript.Wait(5);

            cutsceneScript.Event(delegate
            {
                world.Player.SetControl(null);
                world.DespawnAllOffscreen(-10000);
                world.God.Missions.ClearAllMissionIndicators();
                if (world.LeftInterface.InterfaceVisible)
                    world.LeftInterface.Toggle();

                // The camera is moved far off while bodies are created, then set back onto the
                // start position.
                world.Player.SetCamera(World.Start_Position + new Vector2(10000, 10000), .4f);
                world.SetBackgroundAbsoluteFade(0);

                float mass;
                // mass is the budget returned for the star and passed by ref to each planet, so
                // each creation can update it for the next. Two small empty planets, one large
                // evolving planet at index 1, then two more small ones.
                newStar = world.God.Create.createCustomStar(World.Start_Position, 1, Create.RandLargeStarMass, out mass);
                for (int i = 0; i < 2; i++)
                    world.God.Create.createCustomPlanet(newStar, ref mass, Create.RandSmallPlanetMass, Create.EmptyLife, 0);
                newPlanet = world.God.Create.createCustomPlanet(newStar, ref mass, Create.RandLargePlanetMass, Create.EvolvingLife, 1);
                for (int i = 0; i < 2; i++)
                    world.God.Create.createCustomPlanet(newStar, ref mass, Create.RandSmallPlanetMass, Create.EmptyLife, 0);

                // The large planet's life is reset to evolving values with evolutionTime 25 and
                // phase 0. Its build queue is replaced by a single turret entry with 100000.
                Create.EvolvingLife(ref Create.TempLifeValues);
                Create.TempLifeValues.evolutionTime = 25;
                Create.TempLifeValues.phase = 0;
                newPlanet.life.SetLife(ref Create.TempLifeValues);
                newPlanet.life.queue.Clear();
                newPlanet.life.AddToQueue(100000, LifeBuildType.Turret);

                world.Player.SetCamera(World.Start_Position, .4f);
            });

            // The script waits here until Update calls SkipElement after the animation finishes.
            cutsceneScript.Hold();

            cutsceneScript.Event(delegate
            {
                world.SetBackgroundAbsoluteFade(1);
                // The turret entry is set to 8 and all turret and ship slots are filled, so the
                // planet appears populated when revealed.
                newPlanet.life.queue.Clear();
                newPlanet.life.queueTime = 0;
                newPlanet.life.AddToQueue(8, LifeBuildType.Turret);
                newPlanet.life.FillTurretSlots();
                newPlanet.life.FillShipSlots();
                world.Camera.SetCamera(newPlanet.position, startZoomValue);
                showAnimation = false;

                GC.Collect();
            });


            cutsceneScript.UpdateEvent(1, delegate(float elapsed, float time)
            {
                // Over one second the zoom eases out from 700 to .65: time 0 gives 700 and time 1
                // gives .65.
                zoomValue = MathHelper.Lerp(startZoomValue, .65f, Ease.quadEaseOut(time/1, 0, 1, 1));
                world.Camera.SetCamera(newPlanet.position, zoomValue);
            });


            cutsceneScript.Event(delegate {
                world.Player.SetCamera(newPlanet.position, .65f);
                world.Player.SetControl(newStar);
                newPlanet = null;
                newStar = null;
                world.God.GameStage = GameStage.None;
                isPlaying = false;

                // Neither flag set: if all story missions are complete, both flags turn on and the
                // objective trips; otherwise only the cheat flag is set. A cheat-only unlock is
                // upgraded once the story is complete. The full version saves after a change to
                // the unlock flags.
                if (!Main.CurrentSaveGame.godModeUnlocked && !Main.CurrentSaveGame.godModeUnlockedWithCheats)
                {
                    if (MissionTrees.StoryAllMissionsComplete(false))
                    {
                        Main.CurrentSaveGame.godModeUnlocked = true;
                        Main.CurrentSaveGame.godModeUnlockedWithCheats = true;
                        world.God.Missions.AddTimedMessageToQueue(0, -1, Strung.Get("missions_godmodeunlocked_1_1"), 8, null);
                        world.WorldObjectives.TryTripObjective("o_iDontSuck");
                    }
                    else
                    {
                        Main.CurrentSaveGame.godModeUnlockedWithCheats = true;
                        world.God.Missions.AddTimedMessageToQueue(0, -1, Strung.Get("missions_godmodeunlocked_1_2"), 12, null);
                    }
                    world.God.Missions.AddTimedMessageToQueue(0, -1, Strung.Get("missions_godmodeunlocked_2"), 20, null);
                    if(Main.IsFullVersion)
                        world.epsilon.SaveGame(false);
                }
                else if (Main.CurrentSaveGame.godModeUnlockedWithCheats && !Main.CurrentSaveGame.godModeUnlocked)
                {
                    if (MissionTrees.StoryAllMissionsComplete(false))
                    {
                        Main.CurrentSaveGame.godModeUnlocked = true;
                        Main.CurrentSaveGame.godModeUnlockedWithCheats = true;
                        world.WorldObjectives.TryTripObjective("o_iDontSuck");
                        world.God.Missions.AddTimedMessageToQueue(0, -1, Strung.Get("missions_godmodeunlocked_cheatbeaten"), 8, null);

                        if (Main.IsFullVersion)
                            world.epsilon.SaveGame(false);
                    }
                    else
                    {
                        world.God.Missions.AddTimedMessageToQueue(0, -1, Strung.Get("missions_godmodeunlocked_cheat"), 12, null);
                    }
                }

                // Tripped on every run of the cutscene, whatever the unlock state.
                world.WorldObjectives.TryTripObjective("o_entity");

            });
            cutsceneScript.EndBuild();
        }

        /// <summary>
        /// Clears state from any earlier run before starting; the animation restarts from its
        /// beginning.
        /// </summary>
        public void Play()
        {
            newPlanet = null;
            showAnimation = true;
            animation.Reset();
            cutsceneScript.Start();
            isPlaying = true;
            world.Music.PlayTrack("music_finalcutscene", false);
        }

        public void Update(float elapsed)
        {
            if (!isPlaying) return;
            cutsceneScript.Update(elapsed);

            animation.Update(elapsed);
            // The hold is released only when both the animation has ended and the script is
            // actually waiting.
            if (animation.AnimationFinished && cutsceneScript.IsHolding())
            {
                cutsceneScript.SkipElement();
                

            }
            
        }


        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (!isPlaying) return;
            if (!showAnimation) return;
            // Uses its own Begin/End with the screen matrix, so the animation is drawn in screen
            // space over the world.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ((Main)world.epsilon.Main).GetScreenMatrix(WorldCamera.ZoomFactor));

            animation.Draw(spriteBatch, spriteSheet);

            spriteBatch.End();
        }
    }
}
