/*
 * Shows six body types the player can respawn as, laid out in a row. Each is rendered live from a
 * small MicroWorld scene and ringed by a rotating dashed circle, green when allowed and red when
 * locked. Left/right keys, or hovering inside a circle, change the selection. Choosing an allowed
 * type closes this screen, returns the pause screen to the game and respawns the player as that
 * type; choosing a locked type shows a message box instead. respawnTypes, positions and radii are
 * parallel arrays built in LoadContent, which must run before input, update or draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
	class RespawnScreen : MenuScreen
	{
		Epsilon epsilon;
		private PauseMenuScreen pauseScreen;
		MicroWorld microWorld;
		/// <summary>
		/// -1 means nothing is selected yet, and ItemSelected ignores it. Right from -1 gives 0.
		/// Left from -1 gives -2, which wraps to 5.
		/// </summary>
		int selectedItem = -1;
		BasicPlayerRespawn[] respawnTypes;
		Vector2[] positions;
		float[] radii;
		float boundingAreaRotation = 0;
		/// <summary>
		/// Added to every entry in positions for hit tests and rings, and passed as the MicroWorld
		/// draw origin.
		/// </summary>
		Vector2 centralPosition = new Vector2(180, 220);
		bool unlockAll = false;

		public RespawnScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, bool unlockAll) : base()
		{
			this.epsilon = epsilon;
			this.pauseScreen = pauseScreen;
			this.unlockAll = unlockAll;
		}

		public override void LoadContent()
		{
			base.LoadContent();

			AddBackItem();
			AddHeader(Strung.Get("basicrespawn_title"));

			// Order is BlackHole, NeutronStar, BinaryStar, Star, Planet, Asteroid. It must match
			// positions and radii index by index.
			respawnTypes = new BasicPlayerRespawn[] { BasicPlayerRespawn.BlackHole, BasicPlayerRespawn.NeutronStar, BasicPlayerRespawn.BinaryStar, BasicPlayerRespawn.Star, BasicPlayerRespawn.Planet, BasicPlayerRespawn.Asteroid };
			positions = new Vector2[] { new Vector2(69, 131), new Vector2(277, 127), new Vector2(478, 127), new Vector2(690, 118), new Vector2(832, 116), new Vector2(940, 114) };
			radii = new float[] { 118, 60, 110, 70, 42, 36 };

			microWorld = new MicroWorld((Main as Main).Content, (Main as Main).GraphicsDevice);

			//Black Hole
			float scale = 0.7f;
			BlackHole blackHole = BlackHole.NewBlackHole(microWorld.blackHoles, positions[0] / scale, 200000);
			blackHole.missionObject = true;

			//Neutron Star
			Star neutronStar = Star.NewStar(microWorld.stars, positions[1] / scale, 3010);
			neutronStar.missionObject = true;

			//Multistar
			MultiStar multiStar = MultiStar.NewMultiStar(microWorld.multiStars, positions[2] / scale);
			multiStar.missionObject = true;
			int numberOfStars = 2;
			// Two stars give an angle step of π, so they sit on opposite sides of the barycentre.
			float angleToAdd = MathHelper.TwoPi / ((float)numberOfStars);
			for (int i = 0; i < numberOfStars; i++)
			{
				float angle = i * angleToAdd;
				float distance = numberOfStars * 20;
				Vector2 p1 = Create.OrbitPosition(multiStar, distance, angle);
				Star star = Star.NewStar(microWorld.stars, p1, 1700);
				// Replaces the orbit position with one pushed out by the star's own radius. Each
				// star's centre ends up 40 + radius from the multistar's position.
				star.position = Funk.Polar(angle, (numberOfStars * 20) + star.radius) + multiStar.position;
				microWorld.Orbits.InitiateOrbit(multiStar, star, -40f, angle);
			}
			multiStar.FillTemp();
			for (int i = 0; i < 10; i++) multiStar.EaseStarsInTemp();
			float barycenter;
			microWorld.Orbits.ArrangeOrbitTree(multiStar, out barycenter);

			//Star
			Star star1 = Star.NewStar(microWorld.stars, positions[3] / scale, 1700); 
			star1.missionObject = true;

			//Planet
			Planet planet = Planet.NewPlanet(microWorld.planets, positions[4] / scale, 50);
			planet.missionObject = true;

			//Asteroid
			Asteroid asteroid = Asteroid.NewAsteroid(microWorld.asteroids, positions[5] / scale, AsteroidType.Normal);
			asteroid.missionObject = true;
		}

		public override void UnloadContent()
		{
			microWorld.Unload();
		}

		public override void HandleInput(InputState input)
		{
			base.HandleInput(input);
			PlayerIndex playerIndex;
			if (input.IsMenuRight(ControllingPlayer))
			{
				int newSelectedItem = selectedItem;
				newSelectedItem++;
				if (newSelectedItem >= respawnTypes.Length) newSelectedItem = 0;
				UpdateSelectedItem(newSelectedItem);
			}
			else if (input.IsMenuLeft(ControllingPlayer))
			{
				int newSelectedItem = selectedItem;
				newSelectedItem--;
				if (newSelectedItem < 0) newSelectedItem = respawnTypes.Length - 1;
				UpdateSelectedItem(newSelectedItem);
			}
			else if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
			{
				ItemSelected(playerIndex);
			}
			else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
			{
				Main.GlobalAudio.PlayBasicCue("menu_back");
				ExitScreen();
			}
		}

		public override void MouseInput(Vector2 mousePosition, bool mouseClickedUp, bool mouseClickedDown, bool mouseDown)
		{
			base.MouseInput(mousePosition, mouseClickedUp, mouseClickedDown, mouseDown);
			// A click inside a circle both selects that type and confirms it. The mouse path
			// always reports PlayerIndex.One.
			for (int i = 0; i < positions.Length; i++)
			{
				if (Vector2.Distance(mousePosition, centralPosition + positions[i]) < radii[i])
				{
					UpdateSelectedItem(i);
					if (mouseClickedUp)
					{
						ItemSelected(PlayerIndex.One);
					}
				}
			}
		}

		void UpdateSelectedItem(int newSelectedItem)
		{
			if (newSelectedItem == selectedItem) return;
			selectedItem = newSelectedItem;
			Main.GlobalAudio.PlayBasicCue("menu_rollover");
		}

		void ItemSelected(PlayerIndex pIndex)
		{
			// Does nothing until some item has been selected.
			if (selectedItem == -1) return;
			if (!CanDoRespawn(respawnTypes[selectedItem]))
			{
				MessageBoxScreen messageBoxScreen = new MessageBoxScreen(Strung.Get("basicrespawn_needunlock"), null, Strung.Get("menu_back"));
				Main.AddScreen(messageBoxScreen, ControllingPlayer);
				return;
			}
			// The order is close this screen, resume the game from the pause screen, then respawn
			// the player.
			ExitScreen();
			pauseScreen.BackToGame();
			epsilon.world.Player.ManualRespawnPlayer(respawnTypes[selectedItem]);
		}

		bool CanDoRespawn(BasicPlayerRespawn type)
		{
			// unlockAll skips every check. Otherwise a type is allowed once the save game records
			// the player having been that body. Neutron stars use their own flag, and any other
			// enum value throws.
			if (unlockAll) return true;
			switch (type)
			{
				case BasicPlayerRespawn.Asteroid:
					return Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Asteroid);
				case BasicPlayerRespawn.Planet:
					return Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Planet);
				case BasicPlayerRespawn.Star:
					return Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Star);
				case BasicPlayerRespawn.BinaryStar:
					return Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.MultiStar);
				case BasicPlayerRespawn.NeutronStar:
					return Main.CurrentSaveGame.playedAsNeutron;
				case BasicPlayerRespawn.BlackHole:
					return Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.BlackHole);
			}
			throw new Exception("Can't find BasicPlayerRespawn in BasicRespawnScreen: " + type.ToString());
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
			float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

			// Turns the rings by 0.1 of a full circle per second, so one revolution takes 10
			// seconds.
			boundingAreaRotation -= .1f * MathHelper.TwoPi * elapsedTime;

			microWorld.Update(elapsedTime);
		}

		public override void DrawPreRenderTarget(SpriteBatch spriteBatch)
		{
			microWorld.DrawRenderTarget(spriteBatch, centralPosition, 0.7f, (Main as Main).GetMenuMatrix(this));
		}

		public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
		{
			Main.DrawScreenTexture(Color.Black, TransitionAlpha);
			microWorld.Draw(spriteBatch, localAlpha);
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));
			for (int i = 0; i < radii.Length; i++)
			{
				float radius = radii[i];
				Vector2 posit = positions[i];
				Color color = CanDoRespawn(respawnTypes[i]) ? new Color(0, 200, 0) : Color.Red;
				// About one dash per 10 units of circumference, rounded down to an even count.
				// Radius 118 gives 74.1, so 74 dashes. Radius 60 gives 37.7, which becomes 37 and
				// then 36.
				int numLines = (int)(2 * radius * MathHelper.Pi / 10);
				if (numLines % 2 == 1) numLines--;
				Anim anim = menuSheet.GetAnim(27);
				Rectangle animRect = anim.GetRectangle();
				Vector2 arrowOrigin = new Vector2(animRect.Width / 2f, animRect.Height / 2f);
				// The X scale makes each dash 10 units wide whatever the sprite's width. The
				// selected ring's dashes are 2.5 times thicker.
				Vector2 scale = new Vector2(10f / animRect.Width, 0.25f);
				if (i == selectedItem)
				{
					scale.Y *= 2.5f;
				}

				for (int j = 0; j < numLines; j++)
				{
					float radiusToUse = radius;
					float lineScale = 0.7f;
					float angle = (float)j / (float)numLines * MathHelper.TwoPi + boundingAreaRotation;
					// Odd dashes sit 5 units further out and are dimmer. Negating the angle also
					// negates the rotation term, so odd dashes turn the opposite way from even
					// ones.
					if (j % 2 == 1)
					{
						radiusToUse += 5;
						lineScale = 0.6f;
						angle *= -1;
					}
					if (i == selectedItem)
					{
						lineScale = 1;
					}

					Vector2 position = centralPosition + posit + Funk.Polar(angle, radiusToUse);
					// Rotating by angle + π/2 lays each dash along the tangent of its circle.
					spriteBatch.Draw(menuSheet.Texture, position, animRect, color * lineScale * localAlpha, angle + MathHelper.PiOver2, arrowOrigin, scale, SpriteEffects.None, 1);

				}
			}
			spriteBatch.End();
		}
	}
}
