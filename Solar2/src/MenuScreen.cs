using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Xml.Serialization;

using Power;

using SpriteSheetRuntime;

namespace Solar2
{
  /// <summary>
  /// Base for menu pages. Subclasses supply DrawMenu; Draw is sealed so the back item, header,
  /// description and pointer are always drawn after the page's own content.
  /// </summary>
  public abstract class MenuScreen : GameScreen
  {
    /// <summary>
    /// Indexed by (int)FontSize in GetSize, so the enum's values must stay 0 to 3 in this order, or
    /// the lookup throws IndexOutOfRangeException.
    /// </summary>
    public static Vector2[] FontSizes = new Vector2[] { new Vector2(0.315f, 0.315f), new Vector2(0.361f, 0.361f), new Vector2(0.431f, 0.431f), new Vector2 (0.509f, 0.509f) };
    public static Color SolarYellow = new Microsoft.Xna.Framework.Color(255, 255, 102);
    public static Color MenuBasic = Color.White;
    public static Color MenuHighlight = Color.White;
    public static Color MenuSelected = Color.OrangeRed;
    public static Color MenuHeader = Color.Orange;
    public static Color OutlineColor = new Color (40, 40, 40);
    public static Color DisabledText = new Color(80, 80, 80);
    public static Color DisabledBackground = new Color(60, 60, 60);

    /// <summary> The game's own Main, so menu pages reach its members as Main.X. </summary>
    public new Main Main => (Main)base.Main;

    #region Protected fields

    protected SpriteSheet menuSheet;
    protected Microsoft.Xna.Framework.Graphics.SpriteFont menuFont;

    const int descriptionYPos = 520; // not currently in use

    // Variables to allow adjusting description position based on Main Draw Surface
    protected Power.TextBox headerBox = null;
    protected ControlMenuItem backItem = null;
    protected Power.TextBox description = null;

    protected Vector2 menuPosition = new Vector2(160, 180);
    /// <summary>
    /// Starts far off-screen so the pointer sprite and any hit test stay out of view until the
    /// first pointer event arrives.
    /// </summary>
    protected Vector2 mousePosition = new Vector2(-1000, -1000);

    /// <summary>
    /// Added to the Y of every description position, e.g. a buffer of 40 moves the default (180,
    /// 520) to (180, 560). It is read only when AddDescription runs, so set it before calling.
    /// </summary>
    public int DescriptionYBuffer = 0;

    #endregion

    #region Initializatrion Methods

    /// <summary>
    /// Constructor
    /// </summary>
    public MenuScreen()
    {
      this.TransitionOnTime = TimeSpan.FromSeconds(0.2);
      this.TransitionOffTime = TimeSpan.FromSeconds(0.2);

      // Every menu screen switches rumble off when it is constructed.
      Power.Rumbler.DisableRumble();
    }

    /// <summary>
    /// Load graphics content for the menu.
    /// </summary>
    public override void LoadContent()
    {
      menuSheet = Main.Content.Load<SpriteSheet>("Menus/menus");
      menuFont = Main.FontsContent["venus_30"];
    }

    /// <summary>
    /// General method to add a back item to a page
    /// </summary>
    public void AddBackItem()
    {
      AddBackItem(new MenuItemSelected(base.ExitScreen), Strung.Get("menu_back"));
    }

    /// <summary>
    /// General method to add a back item to a page
    /// </summary>
    public void AddBackItem(MenuItemSelected callback)
    {
      this.AddBackItem(callback, Strung.Get("menu_back"));
    }

    /// <summary>
    /// General method to add a back item to a page
    /// </summary>
    public void AddBackItem(string name)
    {
      this.AddBackItem(new MenuItemSelected(base.ExitScreen), name);
    }

    /// <summary>
    /// General method to add a back item to a page
    /// </summary>
    public void AddBackItem(MenuItemSelected callback, string name)
    {
        // The tooltip text depends on the input device active when the item is built; it is not
        // refreshed if the device changes later.
        string toolTipMessage = "";
        switch (this.Main.CurrentInput)
        {
            case InputActive.Pointer:
                toolTipMessage = Strung.Get("message_selectt");
                break;
            case InputActive.Xbox:
                toolTipMessage = Strung.Get("message_cancelx");
                break;
            default:
                toolTipMessage = Strung.Get("message_cancel");
                break;
        }

        backItem = new ControlMenuItem(callback, this.menuFont, name, toolTipMessage);
        backItem.Position = new Vector2(220, 650);
        // Calling again replaces backItem, so a page holds one back item at most.
        backItem.ControlHitArea(17, 17, 12, 12);
        backItem.SetAudio(this.Main.GlobalAudio, "menu_rollover", "menu_back");

    }

