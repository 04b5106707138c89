#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
#endregion

namespace Solar2
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Texts are kept until LoadContent, because the font is only available once content is
        /// loaded.
        /// </summary>
        string messageTxt;
        string aTxt;
        string bTxt;

        TextBox messageBox;
        ControlMenuItem aTextBox;
        ControlMenuItem bTextBox;

        Vector2 messageBoxPosition = new Vector2(190, 230);

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a message box with the given message and the texts
        /// for its accept and cancel options.
        /// </summary>
        public MessageBoxScreen(string message, string aText, string bText)
        {
            messageTxt = message;
            aTxt = aText;
            bTxt = bText;

            // As a popup the screen lies over the one that opened it instead of replacing it.
            IsPopup = true;
        }


        /// <summary>
        /// Loads the message text and option items for the confirmation dialog.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            string controlText = string.Empty;
            string controlTextB = string.Empty;

            if (Solar2.Main.XboxControls)
            {
                controlText = Strung.Get("message_selectx");
                controlTextB = Strung.Get("message_cancelx");
            }
            else
            {
                controlText = Strung.Get("message_selectt");
                controlTextB = Strung.Get("message_cancelt");
            }

            messageBox = new TextBox(menuFont, messageTxt, GetSize(FontSize.Large), 900);
            messageBox.Position = messageBoxPosition;
            messageBox.WrapText();
            messageBox.SetOutline(1, OutlineColor);

            // An empty or null option text means no item for that choice, so a one-button box is
            // built by passing one text empty.
            if (!string.IsNullOrEmpty(aTxt))
            {
                aTextBox = new ControlMenuItem(new MenuItemSelected(ATxtClicked), menuFont, aTxt,
                  controlText);
                aTextBox.Position = messageBoxPosition + new Vector2(120, 130);
                aTextBox.ControlHitArea(17, 17, 12, 10);
                aTextBox.SetAudio(Main.GlobalAudio, "menu_rollover", "menu_select");
            }

            if (!string.IsNullOrEmpty(bTxt))
            {
                bTextBox = new ControlMenuItem(new MenuItemSelected(BTxtClicked), menuFont, bTxt,
                  controlTextB);
                bTextBox.Position = messageBoxPosition + new Vector2(120, 205);
                bTextBox.ControlHitArea(17, 17, 12, 10);
                bTextBox.SetAudio(Main.GlobalAudio, "menu_rollover", "menu_back");
            }
        }



        #endregion

        #region Handle Input

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (aTextBox != null)
            {
                aTextBox.Update(time);
            }

            if (bTextBox != null)
            {
                bTextBox.Update(time);
            }
        }

        /// <summary>
        /// Keyboard and pad select or cancel act even when no item is drawn for that choice; the
        /// cue is played only when the item exists.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput((input));

            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                if (aTextBox != null)
                    aTextBox.PlaySelectedCue();

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                if (bTextBox != null)
                    bTextBox.PlaySelectedCue();

                ExitScreen();
            }
        }

        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            if (aTextBox != null)
            {
                aTextBox.MouseInput(mousePosition, mouseClicked);
            }

            if (bTextBox != null)
            {
                bTextBox.MouseInput(mousePosition, mouseClicked);
            }
        }

        /// <summary>
        /// Mouse clicks carry no player, so PlayerIndex.One is reported to handlers.
        /// </summary>
        void ATxtClicked()
        {
            // Raise the accepted event, then exit the message box.
            if (Accepted != null)
                Accepted(this, new PlayerIndexEventArgs(PlayerIndex.One));

            ExitScreen();
        }


        void BTxtClicked()
        {
            // Raise the cancelled event, then exit the message box.
            if (Cancelled != null)
                Cancelled(this, new PlayerIndexEventArgs(PlayerIndex.One));

            ExitScreen();
        }

        #endregion

        #region Drawing

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // Dims whatever is beneath, which stays visible because this screen is a popup.
            Main.FadeBackBufferToBlack((int)TransitionAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                                null, null, null, null,
                                (base.Main as Main).GetMenuMatrix(this));

            messageBox.Draw(spriteBatch, localAlpha);

            if (aTextBox != null)
            {
                aTextBox.Draw(spriteBatch, menuSheet, localAlpha);
            }

            if (bTextBox != null)
            {
                bTextBox.Draw(spriteBatch, menuSheet, localAlpha);
            }

            spriteBatch.End();
        }


        #endregion
    }
}
