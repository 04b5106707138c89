/*
 * Shows the title splash: a background stretched to the 1280 width, the title sprite revealed by
 * an alternating wipe over a dim full copy, and a centred prompt. The constructor builds a timed
 * Script; LoadContent loads assets, builds the text boxes and starts it. Unlike the promotional
 * screen, Update advances the script and eased values from the first frame. Draw multiplies each
 * alpha by TransitionAlpha. A tap, click or menu select plays a cue, sets World.UseTrollFace from
 * whether T is held and calls LoadingScreen.Load with a new Epsilon.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
	class SplashScreen : GameScreen
	{
		ContentManager splashScreenContent;
		SpriteSheet menuSheet;
		Anim titleAnim;

		Texture2D splashBackground;

		TextBox pressText, safeModeText;
		EasedFloat backgroundAlpha = new EasedFloat(2, Ease.cubicEaseOut), titleAlpha = new EasedFloat(2, Ease.quadEaseInOut), textAlpha = new EasedFloat(2, Ease.quadEaseInOut),
			titleAnimation = new EasedFloat(3, Ease.linear);

		Script splashScript;

		bool animatingRight = false;

		public SplashScreen()
		{
			// With a zero on-time the screen shows without a fade-in; the half-second off-time is
			// what drives TransitionAlpha down as it leaves.
			TransitionOnTime = TimeSpan.FromSeconds(0);
			TransitionOffTime = TimeSpan.FromSeconds(.5f);
			Rumbler.DisableRumble();

			splashScript = new Script(true);
			// Timeline: at 0 s the alphas are cleared and the background is set straight to 1
			// through AbsoluteValue. After Wait(1) the background eases down to 0.6 over 4 s and
			// the title fades in over 1 s. At about 2 s the prompt fades in over 0.5 s.
			splashScript.Event(delegate
			{
				backgroundAlpha.AbsoluteValue = 0;
				titleAlpha.AbsoluteValue = 0;
				textAlpha.AbsoluteValue = 0;

				backgroundAlpha.AbsoluteValue = 1;
			});

			splashScript.Wait(1);

			splashScript.Event(delegate
			{
				backgroundAlpha.EaseFunction = new EaseFunction(Ease.quadEaseOut);
				backgroundAlpha.Value = .6f;
				backgroundAlpha.TransitionTime = 4;
			});

			splashScript.Event(delegate
			{
				titleAlpha.TransitionTime = 1;
				titleAlpha.Value = 1;
			});

			splashScript.Wait(1);
			splashScript.Event(delegate
			{
				textAlpha.TransitionTime = .5f;
				textAlpha.Value = 1;
			});
			splashScript.EndBuild();
		}

		public override void LoadContent()
		{
			// A screen-owned ContentManager lets UnloadContent release these assets in one Unload
			// call.
			splashScreenContent = new ContentManager(Main.Services, "Content");

			menuSheet = splashScreenContent.Load<SpriteSheet>("Menus/menus");

			splashBackground = splashScreenContent.Load<Texture2D>("splash_screen");

			Matrix screenMatrix = Matrix.CreateOrthographicOffCenter(0, 1280, 720, 0, 0f, 1);

			string t = Strung.Get("splash_tabletdemo");
			pressText = new TextBox(Main.FontsContent["venus_30"]) { Text = t, TextColor = new Color(200,200,200), Position = new Vector2(0, 420), ScaleVector = MenuScreen.GetSize(FontSize.Medium), Width = 1280, TextAlign = Align.Center };
			pressText.SetOutline(1, MenuScreen.OutlineColor);

			safeModeText = new TextBox(Main.FontsContent["venus_30"]) { TextColor = new Color(160, 160, 160), Position = new Vector2(860, 665), ScaleVector = MenuScreen.GetSize(FontSize.Small), Width = 1280, TextAlign = Align.Left};
			safeModeText.SetOutline(1, MenuScreen.OutlineColor);
			// Must run after safeModeText exists, since it writes into that box's TextBuilder.
			UpdateSafeModeText();

			titleAnim = menuSheet.GetAnim(60);

			titleAnimation.AbsoluteValue = 0;
			titleAnimation.Value = 1;

			splashScript.Start();
		}

		public override void UnloadContent()
		{
			if (splashScreenContent != null)
			{
				splashScreenContent.Unload();
			}
			// Dropping the manager and texture references lets the collection below reclaim them.
			splashScreenContent = null;

			splashBackground = null;

			// Forces a full collection right after the references are dropped, so the splash
			// assets' memory can be reclaimed before the next screen loads.
			GC.Collect();
		}

		private void UpdateSafeModeText()
		{
			// Reads the config key exactly as written, trailing "=" included. True gives the
			// description, a newline and the safemode_on string; false gives the same with
			// safemode_off.
			if (Solar2.Main.Config.GetBool("UseParticleCPU="))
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
			// Realignment runs after the text changes, because the alignment depends on the new
			// content.
			safeModeText.SetAlign();
		}

		public override void HandleInput(InputState input)
		{
			// The || chain short-circuits: a tap alone never calls IsMenuSelect, so the out value
			// would be unassigned. It starts at index 0 for that case.
			PlayerIndex playerIndex2 = (PlayerIndex)0;

			if (input.IsTapClickUp() || input.IsMenuSelect(null, out playerIndex2) || input.IsLeftMouseClickDown())
			{
				var main = (Main)Main;
				if (main.GlobalAudio.ContainsCue("menu_select"))
				{
					main.GlobalAudio.PlayBasicCue("menu_select");
				}

				// Holding T at the moment of selection turns World.UseTrollFace on; any other
				// selection turns it off.
				if (input.CurrentKeyboardState.IsKeyDown(Keys.T))
					World.UseTrollFace = true;
				else
					World.UseTrollFace = false;

				LoadingScreen.Load(Main, true, playerIndex2, new Epsilon());
			}
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			var elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
			Color c = Color.DarkGoldenrod;
			c.R += 30;
			for (int i = 0; i < 6; i++)
			{
				for (int j = 0; j < 1; j++)
				{
					var pos = new Vector2(650, 340);
					pos.X += (i-3) * 90;
					pos += Funk.RandVector(0f, 10f);
				}
			}

			splashScript.Update(elapsed);

			textAlpha.Update(elapsed);
			backgroundAlpha.Update(elapsed);
			titleAlpha.Update(elapsed);
			titleAnimation.Update(elapsed);

			// Same restart as the promotional screen: past 0.99 the sweep resets to 0, targets 1
			// again and flips direction.
			if (titleAnimation.Value > .99f)
			{
				titleAnimation.AbsoluteValue = 0;
				titleAnimation.Value = 1;
				animatingRight = !animatingRight;
			}
		}

		public override void Draw(GameTime gameTime)
		{
			Main.SpriteBatch.GraphicsDevice.Clear(Color.Black);
			Main.SetFullScreenViewport();
			var sB = Main.SpriteBatch;

			Color c = Color.White;

			float alpha = TransitionAlpha;

			// Below 0.02 the frame stays plain black. The return comes before Begin, so no batch
			// is left open.
			if (alpha < 0.02f)
				return;

			sB.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ((Main)this.Main).GetScreenMatrix(WorldCamera.ZoomFactor));
			if (splashBackground != null)
			{
				var splashCenter = new Vector2(splashBackground.Width / 2f, splashBackground.Height / 2f);

				// Scale 1280 / width stretches the background to the full width: a 1920-pixel
				// texture gets 0.667 and a 640-pixel one gets 2.
				sB.Draw(splashBackground, new Vector2(640, 360), null, Color.White * backgroundAlpha.Value * alpha, 0, splashCenter, (1280f/splashBackground.Width), SpriteEffects.None, 1.0f);
			}
			sB.End();

			sB.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ((Main)this.Main).GetScreenMatrix(WorldCamera.ZoomFactor));

			var posOffset = new Vector2(0, 0);

			Rectangle sourcerec = titleAnim.GetRectangle();
			int sourceWidth = sourcerec.Width;
			Vector2 titleOrigin = titleAnim.GetOrigin();
			float titleScale = .52f;
			// Same wipe as the promotional screen: the right-moving case trims the width; the
			// other shifts X and origin by the trimmed amount, so the right edge stays fixed.
			if (animatingRight)
			{
				sourcerec.Width = (int)Math.Floor(titleAnimation.Value * sourceWidth);
			}
			else
			{
				int subtraction = (int)Math.Floor(titleAnimation.Value * sourceWidth);
				int diff = sourceWidth - subtraction;
				sourcerec.X += diff;
				sourcerec.Width = subtraction;
				titleOrigin.X -= diff;
			}

			sourcerec.Width = (int)Math.Floor(titleAnimation.Value * sourceWidth);

			// The faint full copy is scaled by alpha * titleAlpha * ((1 - t) * 0.6 + 0.4); with
			// both alphas at 1, it goes from 1 at t = 0 down to 0.4 at t = 1.
			sB.Draw(menuSheet.Texture, new Vector2(640, 340), titleAnim.GetRectangle(), c * (alpha * titleAlpha.Value * ((1f - titleAnimation.Value) * 0.6f + 0.4f)), 0f, titleAnim.GetOrigin(), titleScale, SpriteEffects.None, 1);

			sB.Draw(menuSheet.Texture, new Vector2(640, 340) + posOffset, sourcerec, c * alpha * titleAlpha.Value, 0f, titleOrigin, titleScale, SpriteEffects.None, 1);


			pressText.Draw(sB, alpha * textAlpha.Value);

			sB.End();
		}
	}
}