    /// <summary>
    /// General method to add a header at to top of a page
    /// </summary>
    public void AddHeader(string text)
    {
        this.headerBox = new Power.TextBox(this.menuFont);
        this.headerBox.Text = text;
        this.headerBox.TextColor = MenuScreen.MenuHeader;
        this.headerBox.ScaleVector = MenuScreen.GetSize(FontSize.Header);
        this.headerBox.Position = new Vector2(140, 110);
        this.headerBox.SetOutline(1f, MenuScreen.OutlineColor);
    }

    /// <summary>
    /// General method to add a description item to a page at the bottom
    /// </summary>
    public void AddDescription(string text)
    {
      this.AddDescription(text, new Vector2(180, 520));
    }

    /// <summary>
    /// General method to add a description item to a page at the bottom
    /// </summary>
    public void AddDescription(string text, Vector2 pos)
    {
      this.AddDescription(text, 920.0f, pos);
    }

    /// <summary>
    /// General method to add a description item to a page at the bottom
    /// </summary>
    public void AddDescription(string text, float textWidth)
    {
      this.AddDescription(text, textWidth, new Vector2(180, 520));
    }

    /// <summary>
    /// General method to add a description item to a page at the bottom
    /// </summary>
    public void AddDescription(string text, float textWidth, Vector2 pos)
    {
      // The text box is created on the first call only. Later calls change the text and position
      // but keep the first call's width, colour and scale.
      if (this.description == null)
      {
        this.description = new Power.TextBox(this.menuFont);
        this.description.TextColor = MenuScreen.SolarYellow;
        this.description.ScaleVector = MenuScreen.GetSize(FontSize.Medium);
        this.description.TextAlign = Align.Left;
        this.description.Width = (int)textWidth;
        this.description.SetOutline(1f, MenuScreen.OutlineColor);
      }

      this.description.Text = text;
      this.description.Position = pos + new Vector2(0, this.DescriptionYBuffer);
      // Wrapping runs after Text and Width are set, since it needs both.
      this.description.WrapText();
    }

    /// <summary>
    /// General method to initialize a standard one column menu
    /// </summary>
    public void InitializeStandardMenu<T>(Vector2 menuPos, List<T> menuItems, Dictionary<int, float> spacers) where T : MenuItem
    {
      int width = MenuItem.WidestWidth<T>(menuItems);
      int height = MenuItem.HighestHeight<T>(menuItems);

      for (int i = 0; i < menuItems.Count; i++)
      {
        // Rows are spaced by the tallest item plus 20. Each spacer whose key is at or below the
        // row index shifts that row and all rows after it, e.g. spacers {2: 30} with height 40
        // give Y offsets 0, 60, 150, 210.
        float position = i * (height + 20);

        if (spacers != null)
        {
          foreach (KeyValuePair<int, float> spacer in spacers)
          {
            if (spacer.Key <= i)
            {
              position += spacer.Value;
            }
          }
        }

        menuItems[i].Position = menuPos + new Vector2(0, position);
        // The hit area is padded 25 horizontally and 5 vertically around the widest item's width,
        // so every row gets the same clickable width.
        menuItems[i].HitAreaOnSet(-25, -5, width + 50, height + 10);
      }
    }

    /// <summary>
    /// General method to initialize a standard one column menu
    /// </summary>
    public void InitializeStandardMenuWide<T>(Vector2 menuPos, List<T> menuItems, Dictionary<int, float> spacers = null) where T : MenuItem
    {
        int width = MenuItem.WidestWidth<T>(menuItems);
        int height = MenuItem.HighestHeight<T>(menuItems);

        for (int i = 0; i < menuItems.Count; i++)
        {
            // Same as InitializeStandardMenu but with a 40 gap and a hit area padded 15
            // horizontally and 12 vertically.
            float position = i * (height + 40);

            if (spacers != null)
            {
                foreach (KeyValuePair<int, float> spacer in spacers)
                {
                    if (spacer.Key <= i)
                    {
                        position += spacer.Value;
                    }
                }
            }

            menuItems[i].Position = menuPos + new Vector2(0, position);
            menuItems[i].HitAreaOnSet(-15, -12, width + 30, height + 24);
        }
    }

