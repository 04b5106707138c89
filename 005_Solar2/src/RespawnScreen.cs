/*
 * A menu screen offering six body types for the player to respawn as. Each is shown as a live body
 * in a small embedded world, ringed by a circle of rotating dots. LoadContent builds three
 * index-aligned arrays and fills the MicroWorld with one body per slot; keyboard, pad and mouse
 * input all move the same selectedItem index. Choosing a slot checks the save game for an unlock.
 * It then either shows a message box, or respawns the player through epsilon, closes this screen
 * and resumes play through the pause screen. Update turns the rings and advances the small world,
 * and drawing renders that world first, then the rings in red for locked types and green for
 * available ones.
 */
using System;
using System.Linq;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using EasyStorage;

namespace Solar2
{
    class RespawnScreen : MenuScreen
    {
        private Epsilon epsilon;
        private PauseMenuScreen pauseScreen;

        private BasicPlayerRespawn[] respawnTypes;
        /// <summary>
        /// Screen origin for the display. positions are offsets from it, both for the world drawn
        /// at this point and for mouse hit tests.
        /// </summary>
        private Vector2 centralPosition = new Vector2(180, 220);
        /// <summary>
        /// Index i of positions, radii and respawnTypes describes the same slot, so the three
        /// arrays must keep the same length and order.
        /// </summary>
        private Vector2[] positions;
        private float[] radii;

        /// <summary>
        /// -1 means nothing is chosen yet; LoadContent moves it to 0.
        /// </summary>
        private int selectedItem = -1;
        private float boundingAreaRotation;

        private MicroWorld microWorld;

        private bool unlockAll;

        public RespawnScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, bool unlockAll)
        {
            this.epsilon = epsilon;
            this.pauseScreen = pauseScreen;
            this.unlockAll = unlockAll;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // -- ADD BACK TEXT --
            AddBackItem();

            // -- ADD TEXT --
            AddHeader(Strung.Get("basicrespawn_title"));

            // -- ADD RESPAWN OBJECTS --
            respawnTypes = new BasicPlayerRespawn[]
            {
                BasicPlayerRespawn.BlackHole, 
                BasicPlayerRespawn.NeutronStar, 
                BasicPlayerRespawn.BinaryStar, 
                BasicPlayerRespawn.Star, 
                BasicPlayerRespawn.Planet, 
                BasicPlayerRespawn.Asteroid
            };

            positions = new Vector2[]
            {
                new Vector2(106, 131),
                new Vector2(302, 127),
                new Vector2(487, 127),
                new Vector2(705, 118),
                new Vector2(834, 116),
                new Vector2(911, 114)
            };

            // Ring radius and mouse hit radius for each slot, in screen pixels.
            radii = new float[]
            {
                118,
                60,
                110,
                70,
                42,
                30
            };

            microWorld = new MicroWorld(Main.Content, Main.GraphicsDevice);
            // The world is drawn at 0.7 scale, so dividing a screen offset by it puts each body
            // under its ring; for example, (106,131) becomes about (151.4,187.1).
            float scale = 0.7f;
            BlackHole bh = BlackHole.NewBlackHole(microWorld.blackHoles, positions[0] / scale, 200000);
            bh.missionObject = true;

            Star star = Star.NewStar(microWorld.stars, positions[1] / scale, 3010);
            star.missionObject = true;

            MultiStar ms = MultiStar.NewMultiStar(microWorld.multiStars, positions[2] / scale);
            ms.missionObject = true;

            // Costars!
            int costarCount = 2;
            // Two costars spaced pi radians apart, each on an orbit radius of 40 around the
            // multi-star.
            float angleBetween = (float)(Math.PI * 2f / (float)costarCount);
            for (int i = 0; i < costarCount; i++)
            {
                float angle = i * angleBetween;
                float orbitRadius = costarCount * 20;
                Vector2 pos = Create.OrbitPosition(ms, orbitRadius, angle);
                Star s = Star.NewStar(microWorld.stars, pos, 1700);

                // The final position comes from angle and a distance of 40 plus the costar's own
                // radius, measured from the multi-star's position.
                s.position = Funk.Polar(angle, costarCount * 20 + s.radius) + ms.position;
                microWorld.Orbits.InitiateOrbit(ms, s, -40, angle);
            }

            ms.FillTemp();
            for (int i = 0; i < 10; i++)
            {
                ms.EaseStarsInTemp();
            }

            float speed;
            microWorld.Orbits.ArrangeOrbitTree(ms, out speed);

            Star singleStar = Star.NewStar(microWorld.stars, positions[3] / scale, 1700);
            singleStar.missionObject = true;

            Planet p = Planet.NewPlanet(microWorld.planets, positions[4] / scale, 50);
            p.missionObject = true;

            Asteroid a = Asteroid.NewAsteroid(microWorld.asteroids, positions[5] / scale, AsteroidType.Normal);
            a.missionObject = true;

            // selectedItem starts at -1, so this always changes the selection and plays the
            // rollover cue once on load.
            UpdateSelectedItem(0);
        }

