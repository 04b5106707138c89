using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Power;

namespace Solar2
{
  /// <summary>
  /// A popup message box screen
  /// </summary>
  class MessageBoxScreen : MenuScreen
  {
    #region Initialization

    /// <summary>
    /// Two-choice popup. Only one of Accepted or Cancelled fires, and the screen exits right after
    /// it.
    /// </summary>
    public event EventHandler<PlayerIndexEventArgs> Accepted;
    public event EventHandler<PlayerIndexEventArgs> Cancelled;

    string messageTxt;
    string aTxt;
    string bTxt;

    Power.TextBox messageBox;
    ControlMenuItem aTextBox;
    ControlMenuItem bTextBox;

    Vector2 messageBoxPosition = new Vector2(190, 230);

    /// <summary>
    /// Constructor - Takes in a message and two optional messages for the left and right buttons
    /// </summary>
    /// <param name="message">Message to display to user</param>
    /// <param name="aText">A message String or null</param>
    /// <param name="bText">A message String or null</param>
    public MessageBoxScreen(string message, string aText, string bText)
    {
      this.messageTxt = message;

      this.aTxt = aText;
      this.bTxt = bText;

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

      string toolTip = "";
      string backTip = "";

      switch (this.Main.CurrentInput)
      {
          case InputActive.Pointer:
              toolTip = Strung.Get("message_selectt");
              backTip = Strung.Get("message_cancelt");
              break;
          case InputActive.Xbox:
              toolTip = Strung.Get("message_selectx");
              backTip = Strung.Get("message_cancelx");
              break;
          default:
              toolTip = Strung.Get("message_select");
              backTip = Strung.Get("message_cancel");
              break;
      }

      messageBox = new Power.TextBox(menuFont);
      messageBox.Text = messageTxt;
      messageBox.Position = messageBoxPosition;
      messageBox.ScaleVector = MenuScreen.GetSize(FontSize.Large);
      messageBox.Width = 900;
      messageBox.WrapText();
      messageBox.SetOutline(1f, MenuScreen.OutlineColor);

      // A null or empty label leaves its choice without a clickable item, but keyboard and gamepad
      // select or cancel still raise the event.
      if (!String.IsNullOrEmpty(aTxt))
      {
        aTextBox = new ControlMenuItem(new MenuItemSelected(ATxtClicked), menuFont, aTxt, toolTip);
        aTextBox.Position = messageBoxPosition + new Vector2(120, 130);
        aTextBox.ControlHitArea(17, 17, 12, 12);
        aTextBox.SetAudio(this.Main.GlobalAudio, "menu_rollover", "menu_select");
      }

      if (!String.IsNullOrEmpty(bTxt))
      {
        bTextBox = new ControlMenuItem(new MenuItemSelected(BTxtClicked), menuFont, bTxt, backTip);
        // Placed 75 below the first choice, i.e. 130 and 205 below the message position.
        bTextBox.Position = messageBoxPosition + new Vector2(120, 205);
        bTextBox.ControlHitArea(17, 17, 12, 12);
        bTextBox.SetAudio(this.Main.GlobalAudio, "menu_rollover", "menu_back");
      }

    }
    #endregion

    #region Event Handlers
    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

        if (aTextBox != null) aTextBox.Update(dt);
        if (bTextBox != null) bTextBox.Update(dt);
    }

    /// <summary>
    /// Responds to user input, accepting or cancelling the message box.
    /// </summary>
    public override void HandleInput(InputState input)
    {
      // The base routes pointer input to the choice items' MouseInput, and a click there can
      // already raise an event and exit. A select or cancel in the same frame would raise a second
      // event.
      base.HandleInput(input);

      PlayerIndex playerIndex;

      // We pass in our ControllingPlayer, which may either be null (to
      // accept input from any player) or a specific index. If we pass a null
      // controlling player, the InputState helper returns to us which player
      // actually provided the input. We pass that through to our Accepted and
      // Cancelled events, so they can tell which player triggered them.
      
      if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
      {
        if (Accepted != null)
          Accepted(this, new PlayerIndexEventArgs(playerIndex));

        if (aTextBox != null) aTextBox.PlaySelectedCue();

        // We don't remove the message screen as if it were another menu, just kill it
        ExitScreen();
      }
      else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
      {
        if (Cancelled != null)
          Cancelled(this, new PlayerIndexEventArgs(playerIndex));

        if (bTextBox != null) bTextBox.PlaySelectedCue();

        // We don't remove the message screen as if it were another menu, just kill it
        ExitScreen();
      }
    }

    /// <summary>
    /// Responds to mouse input, changing the ..etc.. accordingly.
    /// </summary>
    public override void MouseInput(Vector2 mousePosition, bool mouseClickedUp, bool mouseClickedDown, bool mouseDown)
    {
        base.MouseInput(mousePosition, mouseClickedUp, mouseClickedDown, mouseDown);

        if (aTextBox != null)
        {
            aTextBox.MouseInput(mousePosition, mouseClickedUp, mouseClickedDown, mouseDown);
        }

        if (bTextBox != null)
        {
            bTextBox.MouseInput(mousePosition, mouseClickedUp, mouseClickedDown, mouseDown);
        }

    }

    // Respond to a button press
    void ATxtClicked()
    {
      // Clicks carry no player, so PlayerIndex.One is always reported.
      if (Accepted != null)
        Accepted(this, new PlayerIndexEventArgs(PlayerIndex.One));

      // We don't remove the message screen as if it were another menu, just kill it
      ExitScreen();

    }

    // Respond to a button press
    void BTxtClicked()
    {
      if (Cancelled != null)
        Cancelled(this, new PlayerIndexEventArgs(PlayerIndex.One));

      // We don't remove the message screen as if it were another menu, just kill it
      ExitScreen();
    }

    #endregion

    #region Draw

    public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
    {

        // Dims the whole screen behind the popup at the transition alpha before the message and
        // choices are drawn.
        Main.DrawScreenTexture(Color.Black, this.TransitionAlpha);

        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));

        messageBox.Draw(spriteBatch, localAlpha);

        if (aTextBox != null)
            aTextBox.Draw(spriteBatch, menuSheet, localAlpha);

        if (bTextBox != null)
            bTextBox.Draw(spriteBatch, menuSheet, localAlpha);

        spriteBatch.End();
    }

    #endregion

  }
}
