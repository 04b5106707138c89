/*
 * A standalone XNA game that shows a title and an error message on a grey panel and exits when any
 * keyboard key or gamepad button is pressed. The constructor stores the text and display mode.
 * LoadContent runs once the graphics device exists; it sizes the window, loads the font and
 * word-wraps the message, so Draw only has to render it. Mode 0 uses a 1280×720 window and adds an
 * exit hint to the title; any other mode keeps the device settings and sizes the panel to the
 * current display mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using System.Text;
using Microsoft.Xna.Framework.Input.Touch;


namespace ExceptionCatcher
{
	public class ExceptionCatcher : Microsoft.Xna.Framework.Game
	{
		#region Vars
		string titleMessage;
		string errorMessage;
		string fontLink;

		GraphicsDeviceManager graphics;
		SpriteBatch spriteBatch;

		SpriteFont font;
		Texture2D background;

		/// <summary>
		/// Only 0 is tested; any other value takes the non-window path.
		/// </summary>
		int mode = 0; // (0 for window, 1 for fullscreen);
		#endregion

		#region Constructor
		public ExceptionCatcher(string contentDirectory, string fontLink, string titleInformation, string errorMessage, int mode)
		{
			this.fontLink = fontLink;
			this.errorMessage = errorMessage;
			this.mode = mode;
			Content.RootDirectory = contentDirectory;
			graphics = new GraphicsDeviceManager(this);

			titleMessage = titleInformation;
			if (mode == 0)
			{
				titleMessage += "\nPress any <Key> or <Button> or <Tap> to Exit\n";
			}
		}
		#endregion

		#region LoadContent
		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);

			if (mode == 0)
			{
				graphics.IsFullScreen = false;
				graphics.PreferredBackBufferWidth = 1280;
				graphics.PreferredBackBufferHeight = 720;
			}

			graphics.ApplyChanges();

			font = Content.Load<SpriteFont>(fontLink);

			// An 8×8 white texture that Draw stretches and tints to make a flat panel.
			background = new Texture2D(GraphicsDevice, 8, 8);
			Color[] data = new Color[8 * 8];
			for(int i = 0; i < data.Length; i ++)
			{
				data[i] = Color.White;
			}

			background.SetData<Color>(data);

			// Wrapped here because measuring needs the loaded font; the 1200 width leaves a margin
			// inside the 1280-wide window.
			errorMessage = WrapText(font, errorMessage, 1200f, 1f, false);

			base.LoadContent();
		}
		#endregion

		#region Update
		protected override void Update(GameTime gameTime)
		{
			// Any pressed key exits, including one that is already held when this screen starts.
			if (Keyboard.GetState().GetPressedKeys().Length != 0)
			{
				Exit();
			}

			// Checks four player indexes and every value of the Buttons enum.
			for (int i = 0; i < 4; i++)
			{
				GamePadState gamepad = GamePad.GetState((PlayerIndex)i);
				foreach (Buttons b in Enum.GetValues(typeof(Buttons)))
				{
					if (gamepad.IsButtonDown(b))
						Exit();
				}
			}

			base.Update(gameTime);
		}
		#endregion

		#region Draw
		protected override void Draw(GameTime gameTime)
		{
			graphics.GraphicsDevice.Clear(Color.Black);

			spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);

			if (mode == 0)
			{
				// The panel is inset by 5 pixels on each side of the 1280×720 window.
				spriteBatch.Draw(background, new Rectangle(5, 5, 1270, 710), new Color(40, 40, 40));
			}
			else
			{
				spriteBatch.Draw(background,
					new Rectangle(
						5,
						5,
						GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width - 10,
						GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height - 10),
					new Color(80, 80, 80));
			}

			spriteBatch.DrawString(font, titleMessage, new Vector2(10f, 10f), new Color(255, 100, 100));

			spriteBatch.DrawString(font, errorMessage, new Vector2(10f, 80f), Color.White);

			spriteBatch.End();



			base.Draw(gameTime);
		}
		#endregion

		/// <summary>
		/// Splits on spaces and appends words while the line stays under maxLineWidth, otherwise
		/// starting a new line; every word gets a trailing space. With 1000 used, a 250-wide word
		/// and a max of 1200, it becomes "\n" plus the word, and the width resets to 250 plus a
		/// space.
		/// </summary>
		public static string WrapText(SpriteFont spriteFont, string text,
			float maxLineWidth, float textScaleX, bool clearNewLines)
		{
			string[] words;

			if (clearNewLines)
				words = text.Replace("\n", "").Split(' ');
			else
				words = text.Split(' ');

			StringBuilder sb = new StringBuilder();
			float lineWidth = 0f;

			float spaceWidth = spriteFont.MeasureString(" ").X * textScaleX;

			foreach (string word in words)
			{
				Vector2 size = spriteFont.MeasureString(word);
				size.X *= textScaleX;
				// A word that begins with a newline is measured against a fresh line.
				if (word.StartsWith("\n"))
					lineWidth = 0f;
				if (lineWidth + size.X < maxLineWidth)
				{
					sb.Append(word + " ");
					lineWidth += size.X + spaceWidth;
					// A word that ends with a newline resets the width, so the next word starts on
					// a new line.
					if (word.EndsWith("\n"))
						lineWidth = 0f;
				}
				else
				{
					if (word.EndsWith("\n"))
					{
						// The word's own newline is dropped because a break was just inserted
						// before it.
						string correctedWord = word.Replace("\n", string.Empty);
						sb.Append("\n" + correctedWord + " ");
						lineWidth = size.X + spaceWidth;
					}
					else
					{
						sb.Append("\n" + word + " ");
						lineWidth = size.X + spaceWidth;
					}
				}
			}

			return sb.ToString();
		}
	}
}
