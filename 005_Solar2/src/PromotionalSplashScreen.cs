/*
 * Shows a timed promotional splash: a background that fades in while slowly growing, a title that
 * wipes across itself again and again, and two centred lines of text that fade in last. The
 * constructor queues a Script of timed events that set targets on several EasedFloat values.
 * LoadContent loads the assets and starts the script, Update advances the script and the eases,
 * and Draw reads the eased values for alpha, scale and clipping. Nothing moves until the first
 * menu-select press, because Update returns before advancing anything until then.
 */
using System;
using System.Collections.Generic;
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
	class PromotionalSplashScreen : GameScreen
	{
		/// <summary>
		/// A private content manager, so UnloadContent releases only the assets this screen loaded.
		/// </summary>
		private ContentManager splashScreenContent;
		private SpriteSheet menuSheet;
		SpriteSheet gameplaySheet;

		private Anim titleAnim;
		private Texture2D splashBackground;
		private TextBox distributors;
		private TextBox siteBox;
		private TextBox messageTextBox;
		/// <summary>
		/// Drives the wipe-in width and fade of the optional entity texture and message.
		/// LoadContent starts it at 0, and menu-select presses set its target.
		/// </summary>
		private EasedFloat messageTransition = new EasedFloat(1, Ease.quartEaseOut);
		private Texture2D entityTexture = null;
		/// <summary>
		/// Counts the frames updated since the animations began. Draw uses it as the number of
		/// message characters to show.
		/// </summary>
		int characterCount;
		const string message = null;

		const string distrib = "Steam - XBLIG - PC";
		const string site = "studio.example/game";

		Script splashScript;

		EasedFloat backgroundAlpha = new EasedFloat(2, Ease.cubicEaseOut);
		EasedFloat titleAlpha = new EasedFloat(2, Ease.quadEaseInOut);
		EasedFloat textAlpha = new EasedFloat(3, Ease.quadEaseInOut);
		EasedFloat backgroundScale = new EasedFloat(2, Ease.cubicEaseOut);

		public PromotionalSplashScreen()
		{
			this.TransitionOnTime = TimeSpan.FromSeconds(0.2);
			this.TransitionOffTime = TimeSpan.FromSeconds(0.2);

			// Stops vibration on all four controller slots.
			for (int i = 0; i < 4; i++)
			GamePad.SetVibration((PlayerIndex)i, 0, 0);

			// Timeline in seconds of script time: at 0 the background fades in, at 3 it dims and
			// the title appears, at 7 the text appears.
			splashScript = new Script(true);
			// All three alphas snap to 0. The background then eases to full over 3 s while its
			// scale eases from 0 to 1 over 5 s.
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

			// At 3 s the background eases down to 30% so the title stands out against it.
			splashScript.Event(delegate
			{
				backgroundAlpha.EaseFunction = Ease.quadEaseOut;
				backgroundAlpha.Value = 0.3f;
				backgroundAlpha.TransitionTime = 4;
			});

			// The title fades in over 3 s, and its wipe restarts from empty so the first sweep
			// plays as it appears.
			splashScript.Event(delegate
			{
				titleAlpha.TransitionTime = 3;
				titleAlpha.Value = 1;
				titleAnimation.AbsoluteValue = 0;
				titleAnimation.Value = 1;
			});

			splashScript.Wait(4);

			// At 7 s the distributor and site lines fade in, finishing at about 9 s.
			splashScript.Event(delegate
			{
				textAlpha.TransitionTime = 2;
				textAlpha.Value = 1;
			});

			splashScript.EndBuild();
		}

		/// <summary>
		/// Linear 0-to-1 progress of one title sweep over 3 s. Update restarts it and flips
		/// animatingRight each time a sweep completes, so the sweep alternates direction.
		/// </summary>
		EasedFloat titleAnimation = new EasedFloat(3, Ease.linear);
		bool animatingRight = false;

		bool begunAnimations = false;

		public override void LoadContent()
		{
			splashScreenContent = new ContentManager(Main.Services, "MonoContent");

			menuSheet = splashScreenContent.Load<SpriteSheet>("Menus/menus");
			gameplaySheet = splashScreenContent.Load<SpriteSheet>("Gameplay/gameplay");
			splashBackground = splashScreenContent.Load<Texture2D>("splash_screen");

			messageTextBox = new TextBox(Main.FontsContent["venus_30"], message, new Vector2(0.7f, 1.0f) * 0.7f);
			messageTextBox.Position = new Vector2(300, 310);
			messageTextBox.Color = Color.LightGray;

			// Each line gets a box 1280 wide, centred across the menu space.
			distributors = new TextBox(Main.FontsContent["venus_30"], distrib, new Vector2(1.2f, 1.2f), 1280, TextBoxAlign.Center);
			distributors.Color = MenuScreen.SolarYellow;
			distributors.Position = new Vector2(0, 400);
			distributors.SetOutline(2, Color.Black);

			siteBox = new TextBox(Main.FontsContent["venus_30"], site, new Vector2(0.8f, 0.9f), 1280, TextBoxAlign.Center);
			siteBox.Color = Color.White;
			siteBox.Position = new Vector2(0, 470);
			siteBox.SetOutline(2, Color.Black);

			messageTransition.AbsoluteValue = 0;

			// Takes the title frame from the menu sprite sheet. Its rectangle and origin are what
			// Draw clips for the sweep.
			titleAnim = menuSheet.GetAnim(60);

			titleAnimation.AbsoluteValue = 0;
			titleAnimation.Value = 1;

			// Playback starts only after the fields the events touch are set up, but it advances
			// only once Update gets past its gate.
			splashScript.Start();
		}

		public override void UnloadContent()
		{
			if (splashScreenContent != null)
				splashScreenContent.Unload();
		}

		public override void HandleInput(InputState input)
		{
			PlayerIndex player;
			// The first press starts all animation and opens the message wipe. Every later press
			// sets the wipe's target back to 0.
			if (input.IsMenuSelect(null, out player))
			{
				if (!begunAnimations)
				{
					messageTransition.Value = 1;
				}
				else
				{
					messageTransition.Value = 0;
				}
				begunAnimations = true;
			}
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

			// Until the first press, the script clock and every ease stay where the constructor
			// and LoadContent left them.
			if (!begunAnimations)
				return;

			messageTransition.Update(elapsed);
			characterCount++;

			splashScript.Update(elapsed);
			textAlpha.Update(elapsed);
			backgroundAlpha.Update(elapsed);
			titleAlpha.Update(elapsed);
			textAlpha.Update(elapsed);
			titleAnimation.Update(elapsed);
			backgroundScale.Update(elapsed);

			// Once a sweep nearly completes (above 0.99), it snaps back to 0 and runs again in the
			// other direction.
			if (titleAnimation.Value > 0.99f)
			{
				titleAnimation.AbsoluteValue = 0;
				titleAnimation.Value = 1;
				animatingRight = !animatingRight;
			}


		}

		public override void Draw(GameTime gameTime)
		{
			Main.SetFullScreenViewport();
			SpriteBatch batch = Main.SpriteBatch;
			batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix());

			// The source width follows messageTransition, so the texture wipes in from its left
			// edge. For example, a 200 px texture at 0.5 shows its left 100 px at 35% opacity.
			if (entityTexture != null)
			{
				Rectangle rect = new Rectangle(0, 0, entityTexture.Width, entityTexture.Height);
				rect.Width = (int)Math.Ceiling(rect.Width * messageTransition.Value);

				batch.Draw(entityTexture, new Vector2(120, 310), rect, Color.White * messageTransition.Value * 0.7f, 0f,
					Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
			}

			if (!String.IsNullOrEmpty(message))
			{
				// The shown prefix length ends up as characterCount, one character per updated
				// frame, capped at the message length.
				int length = (int)Math.Ceiling(message.Length * messageTransition.Value);
				length = characterCount;
				if (length > message.Length)
					length = message.Length;

				// The builder is emptied and refilled every frame, so the text box always holds
				// exactly the current prefix.
				messageTextBox.TextBuilder.Remove(0, messageTextBox.TextBuilder.Length);
				messageTextBox.TextBuilder.Append(message, 0, length);
				messageTextBox.Draw(batch, messageTransition.Value);
			}

			Vector2 size = new Vector2(splashBackground.Width / 2f, splashBackground.Height / 2f);
			// The background, centred on the 1280x720 space, grows from 2/3 scale to a slightly
			// larger size as backgroundScale eases to 1.
			float scale = MathHelper.Lerp(2.0f / 3.0f, 0.6933333f, backgroundScale.Value);
			batch.Draw(splashBackground, new Vector2(1280 / 2, 720 / 2), null, Color.White * backgroundAlpha.Value * 1f, 0,
				size, scale, SpriteEffects.None, 1);

			Vector2 shift = new Vector2(0, 0);

			Rectangle rec = titleAnim.GetRectangle();
			int recWidth = rec.Width;

			Vector2 origin = titleAnim.GetOrigin();
			float titleScale = 0.82f;
			Vector2 pos = new Vector2(1280 / 2, 260);

			// A rightward sweep keeps the left edge fixed and widens the source rectangle.
			if (animatingRight)
			{
				rec.Width = (int)Math.Floor(titleAnimation.Value * recWidth);
			}
			else
			{
				// A leftward sweep shows the right-hand part instead. For example, with recWidth
				// 400 at progress 0.25, the width is 100, the rectangle moves 300 px right, and
				// the origin moves 300 px left so that slice stays in place.
				int width = (int)Math.Floor(titleAnimation.Value * recWidth);
				int diff = recWidth - width;
				rec.X += diff;
				rec.Width = width;
				origin.X -= diff;
			}

			rec.Width = (int)Math.Floor(titleAnimation.Value * recWidth);

			// A faint full title sits underneath. Its alpha factor falls from 1.0 at progress 0 to
			// 0.4 at progress 1.
			batch.Draw(menuSheet.Texture, pos, titleAnim.GetRectangle(), Color.White * (1 * titleAlpha.Value * ((1 - titleAnimation.Value) * 0.6f + 0.4f)), 0,
				titleAnim.GetOrigin(), titleScale, SpriteEffects.None, 1);

			// The swept slice is drawn at full title alpha on top of the faint copy.
			batch.Draw(menuSheet.Texture, pos + shift, rec, Color.White * 1 * titleAlpha.Value, 0,
				origin, titleScale, SpriteEffects.None, 1);

			distributors.Draw(batch, textAlpha.Value);
			siteBox.Draw(batch, textAlpha.Value);

			batch.End();
		}
	}
}
