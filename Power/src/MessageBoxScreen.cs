/*
 * A popup screen that waits for a menu select or cancel from its controlling player, raises
 * Accepted or Cancelled with the index of the player who pressed, and then exits. Its drawing only
 * darkens the screens beneath it. WrapText breaks text into lines greedily, using widths measured
 * with a given font.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Text;

namespace Power
{
    public class MessageBoxScreen : GameScreen
    {
        string message;
        string aText;
        string bText;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public MessageBoxScreen(string message)
            : this(message, "OK", "")
        { }

        public MessageBoxScreen(string message, string aText, string bText)
        {
            this.message = message;
            this.aText = aText;
            this.bText = bText;
            // Set so that the screen is handled as a popup.
            IsPopup = true;
        }

        public override void LoadContent()
        {
            ContentManager content = Main.Content;
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Select is checked first, so if one frame reports both, only Accepted fires. Handlers
            // run before ExitScreen.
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

        public string WrapText(SpriteFont spriteFont, string text, float maxLineWidth)
        {
            // Greedy wrap: each word is appended with a trailing space, and a word that would
            // bring the line to maxLineWidth or beyond starts a new line. Example with
            // maxLineWidth 100, space width 5 and word widths 40, 40, 30: the first two fit (line
            // width 45, then 90), while the third would reach 120, so it starts a new line of
            // width 35.
            string[]       words           = text.Split(' ');
            StringBuilder  sb              = new StringBuilder();
            float          lineWidth       = 0f;
            float          spaceWidth      = spriteFont.MeasureString(" ").X;

            foreach (string word in words) {
                Vector2 size = spriteFont.MeasureString(word);

                // A first word wider than the limit is still preceded by a newline, and a single
                // word is never split, however wide.
                if (lineWidth + size.X < maxLineWidth) {
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else {
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                }
            }

            return sb.ToString();
        }

        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            Main.DrawScreenTexture(Color.Black, TransitionAlpha * 2f / 3f);
        }
    }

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
}