    /// <summary>
    /// General method to initialize a standard one column menu
    /// </summary>
    public void InitializeOptionsMenu<T>(Vector2 menuPos, List<T> menuItems) where T : MenuItem
    {
        // A fixed width instead of the widest item, so the hit area also covers the slider drawn
        // to the right of the label.
        int width = 700;

        int height = MenuItem.HighestHeight<T>(menuItems);

        for (int i = 0; i < menuItems.Count; i++)
        {
            menuItems[i].Position = menuPos + new Vector2(0, i * (height + 20));
            menuItems[i].HitAreaOnSet(-5, -5, width + 10, height + 10);

            // SetSlider runs after Position is set, so the slider is placed from the item's final
            // position.
            if (menuItems[i] is OptionsMenuItem)
                (menuItems[i] as OptionsMenuItem).SetSlider();

        }
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// Responds to user input, changing the ..etc.. accordingly.
    /// </summary>
    public override void HandleInput(InputState input)
    {
        if (input.CurrentPointerInput == InputActive.Pointer)
        {
            // On touch, a tap-up counts as the click-up event and tap-down as the click-down
            // event.
            MouseInput(Main.MenuPointerAdjust(input.TapPosition()), input.IsTapClickUp(), input.IsTapClickDown(), input.IsTapDown());
        }
        else if (input.CurrentPointerInput == InputActive.Mouse)
        {
            // With a mouse, the same left-button click-down value is passed as both the clicked-up
            // and clicked-down arguments.
            MouseInput(Main.MenuPointerAdjust(input.MousePosition()), input.IsLeftMouseClickDown(), input.IsLeftMouseClickDown(), input.IsLeftMouseDown());
        }

    }

    /// <summary>
    /// Responds to mouse input, changing the ..etc.. accordingly.
    /// </summary>
    public virtual void MouseInput(Vector2 mousePosition, bool mouseClickedUp, bool mouseClickedDown, bool mouseDown)
    {
        // Kept for Draw, which draws the pointer sprite at this position.
        this.mousePosition = mousePosition;

        if (backItem != null)
        {
            backItem.MouseInput(mousePosition, mouseClickedUp, mouseClickedDown, mouseDown);
        }
    }


    /// <summary>
    /// Updates the menu screen and its back item.
    /// </summary>
    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
      base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

      float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

      if (backItem != null)
        backItem.Update(dt);
    }


    #endregion

    #region Drawing
    /// <summary>
    /// Draws the menu screen.
    /// </summary>
    public sealed override void Draw(GameTime gameTime)
    {
      SpriteBatch spriteBatch = Main.SpriteBatch;

      float a = this.TransitionAlpha;

      this.DrawPreRenderTarget(spriteBatch);

      this.DrawMenu(spriteBatch, a);

      // The overlays share the page's menu matrix, so their fixed coordinates match the ones
      // DrawMenu uses.
      spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));

      // Draw the back item first
      if (backItem != null)
        backItem.Draw(spriteBatch, menuSheet, a);

      // Then Draw the headings
      if (headerBox != null)
        headerBox.Draw(spriteBatch, a);

      if (description != null)
        description.Draw(spriteBatch, a);

      spriteBatch.End();

      // Take care of mouse
      if (Main.MouseActivity || this.Main.CurrentPointerInput == InputActive.Mouse)
      {
        // The pointer is drawn in its own batch after everything else, so it stays on top of the
        // menu.
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));
        Anim mouseAnim = menuSheet.GetAnim(32);
        // Scaled by 1 / ScaleFactor so that, under the menu matrix, the cursor keeps a constant
        // on-screen size.
        spriteBatch.Draw(menuSheet.Texture, mousePosition, mouseAnim.GetRectangle(), Color.White * a, 0.0f, Vector2.Zero, 1.0f / PowerMain.ScaleFactor, SpriteEffects.None, 1.0f);
        spriteBatch.End();
      }

    }

    public abstract void DrawMenu(SpriteBatch spriteBatch, float localAlpha);

    /// <summary>
    /// Draw stuff to a prerendertarget
    /// </summary>
    public virtual void DrawPreRenderTarget(SpriteBatch spriteBatch)
    {
    }

    public static Vector2 GetSize(FontSize size)
    {
        return MenuScreen.FontSizes[(int)size];
    }

    public static Vector2 GetSizeHighlight(FontSize size)
    {
        Vector2 vector = MenuScreen.FontSizes[(int)size];
        // Multiplying by 1 leaves the size unchanged, so this currently returns the same value as
        // GetSize.
        vector.X *= 1.0f;
        return vector;
    }
    #endregion
  }
}