        public override void UnloadContent()
        {
            microWorld.Unload();
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            PlayerIndex pIndex;
            // Left and right wrap around the six slots; right from 5 gives 0, and left from 0
            // gives 5.
            if (input.IsMenuRight(ControllingPlayer))
            {
                int newHighlightedItem = selectedItem;

                newHighlightedItem++;
                if (newHighlightedItem >= respawnTypes.Length)
                {
                    newHighlightedItem = 0;
                }

                UpdateSelectedItem(newHighlightedItem);
            }
            else if (input.IsMenuLeft(ControllingPlayer))
            {
                int newHighlightedItem = selectedItem;

                newHighlightedItem--;
                if (newHighlightedItem < 0)
                {
                    newHighlightedItem = respawnTypes.Length - 1;
                }

                UpdateSelectedItem(newHighlightedItem);
            }
            else if (input.IsMenuSelect(ControllingPlayer, out pIndex))
            {
                ItemSelected(pIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out pIndex))
            {
                // Cancel plays the back cue and closes this screen, returning to the pause screen
                // without respawning.
                Main.GlobalAudio.PlayBasicCue("menu_back");
                ExitScreen();
            }
        }

        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            for (int i = 0; i < positions.Length; i++)
            {
                // A slot is hit when the cursor lies inside its circle. The cursor at (286,351) is
                // the centre of slot 0, and that slot still counts up to 118 pixels away.
                if (Vector2.Distance(mousePosition, centralPosition + positions[i]) < radii[i])
                {
                    UpdateSelectedItem(i);
                    if (mouseClicked)
                    {
                        ItemSelected(PlayerIndex.One);
                    }
                }
            }
        }

        /// <summary>
        /// Repeats are ignored, so the rollover cue plays only when the slot actually changes.
        /// </summary>
        private void UpdateSelectedItem(int newSelectedItem)
        {
            if (newSelectedItem == selectedItem)
            {
                return;
            }

            selectedItem = newSelectedItem;

            Main.GlobalAudio.PlayBasicCue("menu_rollover");
        }

        private void ItemSelected(PlayerIndex pIndex)
        {
            if (selectedItem == -1)
            {
                return;
            }

            // A locked type opens a message box on top and leaves this screen open.
            if (!CanDoRespawn(respawnTypes[selectedItem]))
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("basicrespawn_needunlock"), null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else
            {
                // Respawns first, then closes this screen and returns from the pause screen to
                // play.
                epsilon.world.Player.ManualRespawnPlayer(respawnTypes[selectedItem]);
                ExitScreen();
                pauseScreen.BackToGame();
            }
        }

        /// <summary>
        /// unlockAll skips the save data. The neutron star uses its own flag, the other five check
        /// bodiesPlayedAs, and any value outside the six throws.
        /// </summary>
        private bool CanDoRespawn(BasicPlayerRespawn type)
        {
            if (unlockAll)
            {
                return true;
            }

            switch (type)
            {
                case BasicPlayerRespawn.Asteroid:
                    return Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Asteroid);
                case BasicPlayerRespawn.Planet:
                    return Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Planet);
                case BasicPlayerRespawn.Star:
                    return Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Star);
                case BasicPlayerRespawn.BinaryStar:
                    return Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.MultiStar);
                case BasicPlayerRespawn.NeutronStar:
                    return Solar2.Main.CurrentSaveGame.playedAsNeutron;
                case BasicPlayerRespawn.BlackHole:
                    return Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.BlackHole);
            }

            throw new Exception("Can't find BasicPlayerRespawn in BasicRespawnScreen: " + type);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Turns the rings at 0.2 pi radians per second in the negative direction, one full
            // turn every 10 seconds.
            boundingAreaRotation -= 0.2f * MathHelper.Pi * elapsed;

            microWorld.Update(elapsed);
        }

        public override void DrawPreRenderTarget(SpriteBatch spriteBatch)
        {
            // Renders the small world into its render target before the menu pass, using the same
            // 0.7 scale and origin used to place the bodies.
            microWorld.DrawRenderTarget(spriteBatch, centralPosition, 0.7f, (Main as Main).GetMenuMatrix(this));
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            Main.FadeBackBufferToBlack(255);

            microWorld.Draw(spriteBatch, localAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));
            int selectedItem = this.selectedItem;
            selectedItem = 0;
            // Draws a ring for every slot, whichever one is selected.
            for (; selectedItem < radii.Length; selectedItem++)
            {
                float radius = radii[selectedItem];
                Vector2 posCenter = positions[selectedItem];

                Color backColor = (!CanDoRespawn(respawnTypes[selectedItem])) ? Color.Red : new Color(0, 200, 0);

                // About one dot per 15 pixels of circumference, rounded down to an even count so
                // odd and even dots alternate evenly around the ring. For example, radius 118
                // gives 49, which is lowered to 48.
                int numToDraw = (int)(2 * radius * Math.PI / 15);
                #region FixNumToDraw
                if (numToDraw % 2 == 1)
                {
                    numToDraw--;
                }
                #endregion FixNumToDraw

                Anim anim = menuSheet.GetAnim((int)SolarAnims.RespawnOrb);
                Rectangle rect = anim.GetRectangle();
                Vector2 origin = new Vector2(rect.Width / 2f, rect.Height / 2f);
                // Each dot is stretched to 20 pixels wide and 0.3 of its sprite height.
                Vector2 scale = new Vector2(20f / (float)rect.Width, 0.3f);
                for (int i = 0; i < numToDraw; i++)
                {
                    float radiusMod = radius;
                    float alpha = 1;

                    float angle = 2 * (float)Math.PI * (float)i / (float)numToDraw + boundingAreaRotation;
                    // Odd dots sit 5 pixels further out and slightly fainter. Their angle is
                    // negated, so they turn the opposite way to the even dots.
                    if (i % 2 == 1)
                    {
                        radiusMod += 5;
                        alpha = 0.9f;
                        angle = -angle;
                    }

                    Vector2 posFinal = centralPosition + posCenter + Funk.Polar(angle, radiusMod);
                    // Rotating by the angle plus pi/2 lines each dot up along the circle's
                    // tangent.
                    spriteBatch.Draw(menuSheet.Texture, posFinal, rect, backColor * alpha * localAlpha, angle + (MathHelper.Pi / 2), origin, scale, SpriteEffects.None, 1f);
                }
            }
            spriteBatch.End();
        }
    }
}
