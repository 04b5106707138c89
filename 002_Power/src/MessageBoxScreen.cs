/*
 * Shows a popup message and turns the controlling player's select or cancel input into Accepted or
 * Cancelled events, after which the screen exits itself. PlayerIndexEventArgs carries which player
 * answered so handlers can act for that player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using System;
using Framework = Microsoft.Xna.Framework;
using System.Text;
using ExternalEngines;

namespace Power
{
#region EventArgs

    public class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }

#endregion

    public class MessageBoxScreen : GameScreen
    {
        string message;
        string aText;
        string bText;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public MessageBoxScreen(string message) : this(message, "OK", string.Empty)
        {
        }

        public MessageBoxScreen(string message, string aText, string bText)
        {
            this.message = message;
            this.aText = aText;
            this.bText = bText;

            IsPopup = true;
        }

        public override void LoadContent()
        {
            ContentManager content = Main.Content;
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Select is checked first, so one call raises at most one event, and the event fires
            // before ExitScreen is called.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        /// <summary>
        /// Greedy word wrap: a word stays on the line while line width plus its width is under
        /// maxLineWidth, otherwise a newline goes before it. Example: maxLineWidth 100, space 5,
        /// three 40-wide words: widths 45, then 90, then 90 + 40 = 130, so the third starts a new
        /// line at 45. Every word keeps a trailing space.
        /// </summary>
        public string WrapText(SpriteFont spriteFont, string text, float maxLineWidth)
        {
            string[] words = text.Split(' ');

            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;

            float spaceWidth = spriteFont.MeasureString(" ").X;

            foreach (string word in words)
            {
                Vector2 size = spriteFont.MeasureString(word);

                if (lineWidth + size.X < maxLineWidth)
                {
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                }
            }

            return sb.ToString();
        }

        public override void Draw(GameTime gameTime)
        {
            // Dims the screens below to two thirds of this screen's transition alpha, so the fade
            // tracks the box coming on and going off.
            Main.FadeBackBufferToBlack((TransitionAlpha * 2) / 3);
        }
    }
}
