/*
 * Shows the title splash that waits for a click, with a corner toggle for safe mode. As on the
 * promotional splash, a Script built in the constructor and started in LoadContent drives alpha
 * eases. Update advances them, and Draw reads them, while the title is swept on by a clipped
 * overlay that flips direction after each 3-second pass. A click in the bottom-right corner opens
 * a message box. Its answer sets the saved safeMode option and whether particles run on the CPU,
 * then rewrites the corner text. A click elsewhere picks the control scheme and hands over to a
 * loading screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
	class SplashScreen : GameScreen
	{
		private ContentManager splashScreenContent;
		private SpriteSheet menuSheet;
		SpriteSheet backgroundSheet;

		private Anim titleAnim;

		private Texture2D splashBackground;
		private TextBox pressText;
		private TextBox safeModeText;

		Script splashScript;

		EasedFloat backgroundAlpha = new EasedFloat(2, Ease.cubicEaseOut);
		EasedFloat titleAlpha = new EasedFloat(2, Ease.quadEaseInOut);
		EasedFloat textAlpha = new EasedFloat(2, Ease.quadEaseInOut);

		public SplashScreen()
		{
			// The screen appears at once but fades out over 0.4 s; Draw multiplies every colour by
			// the transition alpha.
			this.TransitionOnTime = TimeSpan.FromSeconds(0.0);
			this.TransitionOffTime = TimeSpan.FromSeconds(0.4);

			// Turns rumble off through the shared Rumbler.
			Rumbler.DisableRumble();

			// Timeline in seconds: at 0 the background appears, at 1 it starts dimming and the
			// title fades in, at 2 the text fades in.
			splashScript = new Script(true);
			splashScript.Event(delegate
			{
				// The background ends this event at full alpha with no fade, while the title and
				// text start hidden.
				backgroundAlpha.AbsoluteValue = 0;
				titleAlpha.AbsoluteValue = 0;
				textAlpha.AbsoluteValue = 0;

				backgroundAlpha.AbsoluteValue = 1;
			});

			splashScript.Wait(1);

			// From 1 s the background eases down to half alpha over 4 s.
			splashScript.Event(delegate
			{
				backgroundAlpha.EaseFunction = Ease.quadEaseOut;
				backgroundAlpha.Value = 0.5f;
				backgroundAlpha.TransitionTime = 4;
			});

			splashScript.Event(delegate
			{
				// The title fades in over 1 s alongside the dimming.
				titleAlpha.TransitionTime = 1;
				titleAlpha.Value = 1;
			});

			splashScript.Wait(1);

			splashScript.Event(delegate
			{
				// At 2 s the prompt and safe-mode text fade in over half a second.
				textAlpha.TransitionTime = 0.5f;
				textAlpha.Value = 1;
			});

			splashScript.EndBuild();
		}

		public override void LoadContent()
		{
			splashScreenContent = new ContentManager(Main.Services, "MonoContent");

			menuSheet = splashScreenContent.Load<SpriteSheet>("Menus/menus");

			splashBackground = splashScreenContent.Load<Texture2D>("splash_screen");

			string message = Strung.Get("splash_tablet");
			// The prompt is centred across the full 1280 width, below the title.
			pressText = new TextBox(Main.FontsContent["venus_30"], message, MenuScreen.GetSize(FontSize.Medium), 1280, TextBoxAlign.Center);
			pressText.Color = new Color(200, 200, 200);
			pressText.Position = new Vector2(0, 420);
			pressText.SetOutline(1, MenuScreen.OutlineColor);

			// Starts with no text; UpdateSafeModeText fills it from the saved option straight
			// after.
			safeModeText = new TextBox(Main.FontsContent["venus_30"], null, MenuScreen.GetSize(FontSize.Small), 1280, TextBoxAlign.Left);
			safeModeText.Color = new Color(160, 160, 160);
			safeModeText.Position = new Vector2(860, 665);
			safeModeText.SetOutline(1, MenuScreen.OutlineColor);

			UpdateSafeModeText();

			titleAnim = menuSheet.GetAnim(60);

			// Unlike the timed fades, the title sweep starts at load rather than from a script
			// event.
			titleAnimation.AbsoluteValue = 0;
			titleAnimation.Value = 1;

			splashScript.Start();
		}

		public override void UnloadContent()
		{
			if (splashScreenContent != null)
				splashScreenContent.Unload();

			// The background field is cleared too, and Draw skips it when null.
			splashScreenContent = null;
			splashBackground = null;

			// Forces a collection after the splash assets are released.
			GC.Collect();
		}

		private void UpdateSafeModeText()
		{
			// The text is the description, a newline, then the on or off string, chosen by the
			// saved option. This method runs at load and after each answer in the safe-mode box.
			if (Solar2.Main.CurrentSaveGame.SavedOptions().safeMode)
			{
				safeModeText.TextBuilder.Clear();
				safeModeText.TextBuilder.Append(Strung.Get("safemode_description"));
				safeModeText.TextBuilder.Append("\n");
				safeModeText.TextBuilder.Append(Strung.Get("safemode_on"));
			}
			else
			{
				safeModeText.TextBuilder.Clear();
				safeModeText.TextBuilder.Append(Strung.Get("safemode_description"));
				safeModeText.TextBuilder.Append("\n");
				safeModeText.TextBuilder.Append(Strung.Get("safemode_off"));
			}	

			// Re-runs alignment after the text changes.
			safeModeText.SetAlign();
		}

		public override void HandleInput(InputState input)
		{
			//Transition to next screen

			if (input.IsLeftMouseClick())
			{
				// The mouse point is in menu coordinates, the same space as the tinted box Draw
				// places from (840, 650) to the corner.
				Vector2 pt = Main.GetMenuMouse(input);

				if (pt.X > 840 && pt.Y > 650)
				{
					Solar2.Main.MouseControls = true;

					// Accepting turns safe mode on and moves particles to the CPU. Cancelling
					// turns it off and moves them back to the GPU. Either way the corner text is
					// refreshed.
					MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("safemode_message"), Strung.Get("safemode_activate"), Strung.Get("safemode_deactivate"));
					messageBox.Accepted += delegate(object sender, PlayerIndexEventArgs e)
					{
						ParticleGPUSystem.UseCPU = true;
						Solar2.Main.CurrentSaveGame.SavedOptions().safeMode = true;
						UpdateSafeModeText();
					};
					messageBox.Cancelled += delegate(object sender, PlayerIndexEventArgs e)
					{
						ParticleGPUSystem.UseCPU = false;
						Solar2.Main.CurrentSaveGame.SavedOptions().safeMode = false;
						UpdateSafeModeText();
					};

					Main.AddScreen(messageBox, null);
				}
				else
				{
					Main m = (Main)Main;
					m.GlobalAudio.PlayBasicCue("menu_select");

					PlayerIndex player;
					// A new A or Start press this frame selects Xbox controls, and mouse controls
					// become the opposite. The player from these checks is passed on to the
					// loading screen.
					if (input.IsNewButtonPress(Buttons.A, null, out player) || input.IsNewButtonPress(Buttons.Start, null, out player))
						Solar2.Main.XboxControls = true;
					else
						Solar2.Main.XboxControls = false;

					Solar2.Main.MouseControls = !Solar2.Main.XboxControls;

					// World.UseTrollFace is set only while both T and O are held on the first
					// keyboard, and is cleared otherwise.
					if (input.CurrentKeyboardStates[0].IsKeyDown(Keys.T) && input.CurrentKeyboardStates[0].IsKeyDown(Keys.O))
						World.UseTrollFace = true;
					else
						World.UseTrollFace = false;

					// Loads the Epsilon screen through the loading screen.
					LoadingScreen.Load(Main, true, player,
					new GameScreen[] {
						new Epsilon()
					});
				}
			}
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

			{
				for (int i = 0; i < 6; i++)
				{
					for (int j = 0; j < 1; j++)
					{
						Vector2 randAdd = new Vector2(650, 340);
						randAdd.X += (i - 3) * 90;

						randAdd += Funk.RandVector(0, 10);  //pos
					}
				}

				splashScript.Update(elapsed);
				textAlpha.Update(elapsed);
				backgroundAlpha.Update(elapsed);
				titleAlpha.Update(elapsed);
				titleAnimation.Update(elapsed);

				// After each nearly complete sweep, progress restarts at 0 and the direction
				// flips.
				if (titleAnimation.Value > 0.99f)
				{
					titleAnimation.AbsoluteValue = 0;
					titleAnimation.Value = 1;
					animatingRight = !animatingRight;
				}
			}
		}

		EasedFloat titleAnimation = new EasedFloat(3, Ease.linear);
		bool animatingRight = false;

		BodySmoke smokeParticles;

		public override void Draw(GameTime gameTime)
		{
			Main.SetFullScreenViewport();
			SpriteBatch batch = Main.SpriteBatch;

			Color color = Color.White;

			// Fade the screen alpha during transitions.
			float alpha = TransitionAlpha / 255f;

			batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ((Main)Main).GetScreenMatrix(WorldCamera.ZoomFactor));
			if (splashBackground != null)
			{
				Vector2 size = new Vector2(splashBackground.Width / 2f, splashBackground.Height / 2f);
				// The background is drawn centred on the 1280x720 space at 2/3 scale.
				batch.Draw(splashBackground, new Vector2(1280 / 2, 720 / 2), null, Color.White * backgroundAlpha.Value * alpha, 0,
					size, 2.0f / 3.0f, SpriteEffects.None, 1);
			}

			batch.End();

			batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ((Main)Main).GetScreenMatrix(WorldCamera.ZoomFactor));

			Vector2 shift = new Vector2(0, 0);

			Rectangle rec = titleAnim.GetRectangle();
			int recWidth = rec.Width;

			Vector2 origin = titleAnim.GetOrigin();
			float scale = 0.52f;

			int width; int diff;

			if (animatingRight)
			{
				// A rightward sweep widens the source rectangle from its fixed left edge.
				rec.Width = (int)Math.Floor(titleAnimation.Value * recWidth);
			}
			else
			{
				// A leftward sweep reveals the right-hand part. For example, recWidth 400 at
				// progress 0.5 gives width 200 and shifts the rectangle right and the origin left
				// by 200, so the slice stays in place.
				width = (int)Math.Floor(titleAnimation.Value * recWidth);
				diff = recWidth - width;
				rec.X += diff;
				rec.Width = width;
				origin.X -= diff;
			}

			rec.Width = (int)Math.Floor(titleAnimation.Value * recWidth);

			// The full title sits underneath at an alpha factor that falls from 1.0 to 0.4 over
			// each sweep.
			batch.Draw(menuSheet.Texture, new Vector2(1280 / 2, 340), titleAnim.GetRectangle(), color * (alpha * titleAlpha.Value * ((1 - titleAnimation.Value) * 0.6f + 0.4f)), 0,
				titleAnim.GetOrigin(), scale, SpriteEffects.None, 1);

			batch.Draw(menuSheet.Texture, new Vector2(1280 / 2, 340) + shift, rec, color * (alpha * titleAlpha.Value), 0,
				origin, scale, SpriteEffects.None, 1);

			pressText.Draw(batch, alpha * textAlpha.Value);

			Rectangle safeModeBBox = new Rectangle(840, 650, 800, 800);
			// A faint yellow box marks the clickable safe-mode corner. It reaches past the screen
			// edge and fades with the text.
			batch.Draw(PowerMain.BlankTexture, safeModeBBox, MenuScreen.SolarYellow * 0.1f * alpha * textAlpha.Value);

			safeModeText.Draw(batch, alpha * textAlpha.Value);


			batch.End();
		}
	}
}
