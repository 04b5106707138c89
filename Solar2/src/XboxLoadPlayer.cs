/*
 * Shows an animated loading label. Update accumulates elapsed time and, every quarter second,
 * moves currentTick through 0 to 6 before wrapping to 0. Draw rewrites the text to "Loading" plus
 * that many dots and draws it in menu space with TransitionAlpha as its alpha. Zero-length
 * transitions make the screen appear and vanish at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
	class XboxLoadPlayer : GameScreen
	{
		TextBox loadingBox;
		int currentTick = 0;
		float currentTime = 0f;
		public XboxLoadPlayer()
		{
			TransitionOnTime = TimeSpan.FromSeconds(0);
			TransitionOffTime = TimeSpan.FromSeconds(0);
			Rumbler.DisableRumble();
		}

		public override void LoadContent()
		{
			var main = (Main)Main;
			
			loadingBox = new TextBox(Main.FontsContent["venus_30"]) {  Position = new Vector2(960, 580), Scale = 0.62f};
		}

		public override void UnloadContent()
		{
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
			var elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
			currentTime += elapsed;
			// The timer resets to 0 instead of subtracting 0.25, so leftover time is dropped: a
			// frame reaching 0.26 fires one tick and loses 0.01.
			if (currentTime > 0.25f)
			{
				currentTime = 0f;
				currentTick++;
				// After tick 6 the increment gives 7, which wraps to 0, so there are seven states
				// and the cycle takes 1.75 s.
				if (currentTick > 6)
					currentTick = 0;
			}
		}

		public override void Draw(GameTime gameTime)
		{
			switch (currentTick)
			{
				case 0:
					// Remove(0, Length) empties the builder before the new text is appended.
					loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
					loadingBox.TextBuilder.Append("Loading");
					break;
				case 1:
					loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
					loadingBox.TextBuilder.Append("Loading.");
					break;
				case 2:
					loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
					loadingBox.TextBuilder.Append("Loading..");
					break;
				case 3:
					loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
					loadingBox.TextBuilder.Append("Loading...");
					break;
				case 4:
					loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
					loadingBox.TextBuilder.Append("Loading....");
					break;
				case 5:
					loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
					loadingBox.TextBuilder.Append("Loading.....");
					break;
				case 6:
					loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
					loadingBox.TextBuilder.Append("Loading......");
					break;
			}
			var sB = Main.SpriteBatch;
			sB.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix());

			// Alpha is refreshed every frame so the label follows the screen's transition state.
			loadingBox.Alpha = TransitionAlpha;
			loadingBox.Draw(sB);

			sB.End();
		}
	}
}
