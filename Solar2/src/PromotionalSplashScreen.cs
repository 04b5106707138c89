/*
 * Plays a promotional splash in menu space: a background image that fades and grows in, a title
 * sprite revealed by a wipe that alternates direction over a dim full copy, and two centred lines
 * of outlined text. The constructor builds a Script of timed events that reset and retarget the
 * EasedFloat fields. LoadContent loads the sprite sheets, texture and text boxes, then starts the
 * script. Nothing moves until a menu-select press sets begunAnimations; from then on, Update steps
 * the script and the eased values every frame. Draw turns those values into alphas, a background
 * scale and the title's visible source width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
	class PromotionalSplashScreen : GameScreen
	{
		ContentManager splashScreenContent;
		SpriteSheet menuSheet, gameplaySheet;
		Anim titleAnim;
		const string message = null;
		const string distrib = "Steam - PC - Mac - Linux - Android - iOS";
		const string site = "velrotec.com/solar";
		int characterCount = 0;

		Texture2D splashBackground = null, entityTexture = null;
		TextBox distributors, siteBox, messageTextBox;
		EasedFloat messageTransition = new EasedFloat(1, Ease.quartEaseOut), backgroundAlpha = new EasedFloat(2, Ease.cubicEaseOut), titleAlpha = new EasedFloat(2, Ease.quadEaseInOut), textAlpha = new EasedFloat(3, Ease.quadEaseInOut),
			backgroundScale = new EasedFloat(2, Ease.cubicEaseOut), titleAnimation = new EasedFloat(3, Ease.linear);

		Script splashScript;

		/// <summary>
		/// animatingRight picks which edge the title wipe grows from and flips after each sweep.
		/// begunAnimations stays false until the first menu-select press, and until then Update
		/// returns right after base.Update.
		/// </summary>
		bool animatingRight = false, begunAnimations = false;

		public PromotionalSplashScreen()
		{
			TransitionOnTime = TimeSpan.FromSeconds(.2);
			TransitionOffTime = TimeSpan.FromSeconds(.2);
			Rumbler.DisableRumble();

			splashScript = new Script(true);
			// Timeline once Update starts advancing the script: at 0 s the three alphas are reset,
			// the background fades to 1 over 3 s and its scale eases from 0 to 1 over 5 s. After
			// Wait(3) the background dims to 0.3 over 4 s and the title fades in with a new sweep.
			// After Wait(4), near 7 s, the text fades in over 2 s.
			splashScript.Event(delegate
			{
				backgroundAlpha.AbsoluteValue = 0;
				titleAlpha.AbsoluteValue = 0;
				textAlpha.AbsoluteValue = 0;

				backgroundAlpha.TransitionTime = 3;
				backgroundAlpha.Value = 1;

				backgroundScale.TransitionTime = 5;
				backgroundScale.AbsoluteValue = 0;
				backgroundScale.Value = 1;
			});

			splashScript.Wait(3);

			splashScript.Event(delegate
			{
				backgroundAlpha.EaseFunction = new EaseFunction(Ease.quadEaseOut);
				backgroundAlpha.Value = .3f;
				backgroundAlpha.TransitionTime = 4;
			});

			splashScript.Event(delegate
			{
				titleAlpha.TransitionTime = 3;
				titleAlpha.Value = 1;

				titleAnimation.AbsoluteValue = 0;
				titleAnimation.Value = 1;
			});

			splashScript.Wait(4);
			splashScript.Event(delegate
			{
				textAlpha.TransitionTime = 2;
				textAlpha.Value = 1;
			});

			splashScript.EndBuild();
		}

		public override void LoadContent()
		{
			// A ContentManager owned by this screen lets UnloadContent release the sheets and
			// splash texture without touching content loaded elsewhere.
			splashScreenContent = new ContentManager(Main.Services, "Content");

			menuSheet = splashScreenContent.Load<SpriteSheet>("Menus/menus");
			gameplaySheet = splashScreenContent.Load<SpriteSheet>("Gameplay/gameplay");

			splashBackground = splashScreenContent.Load<Texture2D>("splash_screen");

			messageTextBox = new TextBox(Main.FontsContent["venus_30"]) { Position = new Vector2(300, 310), TextColor = Color.LightGray, ScaleVector = new Vector2(0.7f, 1) * 0.7f };

			distributors = new TextBox(Main.FontsContent["venus_30"]) { Text = distrib, TextColor = MenuScreen.SolarYellow, Position = new Vector2(0, 400), ScaleVector = new Vector2(1.2f, 1.2f), TextAlign = Align.Center, Width = 1280 };
			distributors.SetOutline(2, Color.Black);

			siteBox = new TextBox(Main.FontsContent["venus_30"]) { Text = site, TextColor = Color.White, Position = new Vector2(0, 470), ScaleVector = new Vector2(0.8f, 0.9f), TextAlign = Align.Center, Width = 1280 };
			siteBox.SetOutline(2, Color.Black);

			messageTransition.AbsoluteValue = 0;
			titleAnim = menuSheet.GetAnim(60);

			// The sweep is primed here as well as in the script, so the wipe is already in motion
			// on the first frame Update advances it.
			titleAnimation.AbsoluteValue = 0;
			titleAnimation.Value = 1;

			// The script is started now but only advances from Update, which waits for the first
			// menu-select press.
			splashScript.Start();
		}

		public override void UnloadContent()
		{
			if (splashScreenContent != null)
				splashScreenContent.Unload();
		}

		public override void HandleInput(InputState input)
		{
			PlayerIndex playerIndex2;

			// The first press aims messageTransition at 1 and starts the animations; every later
			// press aims it back at 0.
			if (input.IsMenuSelect(null, out playerIndex2))
			{
				var main = (Main)Main;
				if (!begunAnimations)
					messageTransition.Value = 1;
				else
					messageTransition.Value = 0;
				begunAnimations = true;
			}
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			var elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

			if (!begunAnimations)
			{
				return;
			}
			messageTransition.Update(elapsed);
			characterCount++;

			splashScript.Update(elapsed);

			textAlpha.Update(elapsed);
			backgroundAlpha.Update(elapsed);
			titleAlpha.Update(elapsed);
			textAlpha.Update(elapsed);
			titleAnimation.Update(elapsed);
			backgroundScale.Update(elapsed);

			// Checking above 0.99 restarts the sweep once it is nearly done: titleAnimation is
			// reset to 0 and aimed at 1 again. animatingRight flips, so the next wipe runs from
			// the other edge.
			if (titleAnimation.Value > .99f)
			{
				titleAnimation.AbsoluteValue = 0;
				titleAnimation.Value = 1;
				animatingRight = !animatingRight;
			}
		}

		public override void Draw(GameTime gameTime)
		{
			Main.SetFullScreenViewport();
			var sB = Main.SpriteBatch;
			// All positions below are in menu coordinates set by this matrix, which is why the
			// screen centre is used as (640, 360).
			sB.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix());

			if (entityTexture != null)
			{
				var sourceRec = new Rectangle(0, 0, entityTexture.Width, entityTexture.Height);
				sourceRec.Width = (int)Math.Ceiling(sourceRec.Width * messageTransition.Value);
				sB.Draw(entityTexture, new Vector2(120, 310), sourceRec, Color.White * messageTransition.Value * 0.7f, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
			}
			if (!String.IsNullOrEmpty(message))
			{
				int characters = (int)Math.Ceiling(message.Length * messageTransition.Value);
				characters = characterCount;
				if (characters > message.Length) characters = message.Length;

				messageTextBox.TextBuilder.Remove(0, messageTextBox.TextBuilder.Length);
				messageTextBox.TextBuilder.Append(message, 0, characters);

				messageTextBox.Draw(sB, messageTransition.Value);
			}
			var splashCenter = new Vector2(splashBackground.Width / 2f, splashBackground.Height / 2f);

			// Lerp from 10/15 (about 0.667) at backgroundScale 0 to 0.6933 at 1, a growth of about
			// 4 percent; at 0.5 the scale is 0.68.
			var bg_scale = MathHelper.Lerp((10f / 15f), 0.6933333f, backgroundScale.Value);

			
			// Using the texture centre as origin keeps the image centred on (640, 360) while
			// bg_scale changes.
			sB.Draw(splashBackground, new Vector2(640, 360), null, Color.White * backgroundAlpha.Value * 1f, 0, splashCenter, bg_scale, SpriteEffects.None, 1.0f);

			var posOffset = new Vector2(0, 0);

			Rectangle sourcerec = titleAnim.GetRectangle();
			int sourceWidth = sourcerec.Width;
			Vector2 titleOrigin = titleAnim.GetOrigin();
			float titleScale = .82f;
			Vector2 titlePos = new Vector2(640, 260);

			// The wipe shows titleAnimation's fraction of the frame. With a 400-pixel frame at
			// 0.25, the right-moving case keeps X and draws the left 100 pixels. The other case
			// gets diff = 300, shifts X and pulls origin X back by 300, so the rightmost 100
			// pixels land where they sit in the full sprite.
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

			// A full, fainter copy sits under the wipe. Its alpha is titleAlpha times (1 - t) *
			// 0.6 + 0.4, so t = 0 gives 1, t = 0.5 gives 0.7 and t = 1 gives 0.4.
			sB.Draw(menuSheet.Texture, titlePos, titleAnim.GetRectangle(), Color.White * (1 * titleAlpha.Value * ((1f - titleAnimation.Value) * 0.6f + 0.4f)), 0f, titleAnim.GetOrigin(), titleScale, SpriteEffects.None, 1);

			sB.Draw(menuSheet.Texture, titlePos + posOffset, sourcerec, Color.White * 1 * titleAlpha.Value, 0f, titleOrigin, titleScale, SpriteEffects.None, 1);
			// Both text lines share textAlpha, so they fade in together at the end of the script.
			distributors.Draw(sB, textAlpha.Value);
			siteBox.Draw(sB, textAlpha.Value);
			sB.End();
		}
	}
}
