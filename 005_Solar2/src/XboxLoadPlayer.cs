/*
 * Shows an animated "Loading" text with zero to six trailing dots. Update advances a tick counter
 * every quarter second and wraps it after 6. Draw rebuilds the text from that tick and draws it
 * through the menu matrix, faded by the screen's transition alpha.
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
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Solar2;
using Power;
using Power.Core;

namespace Solar2
{
	class XboxLoadPlayer: GameScreen
	{
		TextBox loadingBox;
		int currentTick;
		float currentTime;

		/// <summary>
		/// Transitions are instant, and vibration is set to zero on all four player indices when
		/// the screen is created.
		/// </summary>
		public XboxLoadPlayer() : base()
		{
			TransitionOnTime = TimeSpan.FromSeconds(0);
			TransitionOffTime = TimeSpan.FromSeconds(0);
			for (int i = 0; i < 4; i++)
			{
					GamePad.SetVibration((PlayerIndex)i, 0f, 0f);
			}
		}

		public override void LoadContent()
		{
			Main game = (Main)Main;

			// Uses the venus_30 font scaled by 0.62; the position is in menu-matrix coordinates.
			loadingBox = new TextBox(Main.FontsContent["venus_30"], null, new Vector2(0.62f));
			loadingBox.Position = new Vector2(960, 580);
		}
		
		public override void UnloadContent()
		{
			
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			float count = (float)gameTime.ElapsedGameTime.TotalSeconds;

			currentTime += count;

			// After more than 0.25 s the timer resets to zero, dropping any leftover time, so the
			// seven-step cycle takes a little over 1.75 s.
			if (currentTime > 0.25f)
			{
				currentTime = 0.0f;

				currentTick++;
				if (currentTick > 6)
				{
					currentTick = 0;
				}
			}
		}

		/// <summary>
		/// Clears and refills the shared text builder each frame from currentTick: 0 gives
		/// "Loading" and 6 gives six dots.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			switch (currentTick)
			{
				case 0:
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

			SpriteBatch spriteBatch = Main.SpriteBatch;
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix());
			// TransitionAlpha is divided by 255 for the text box's alpha.
			loadingBox.Alpha = TransitionAlpha / 255.0f;
			loadingBox.Draw(spriteBatch);
			spriteBatch.End();
		}
	}
}
