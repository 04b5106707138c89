using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Power;

namespace Solar2
{
  /// <summary>
  /// A popup message box that just reports an error message
  /// </summary>
  class MessageErrorScreen : MenuScreen
  {
    /// <summary>
    /// Full-screen error notice. Any key, any gamepad button, a click or a tap closes the screen
    /// and exits the game.
    /// </summary>
    string titleMessage;
    string errorMessage;

    SpriteFont font;

    #region Initialization

    /// <summary>
    /// Constructor
    /// </summary>
    public MessageErrorScreen(string titleMessage, string errorMessage)
    {
      // Appears at once; only the transition off keeps the inherited 0.2 seconds.
      this.TransitionOnTime = TimeSpan.Zero;

      this.titleMessage = titleMessage;
      this.errorMessage = errorMessage;
      base.IsPopup = true;
    }


    /// <summary>
    /// Loads graphics content for this screen. This uses the shared ContentManager
    /// provided by the Game class, so the content will remain loaded forever.
    /// Whenever a subsequent MessageBoxScreen tries to load this same content,
    /// it will just get back another reference to the already loaded data.
    /// </summary>
    public override void LoadContent()
    {
      base.LoadContent();

      font = Main.debugFont;

      // Appended in LoadContent, so loading the content twice would add the exit line twice.
      titleMessage += "\nPress any <Key> or <Button> or <Tap> to Exit\n";
      
      // Wrapped to 1000 pixels at scale 1, but drawn at scale 1.2, so a wrapped line can reach
      // about 1200 pixels wide.
      errorMessage = Power.TextBox.WrapText(font, errorMessage, 1000, 1.0f, false);

    }

    #endregion

    #region Update and Draw

    /// <summary>
    /// Updates the error screen.
    /// </summary>
    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
      base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }

    /// <summary>
    /// Responds to user input, accepting or cancelling the message box.
    /// </summary>
    public override void HandleInput(InputState input)
    {

      // The keyboard is polled directly instead of through InputState, so any held key counts,
      // including one that was already down when the screen opened.
      if (Keyboard.GetState().GetPressedKeys().Length != 0)
      {
        ExitScreen();
        Main.Exit();
      }
      else
      {

        // Gamepad
        for (int i = 0; i < 4; ++i)
        {
          GamePadState gamePadState = GamePad.GetState((PlayerIndex)i);

          foreach (Buttons button in Enum.GetValues(typeof(Buttons)))
          {
            if (gamePadState.IsButtonDown(button))
            {
              ExitScreen();
              Main.Exit();
              // Returns early so Exit is not requested again for another held button in the same
              // frame.
              return;
            }
          }
        }

        // Else Detect Menu Select/Back to kill screen
        PlayerIndex playerIndex;

        if (input.IsMenuSelect(ControllingPlayer, out playerIndex)
          || input.IsLeftMouseClickUp() || input.IsTapClickUp()
          || input.IsMenuCancel(ControllingPlayer, out playerIndex))
        {
          ExitScreen();
          Main.Exit();
        }

      }
    }

    public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
    {

      // Black fill at the transition alpha, then a dark grey panel with a 5-pixel margin.
      Main.DrawScreenTexture(Color.Black, this.TransitionAlpha);

      spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));

      spriteBatch.Draw(Power.PowerMain.BlankTexture, new Rectangle(5, 5, 1270, 710), new Color(40, 40, 40));

      spriteBatch.DrawString(font, titleMessage, new Vector2(30, 30), new Color(255, 100, 100), 0.0f, Vector2.Zero, 1.2f, SpriteEffects.None, 0);

      spriteBatch.DrawString(font, errorMessage, new Vector2(30, 110), Color.White, 0.0f, Vector2.Zero, 1.2f, SpriteEffects.None, 0);

      spriteBatch.End();

    }

    #endregion

  }
}
