/*
 * Drives an on-screen panel that describes one selected body, the monitor. The monitor is either
 * the player's controlled body or a body orbiting it. Update re-checks the monitor through
 * DefaultMonitor, IsLegitMonitor and SetLegitMonitor, then pushes its mass, stage progress,
 * shield, evolution and experience into eased values and progress bars. Draw reads those eased
 * values to render a targeter sprite in world space and the panel in screen space. Toggle, Cycle
 * and CyclePlanets change visibility and selection, and the shared transition value both slides
 * the panel in and fades its text. The constructor builds one icon asteroid for each special
 * asteroid type from a pool, so counts and icons can be drawn for whichever body is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// Represent the left interface of a body motherfucker
    /// </summary>
    public class LeftInterface : IDrawableObject
    {
        /// <summary>
        /// Offset of the panel in screen pixels, added to the viewport's top-left corner in
        /// TransformMatrix. Static, so it is shared by every instance; SetViewport resets it to
        /// (20, 20).
        /// </summary>
        public static Vector2 InterfacePosition = new Vector2(100, 100);
        /// <summary>
        /// Uniform scale applied to the whole panel through TransformMatrix. SetViewport derives it
        /// from the viewport width.
        /// </summary>
        public static float InterfaceScale = 1.0f;
        public static readonly Vector2 BackgroundSize = new Vector2(400, 250);

        ///Texto
        TextBox systemTitleText, massText, massNumberText, progressText, shieldText, 
            evolutionText, XPText, killsText, killsNumberText, totalPlanetsText, totalPlanetsNumberText, specialAsteroidCountText;

        /// <summary>
        /// Mass shown as a number. Update sets it from monitor.mass each frame and Draw floors it,
        /// so the figure eases toward the true mass instead of jumping.
        /// </summary>
        DynamicEasedFloat monitorMass = new DynamicEasedFloat(5.0f);

        /// Body being displayed motherfucker
        World world;
        /// <summary>
        /// Body the panel describes, or null when the player controls nothing. Update keeps it to
        /// the controlled body or a body whose orbit's parent is the controlled body. SetMonitor
        /// can assign any body, and the next Update may replace that choice.
        /// </summary>
        Body monitor;

        ////Barrazas aaah
        ProgressBar progressBar = new ProgressBar(false, Color.White);
        /// <summary>
        /// The shield bar uses light sky blue; the other bars use white.
        /// </summary>
        ProgressBar shieldBar = new ProgressBar(false, Color.LightSkyBlue);
        ProgressBar evolutionBar = new ProgressBar(false, Color.White);
        ProgressBar XPBar = new ProgressBar(false, Color.White);
        /// <summary>
        /// Drives both the alpha and the scale of the targeter sprite drawn over the monitor.
        /// Setting AbsoluteValue to 1 and then Value to 0 is the pattern this class uses to restart
        /// that flash.
        /// </summary>
        EasedFloat targeterAlpha = new EasedFloat(4.0f, Ease.quintEaseIn);

        public bool InterfaceVisible { get { return isVisible; } }
        /// <summary>
        /// Panel show factor: 0 when hidden and 1 when shown. TransformMatrix multiplies the X
        /// slide by it, and Draw passes it as the alpha of texts and bars.
        /// </summary>
        EasedFloat transition = new EasedFloat(0.2f, Ease.quadEaseOut);
        /// <summary>
        /// Flips at once in Toggle while transition eases behind it. Draw uses it to gate the icon
        /// and asteroid counts, and Update uses it to gate the icon asteroid and particle updates.
        /// </summary>
        bool isVisible;

        /// <summary>
        /// Builds every text box at a fixed panel-local position and starts with the panel and
        /// targeter at zero. It also builds one display asteroid per special type. world must
        /// already expose its fonts, graphics and Player, because all three are read here.
        /// </summary>
        public LeftInterface(World world)
        {
            this.world = world;

            SpriteFont font_10 = world.epsilon.Main.FontsContent["venus_10_1"];
            Vector2 font_10_scale = Vector2.One;

            SpriteFont font_12 = world.epsilon.Main.FontsContent["venus_12"];
            // Horizontal squeeze used by most labels. Multiplying it by font_10_scale, which is
            // one, still gives (0.8, 1).
            Vector2 font_12_scale = new Vector2(0.8f, 1);

            Color info_color = new Color(200, 200, 200);

            ///Title of the system
            systemTitleText = new TextBox(font_12, null, Vector2.One)
            {
                Position = new Vector2(30, 15),
            };

            // Text boxes created with null text are filled each frame in Draw through their
            // TextBuilder.
            massNumberText = new TextBox(font_12, null, Vector2.One)
            {
                Position = new Vector2(150, 67),
            };
            massText = new TextBox(font_10, Strung.Get("interface_mass"), font_12_scale * font_10_scale)
            {
                Position = new Vector2(150, 50),
                Color = info_color
            };


            // Sits 30 units above the shield label. Draw rebuilds its text as the "to" string
            // followed by the next stage's title.
            progressText = new TextBox(font_10, null, font_12_scale * font_10_scale)
            {
                Position = new Vector2(150, 123 - 30),
                Color = info_color
            };

            shieldText = new TextBox(font_10, Strung.Get("interface_shield"), font_12_scale * font_10_scale)
            {
                Position = new Vector2(150, 123),
                Color = info_color
            };

            // evolutionText, XPText and totalPlanetsText share row 172. Draw shows at most one of
            // them: evolution or XP only for planets of mass 80 or more, depending on life phase,
            // and total planets only for stars.
            evolutionText = new TextBox(font_10, Strung.Get("interface_evolution"), font_12_scale * font_10_scale)
            {
                Position = new Vector2(20, 172),
                Color = info_color
            };

            XPText = new TextBox(font_10, Strung.Get("interface_xp"), font_12_scale * font_10_scale)
            {
                Position = new Vector2(20, 172),
                Color = info_color
            };

            killsText = new TextBox(font_10, Strung.Get("interface_kills"), font_12_scale * font_10_scale)
            {
                Position = new Vector2(20, 172 + 20),
                Color = info_color
            };

            // Number texts use the larger font and sit one unit off their labels' rows, 191
            // against 192 and 171 against 172.
            killsNumberText = new TextBox(font_12, null, font_12_scale)
            {
                Position = new Vector2(140, 172 + 19),
                Color = Color.White
            };

            totalPlanetsText = new TextBox(font_10, Strung.Get("interface_planets"), font_12_scale * font_10_scale)
            {
                Position = new Vector2(20, 172),
                Color = info_color
            };

            totalPlanetsNumberText = new TextBox(font_12, null, font_12_scale)
            {
                Position = new Vector2(140, 172 - 1),
                Color = Color.White
            };

            // Created right-aligned, but DrawSpecialAsteroids switches it to left alignment and
            // moves it for each type it draws.
            specialAsteroidCountText = new TextBox(font_10, null, font_12_scale * font_10_scale, 0, TextBoxAlign.Right)
            {
                Position = Vector2.Zero,
                Color = Color.White
            };

            // Start fully hidden. With transition at 0, TransformMatrix puts the panel X at -50
            // and every text draws at zero alpha until Toggle runs.
            transition.AbsoluteValue = 0;
            transition.Value = 0;
            targeterAlpha.AbsoluteValue = 0;
            targeterAlpha.Value = 0;

            // Maps each special asteroid type to the body used to draw its icon. Key equality
            // comes from AsteroidComparer; 20 is only the initial capacity.
            specialAsteroids = new Dictionary<AsteroidType, Body>(20, AsteroidComparer.Instance);

            // The pool gets one asteroid for each special type, so each NewAsteroid call in the
            // next loop has a pooled asteroid to take.
            Asteroid[] asteroids_to_pool = new Asteroid[SpecialAsteroidContainer.AllSpecialAsteroids.Count];

            for (int i = 0; i < asteroids_to_pool.Length; i++)
            {
                asteroids_to_pool[i] = new Asteroid(null, world.Graphics, specialAsteroidPool);
            }

            specialAsteroidPool.FillPool(asteroids_to_pool);

            for (int i = 0; i < SpecialAsteroidContainer.AllSpecialAsteroids.Count; i++)
            {
                Asteroid asteroid = Asteroid.NewAsteroid(specialAsteroidPool, Vector2.Zero, SpecialAsteroidContainer.AllSpecialAsteroids[i]);
                asteroid.missionObject = true;
                // Dictionary.Add throws on a duplicate key, so AllSpecialAsteroids must list each
                // type only once under AsteroidComparer.
                specialAsteroids.Add(SpecialAsteroidContainer.AllSpecialAsteroids[i], asteroid);
            }

            // Collects the particles the icon asteroids emit during Update. It is advanced only
            // while the panel is visible.
            BodyExtraParticles = new ParticleCPUSystem(100);

        }
        /// <summary>
        /// Resets the static placement for a new viewport. The scale is 0.9 times the width
        /// relative to 1280 pixels; for example, a width of 1920 gives 1920 / 1280 * 0.9 = 1.35.
        /// </summary>
        public static void SetViewport(Viewport viewport)
        {
            InterfacePosition.X = 20;
            InterfacePosition.Y = 20;
            InterfaceScale = (viewport.Width / 1280.0f) * 0.9f;
        }
        /// <summary>
        /// Flips visibility and restarts the transition from the opposite end. When showing, it
        /// also flashes the targeter if the player controls a star or multi-star with at least one
        /// moon orbit. The new state is written into the current save game.
        /// </summary>
        public void Toggle()
        {
            if (isVisible)
            {
                isVisible = false;
                transition.AbsoluteValue = 1;
                transition.Value = 0;
            }
            else
            {
                isVisible = true;
                transition.AbsoluteValue = 0;
                transition.Value = 1;

                // Control is checked for null before its type and moonOrbits are read.
                if (world.Player.Control != null)
                {
                    if (world.Player.isType(BodyType.Star) 
                        || world.Player.isType(BodyType.MultiStar))
                    {
                        if (world.Player.Control.moonOrbits.Count > 0)
                        {
                            targeterAlpha.AbsoluteValue = 1;
                            targeterAlpha.Value = 0;
                        }
                    }
                }
                
            }

            // These calls toggle rather than set, so indicators, bounding areas and missions stay
            // in step with the panel only if every visibility change goes through this method.
            world.Indicators.Toggle();
            world.BoundingAreas.Toggle();
            world.God.Missions.InterfaceToggled();

            Main.CurrentSaveGame.interfaceVisible = isVisible;
                
           

        }
        /// <summary>
        /// Steps the selection through the controlled system, first opening the panel if it is
        /// closed.
        /// </summary>
        public void Cycle(bool up)
        {
            if (!isVisible)
            {
                Toggle();
            }

            CycleSystem(up, false);
        }
        /// <summary>
        /// Same as Cycle, but skips bodies that are not planets whenever the controlled body has at
        /// least one planet in orbit.
        /// </summary>
        public void CyclePlanets(bool up)
        {
            if (!isVisible)
            {
                Toggle();
            }

            CycleSystem(up, true);
        }


        /// <summary>
        /// Moves monitor one step up or down. A controlled star forms a ring of its moons plus
        /// itself: with moons A, B and C, stepping up from the star gives A, then B, then C, then
        /// the star again. Only multi-stars reach the other branch, because DefaultMonitor returns
        /// early for every other type; they wrap among their moons and never select the controlled
        /// body. With onlyPlanets, the steps repeat until a planet is selected, so a star itself is
        /// also passed over.
        /// </summary>
        public void CycleSystem(bool up, bool onlyPlanets)
        {
            // No control, an asteroid, a planet, a black hole or a moonless star pins the monitor,
            // leaving nothing to cycle.
            if (DefaultMonitor())
            {
                return;
            }

            // Repairs a monitor that no longer belongs to the controlled system before its orbit
            // index is looked up.
            if (!IsLegitMonitor())
            {
                SetLegitMonitor();
            }

            do
            {
                if (monitor == world.Player.Control)
                {
                    if (up)
                    {
                        monitor = world.Player.Control.moonOrbits[0].moon;
                    }
                    else
                    {
                        monitor = world.Player.Control.moonOrbits[world.Player.Control.moonOrbits.Count - 1].moon;
                    }
                    
                }
                else
                {

                    // Position of the monitor's orbit in the controlled body's list. If the orbit
                    // is not found, IndexOf gives -1: an up step then selects index 0, and a down
                    // step goes to the star or wraps to the last moon.
                    int current_monitor_index = world.Player.Control.moonOrbits.IndexOf(monitor.ownOrbit);

                    if (world.Player.Control.bodyType == BodyType.Star)
                    {
                        if (up)
                        {
                            if (current_monitor_index + 1 >= world.Player.Control.moonOrbits.Count)
                            {
                                monitor = world.Player.Control;
                            }
                            else
                            {
                                monitor = world.Player.Control.moonOrbits[current_monitor_index + 1].moon;
                            }
                            
                        }
                        else
                        {
                            if (current_monitor_index - 1 < 0)
                            {
                                monitor = world.Player.Control;
                            }
                            else
                            {
                                monitor = world.Player.Control.moonOrbits[current_monitor_index - 1].moon;
                            }
                            
                        }


                    }
                    else
                    {
                        if (up)
                        {
                            if (current_monitor_index + 1 >= world.Player.Control.moonOrbits.Count)
                            {
                                monitor = world.Player.Control.moonOrbits[0].moon;
                            }
                            else
                            {
                                monitor = world.Player.Control.moonOrbits[current_monitor_index + 1].moon;
                            }
                        }
                        //no star, down
                        else
                        {
                            if (current_monitor_index - 1 < 0)
                            {
                                monitor = world.Player.Control.moonOrbits[world.Player.Control.moonOrbits.Count - 1].moon;
                            }
                            else
                            {
                                monitor = world.Player.Control.moonOrbits[current_monitor_index - 1].moon;
                            }
                        }
                    }
                }  
            }
            while (onlyPlanets && world.Player.Control.PlanetsInOrbit() > 0 && monitor.bodyType != BodyType.Planet);

            // Every completed step restarts the targeter flash on the newly selected body.
            targeterAlpha.AbsoluteValue = 1;
            targeterAlpha.Value = 0;



           
        }

        /// <summary>
        /// Asks the parent of the selected orbiting body to absorb it. Nothing happens when there
        /// is no selection, when the selection is the player's own control body, or when the
        /// selection has no orbit.
        /// </summary>
        public void AbsorbSelected()
        {
            if (monitor == null
                || world.Player.isControl(monitor))
            {
                return;
            }

            if (monitor.ownOrbit != null)
            {
                monitor.ownOrbit.parent.AbsorbSelected(monitor);
            }
        }

        /// <summary>
        /// Selects any body and restarts the targeter only when the selection actually changes, so
        /// repeated calls with the same body do not re-flash.
        /// </summary>
        public void SetMonitor(Body body)
        {
            if (monitor != body)
            {
                targeterAlpha.AbsoluteValue = 1;
                targeterAlpha.Value = 0;

                monitor = body;
            }
        }

        /// <summary>
        /// Runs once per frame. It re-derives the monitor, feeds its current values into the eased
        /// mass and the bars, and updates the icon asteroids and particles while visible. Every
        /// eased value is then advanced even while hidden, so the closing slide completes.
        /// </summary>
        public void Update(float elapsed)
        {

            // DefaultMonitor both tests and assigns: in the fixed cases it has already set
            // monitor. Otherwise the current choice is kept only if it is still legitimate.
            if (!DefaultMonitor())
            {
                if (world.Player.Control != null)
                {
                    if (!IsLegitMonitor())
                    {
                        SetLegitMonitor();
                    }
                }
            }

            if (monitor != null)
            {
                if (monitor.bodyType == BodyType.Planet)
                {
                    Planet p = (Planet)monitor;
                    // The evolution bar fills over 25 units of evolutionTime; for example, 10
                    // gives 0.4. UpdateProgress clamps anything above 25 to a full bar.
                    evolutionBar.UpdateProgress(p.life.evolutionTime / 25f);
                    // Experience as a fraction of MaxExperience, clamped to 0..1 inside
                    // UpdateProgress.
                    XPBar.UpdateProgress(p.life.xp.Experience / p.life.xp.MaxExperience);
                }

                monitorMass.Value = monitor.mass;

                progressBar.UpdateProgress(GetMonitorProgressRatio());

                // Once the eased mass is within 0.1 of the true mass it is snapped onto it, so the
                // floored figure settles on the exact value.
                if (Math.Abs(monitorMass.Value - monitorMass.AbsoluteValue) < 0.1f)
                {
                    monitorMass.AbsoluteValue = monitorMass.Value;
                }

                // The shield bar's target changes only while the shield is active, so it keeps its
                // last ratio otherwise.
                if (monitor.shield != null)
                {
                    if (monitor.shield.ShieldActive)
                    {
                        shieldBar.UpdateProgress(MathHelper.Clamp(monitor.shield.ShieldRatio, 0, 1));
                    }
                }
            }

            if (isVisible)
            {
                // Each pooled icon asteroid is updated and emits its particles into
                // BodyExtraParticles.
                for (int i = 0; i < specialAsteroidPool.objects.Count; i++)
                {
                    specialAsteroidPool.objects[i].Update(elapsed, BodyExtraParticles);
                }

                BodyExtraParticles.Update(elapsed);
            }

            monitorMass.Update(elapsed);
            progressBar.Update(elapsed);
            shieldBar.Update(elapsed);
            shieldBar.Update(elapsed);
            evolutionBar.Update(elapsed);
            XPBar.Update(elapsed);
            transition.Update(elapsed);
            targeterAlpha.Update(elapsed);
        }


        /// <summary>
        /// Returns true when the controlled body's type fixes the monitor, and sets it. That is the
        /// control itself for asteroids, planets, black holes and moonless stars, and null when
        /// nothing is controlled. Returns false for stars with moons and for multi-stars, leaving
        /// the choice to cycling and legitimacy checks. Any other type falls through to the throw.
        /// </summary>
        public bool DefaultMonitor()
        {
            if (world.Player.Control != null)
            {
                switch (world.Player.Control.bodyType)
                {
                    case BodyType.Asteroid:
                    case BodyType.Planet:
                    case BodyType.BlackHole:
                        {
                            monitor = world.Player.Control;
                            return true;
                        }
                    case BodyType.Star:
                        {
                            if (world.Player.Control.moonOrbits.Count == 0)
                            {
                                monitor = world.Player.Control;
                                return true;
                            }
                            return false;
                        }
                    case BodyType.MultiStar:
                        {
                            return false;
                        }
                }
            }
            else
            {
                monitor = null;
                return true;
            }

            throw new Exception("Cannot be here in default monitor");
        }

        /// <summary>
        /// Legitimate means not null and either the controlled body itself or a body whose own
        /// orbit's parent is the controlled body.
        /// </summary>
        public bool IsLegitMonitor()
        {
            if (monitor == null)
            {
                return false;
            }

            if (monitor == world.Player.Control)
            {
                return true;
            }

            if (monitor.ownOrbit == null)
            {
                return false;
            }
            if (monitor.ownOrbit.parent != world.Player.Control)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Falls back to the controlled body. For a multi-star it picks the first orbiting star
        /// instead, and monitor stays null if no moon is a star or nothing is controlled.
        /// </summary>
        public void SetLegitMonitor()
        {
            if (world.Player.Control == null)
            {
                monitor = null;
                return;
            }

            if (world.Player.Control.bodyType == BodyType.MultiStar)
            {
                monitor = null;
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Star)
                    {
                        monitor = world.Player.Control.moonOrbits[i].moon;
                        break;
                    }
                }

            }
            else
            {
                monitor = world.Player.Control;
            }
            

        }
        /// <summary>
        /// Maps mass onto the span from the current stage's threshold to the next one, using the
        /// same bands as GetTitleOnMass. A star of mass 1750 falls in 1500..2000 and gives (1750 -
        /// 1500) / 500 = 0.5. A planet of mass 50 gives (50 - 20) / 60 = 0.5. Results outside 0..1,
        /// such as a planet under 20, are left for the bar to clamp. Unlisted types keep to = mass
        /// and from = 0, which gives 1 for any non-zero mass.
        /// </summary>
        float GetMonitorProgressRatio()
        {
            float to = monitor.mass;
            float from = 0;

            switch (monitor.bodyType)
            {
                case BodyType.Asteroid:
                    {
                        to = 20;
                        from = 0;
                        break;
                    }
                case BodyType.Planet:
                    {
                        if (monitor.mass < 80)
                        {
                            to = 80;
                            from = 20;
                        }
                        else
                        {
                            to = 180;
                            from = 80;
                        }
                        break;
                    }
                case BodyType.Star:
                    {
                        if (monitor.mass < 1500)
                        {
                            to = 1500;
                            from = 1000;
                        }
                        else if(monitor.mass >= 1500 && monitor.mass < 2000)
                        {
                            to = 2000;
                            from = 1500;
                        }
                        else if(monitor.mass >= 2000 && monitor.mass < 3000)
                        {
                            to = 3000;
                            from = 2000;
                        }
                        else
                        {
                            to = 4000;
                            from = 3000;
                        }
                        break;
                    }
                case BodyType.BlackHole:
                    {
                        to = 1000000;
                        from = 100000;
                        break;
                    }
            }
            float ratio = (monitor.mass - from) / (to - from);

            return ratio;

        }
        
        /// <summary>
        /// Places the panel at the viewport's top-left corner plus InterfacePosition, scaled by
        /// InterfaceScale, with X slid by the transition as (X + 50) * t - 50. With a corner X of
        /// 20, t = 1 gives 20 and t = 0 gives -50.
        /// </summary>
        Matrix TransformMatrix()
        {
            float rx = -50;
            rx = 50;

            Vector2 corner;

            Viewport v = world.epsilon.Main.SpriteBatch.GraphicsDevice.Viewport;
            Rectangle b = v.Bounds;
            corner = new Vector2(b.Left, world.epsilon.Main.SpriteBatch.GraphicsDevice.Viewport.Bounds.Top);
            corner += InterfacePosition;

            return Matrix.Identity
                    * Matrix.CreateScale(InterfaceScale, InterfaceScale, 0)
                    * Matrix.CreateTranslation(new Vector3((corner.X + rx) * transition.Value - rx, corner.Y, 0));

        }
        /// <summary>
        /// Draws in separate SpriteBatch passes: the targeter under the camera matrix, the texts
        /// and bars under TransformMatrix, then the body icon and special asteroid counts, each in
        /// its own pass under the same matrix. Nothing is drawn while the game is paused.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (world.epsilon.isPaused)
                return;

            if (monitor != null)
            {
                spriteBatch.Begin( SpriteSortMode.Deferred,
                BlendState.AlphaBlend, null, null, null, null,
                world.Camera.GetCameraMatrix());

                // Alpha follows targeterAlpha. Scale is (v * 0.6 + 0.4) * 0.7, which runs from 0.7
                // at v = 1 down to 0.28 at v = 0.
                spriteBatch.Draw(spriteSheet.Texture,
                        monitor.position,
                        spriteSheet.GetRectangle(28),
                        Color.White * targeterAlpha.Value * 1.0f,
                        0.0f,
                        spriteSheet.GetOrigin(28),
                        (targeterAlpha.Value * 0.6f + 0.4f) * 0.7f, SpriteEffects.None, 1.0f);

                spriteBatch.End();
            }
            Matrix tm = TransformMatrix();
            float transition_value = transition.Value;
            
          
            spriteBatch.Begin(SpriteSortMode.Deferred,
               BlendState.AlphaBlend, null, null, null, null,
               tm);


            // Texts are rebuilt and drawn only while the panel is at least partly shown.
            // transition_value doubles as their alpha, so they fade as the panel slides.
            if (transition_value > 0 && monitor != null)
            {
                systemTitleText.Text = GetTitleOnMass(monitor.mass, monitor.bodyType);
                 
                // The same builder is cleared and appended to each frame rather than given a new
                // string.
                progressText.TextBuilder.Remove(0, progressText.TextBuilder.Length);
                progressText.TextBuilder.Append(Strung.Get("interface_to"));
                progressText.TextBuilder.Append(" ");
                progressText.TextBuilder.Append(GetNextTitleOnMass(monitor.mass, monitor.bodyType));

                massNumberText.TextBuilder.Remove(0, massNumberText.TextBuilder.Length);
                // Shows the eased mass floored to a whole number; for example, 79.96 shows as 79.
                massNumberText.TextBuilder.ConcatFormat<int>("{0}", (int)Math.Floor(monitorMass.Value));


                if (monitor.bodyType == BodyType.Planet)
                {
                    // Planets under mass 80 get no evolution or XP row. At 80 or above, a life
                    // phase of 0 or less shows the evolution bar, and a higher phase shows the XP
                    // bar and kill count.
                    if (monitor.mass >= 80)
                    {
                        Planet plan = (Planet)monitor;
                        if (plan.life.phase <= 0)
                        {
                            evolutionText.Draw(spriteBatch, transition_value);
                            evolutionBar.Draw(spriteBatch, spriteSheet, new Vector2(140, 172 + 6), 1, transition_value);

                        }
                        else
                        {
                            XPText.Draw(spriteBatch, transition_value);
                            XPBar.Draw(spriteBatch, spriteSheet, new Vector2(140, 172 + 6), 1, transition_value);
                            killsText.Draw(spriteBatch, transition_value);
                            killsNumberText.TextBuilder.Remove(0, killsNumberText.TextBuilder.Length);
                            killsNumberText.TextBuilder.ConcatFormat<int>("{0}", plan.life.kills);

                            killsNumberText.Draw(spriteBatch, transition_value);
                        }

                    }
                   
                }
                else if (monitor.bodyType == BodyType.Star)
                {
                    totalPlanetsText.Draw(spriteBatch, transition_value);

                    // A star that has its own orbit shows a fixed cap of 10 and counts its
                    // parent's planets. Otherwise the cap comes from Create.MaxPlanetsAllowedStar
                    // for its mass, and its own planets are counted.
                    int max_planets = monitor.ownOrbit != null ? 10 : Create.MaxPlanetsAllowedStar(monitor.mass);
                    int total_planets = monitor.ownOrbit != null ? monitor.ownOrbit.parent.PlanetsInOrbit() : monitor.PlanetsInOrbit();

                    totalPlanetsNumberText.TextBuilder.Remove(0, totalPlanetsNumberText.TextBuilder.Length);

                    totalPlanetsNumberText.TextBuilder.ConcatFormat<int, int>("{0} / {1}", total_planets, max_planets);

                    totalPlanetsNumberText.Draw(spriteBatch, transition_value);
                }
                
                  



                // The shield row appears only while the monitor has an active shield.
                if (monitor.shield != null)
                {
                    //SHIELDO
                    if (monitor.shield.ShieldActive)
                    {
                        shieldText.Draw(spriteBatch, transition_value);
                        shieldBar.Draw(spriteBatch, spriteSheet, new Vector2(150, 123 + 19), 1, transition_value);

                    }

                }
                
                
                systemTitleText.Draw(spriteBatch, transition_value);
                massText.Draw(spriteBatch, transition_value);
                massNumberText.Draw(spriteBatch, transition_value);
                progressText.Draw(spriteBatch, transition_value);
                
                
                progressBar.Draw(spriteBatch, spriteSheet, new Vector2(150, 112), 1, transition_value);
                


            }


            spriteBatch.End();

            // The icon and asteroid counts depend on isVisible rather than transition, so they
            // vanish at once on close while the texts fade out.
            if (monitor != null && isVisible)
            {
                DrawIcon(spriteBatch, monitor, new Vector2(75, 132 - 30), tm);
            }

            if (monitor != null && isVisible)
            {

                // The asteroid grid starts at y 198, just under the kills row. Planets with a
                // positive life phase move it 20 lower, to 218.
                Vector2 final_position = new Vector2(20, 172 + 20 + 6);

                if (monitor.bodyType == BodyType.Planet)
                {
                    Planet p = (Planet)monitor;
                    if (p.life.phase <= 0)
                    {
                        DrawSpecialAsteroids(spriteBatch, transition_value, p.specials, final_position, tm);
                    }
                    else
                    {
                        DrawSpecialAsteroids(spriteBatch, transition_value, p.specials, final_position + new Vector2(0, 20), tm);
                    }
                }
                else if (monitor.bodyType == BodyType.Star)
                {
                    Star st = (Star)monitor;
                    DrawSpecialAsteroids(spriteBatch, transition_value, st.specials, final_position, tm);
                }


            }


            
        }

        /// <summary>
        /// Draws body at a panel-local position in its own pass under the given matrix. The scale
        /// depends on type: asteroid 1, planet and star 0.3, black hole 0.625. Stars use additive
        /// blending, and passing a multi-star throws.
        /// </summary>
        public void DrawIcon(SpriteBatch spriteBatch, Body body, Vector2 localPosition, Matrix transformMatrix)
        {
            switch (body.bodyType)
            {
                case BodyType.Asteroid:
                    {
                        spriteBatch.Begin(SpriteSortMode.Deferred,
                        BlendState.AlphaBlend, null, null, null, null,
                        transformMatrix);
                        body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 1);
                        spriteBatch.End();
                        break;
                    }
                case BodyType.Planet:
                    {
                        spriteBatch.Begin(SpriteSortMode.Deferred,
                        BlendState.AlphaBlend, null, null, null, null,
                        transformMatrix);
                        body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 0.3f);
                        spriteBatch.End();

                        break;
                    }
                case BodyType.Star:
                    {
                        spriteBatch.Begin(SpriteSortMode.Deferred,
                        BlendState.Additive, null, null, null, null,
                        transformMatrix);
                        body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 0.3f);
                        spriteBatch.End();
                        break;
                    }
                case BodyType.BlackHole:
                    {
                        spriteBatch.Begin(SpriteSortMode.Deferred,
                        BlendState.AlphaBlend, null, null, null, null,
                        transformMatrix);
                        body.Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), localPosition, 0.625f);
                        spriteBatch.End();

                        break;
                    }
                case BodyType.MultiStar:
                    {
                        throw new Exception("wat?");
                    }
            }
        }

        /// <summary>
        /// Lists each special type the container holds as an "Nx" label followed by that type's
        /// icon, skipping zero counts. Entries fill a grid of three columns 80 units apart and rows
        /// 30 units apart; for example, the fourth listed type lands at offset (0, 30).
        /// </summary>
        public void DrawSpecialAsteroids(SpriteBatch spriteBatch, float localAlpha,SpecialAsteroidContainer special, Vector2 localPosition, Matrix transformMatrix)
        {
            // Half the font's line height, measured on a fixed sample string, lowers each icon to
            // the label's vertical middle.
            float amount_y =  specialAsteroidCountText.Font.MeasureString("Get the fuck out of my source code, asshole").Y / 2.0f;

            int ix = 0;
            int iy = 0;

            spriteBatch.Begin(SpriteSortMode.Deferred,
                BlendState.AlphaBlend, null, null, null, null,
                transformMatrix);

            for (int i = 0; i < SpecialAsteroidContainer.AllSpecialAsteroids.Count; i++)
            {
                AsteroidType type = SpecialAsteroidContainer.AllSpecialAsteroids[i];
                
                int count = special.TypeCount(type);

                if (count <= 0)
                    continue;

                Vector2 position = localPosition + new Vector2(ix * 80, iy * 30);
                //texto pos asterd;
                specialAsteroidCountText.TextBuilder.Remove(0, specialAsteroidCountText.TextBuilder.Length);
                specialAsteroidCountText.TextBuilder.ConcatFormat<int>("{0}x", count);
                specialAsteroidCountText.SetAlign(TextBoxAlign.Left);
                specialAsteroidCountText.Position = position;
                specialAsteroidCountText.Alpha = localAlpha;
                specialAsteroidCountText.Draw(spriteBatch);

                float add = 18;

                // The icon starts after the label's measured width, scaled by the text box's X
                // scale, plus an 18-unit gap, so longer counts push the icon further right.
                float width = specialAsteroidCountText.Font.MeasureString(specialAsteroidCountText.TextBuilder).X * specialAsteroidCountText.Scale.X + add;
                // The constructor filled the dictionary from the same AllSpecialAsteroids list, so
                // the lookup finds every type iterated here.
                specialAsteroids[type].Draw(spriteBatch, world.Graphics.GetSheetOnName("gameplay"), position + new Vector2(width, amount_y), 0.24f);
                
                ix++;
                if (ix >= 3)
                {
                    ix = 0;
                    iy++;
                }
                
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Maps a body type and mass to a localized title. Planets split at 80 and stars at 1500,
        /// 2000 and 3000; for example, a star of mass 2500 gets the large star title. A multi-star
        /// or any unlisted type throws.
        /// </summary>
        public static string GetTitleOnMass(float mass, BodyType bodyType)
        {
            switch (bodyType)
            {
                case BodyType.Asteroid:
                    {
                        return Strung.Get("asteroid");
                    }
                case BodyType.Planet:
                    {
                        if (mass < 80)
                        {
                            return Strung.Get("planet_small");
                        }
                        else
                        {
                            return Strung.Get("planet_life");
                        }
                    }
                    
                case BodyType.Star:
                    {
                        if (mass < 1500)
                        {
                            return Strung.Get("star_small");
                        }   
                        else if (mass >= 1500 && mass < 2000)
                        {
                            return Strung.Get("star_medium");
                        }
                        else if (mass >= 2000 && mass < 3000)
                        {
                            return Strung.Get("star_large");
                        }
                        else
                        {
                            return Strung.Get("star_neutron");
                        }
                    }
                    
                case BodyType.BlackHole:
                    {
                        return Strung.Get("black_hole");
                    }
                     
            }


            throw new Exception("What?? no wai");
        }
        /// <summary>
        /// Returns the next stage's title by calling GetTitleOnMass with a mass inside that stage.
        /// Asteroid leads to small planet, small planet to life planet, life planet to small star,
        /// each star band to the next, and the last band to black hole. A black hole gets a fixed,
        /// unlocalized string.
        /// </summary>
        public static string GetNextTitleOnMass(float mass, BodyType bodyType)
        {
            switch (bodyType)
            {
                case BodyType.Asteroid:
                    {
                        return GetTitleOnMass(20, BodyType.Planet);
                    }
                case BodyType.Planet:
                    {
                        if (mass < 80)
                        {
                            return GetTitleOnMass(180, BodyType.Planet);
                        }
                        else
                        {
                            return GetTitleOnMass(1000, BodyType.Star);
                        }
                    }

                case BodyType.Star:
                    {
                        if (mass < 1500)
                        {
                            return GetTitleOnMass(1500, BodyType.Star);
                        }
                        else if (mass >= 1500 && mass < 2000)
                        {
                            return GetTitleOnMass(2000, BodyType.Star);
                        }
                        else if(mass >= 2000 && mass < 3000)
                        {
                            return GetTitleOnMass(3000, BodyType.Star);
                        }
                        else
                        {
                            return GetTitleOnMass(100000, BodyType.BlackHole);
                        }

                    }

                case BodyType.BlackHole:
                    {
                        return "Big Crunch";
                    }

            }

            throw new Exception("What?? no wai");
        }

        /// <summary>
        /// Owns the icon asteroids built in the constructor; Update walks its objects list each
        /// visible frame.
        /// </summary>
        PooledDepthContainer<Asteroid> specialAsteroidPool = new PooledDepthContainer<Asteroid>();
        Dictionary<AsteroidType, Body> specialAsteroids;


        ParticleCPUSystem BodyExtraParticles;
    }
}
