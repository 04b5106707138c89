/*
 * Shared base for menu screens: a common colour palette and font scales, an optional header,
 * description box and back item, and helpers that stack menu items in a column and size their hit
 * areas. Subclasses call LoadContent first, because the Add helpers build their text boxes with
 * menuFont. Input goes from HandleInput to MouseInput, which stores the cursor position and passes
 * it to the back item, and Update advances the back item. Draw is sealed: it calls
 * DrawPreRenderTarget, then the subclass's DrawMenu, then draws the shared elements and finally
 * the mouse cursor on top.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    public abstract class MenuScreen : GameScreen
    {
        public static Color SolarYellow = new Color(255, 255, 102);
        public static Color MenuBasic = Color.White;
        public static Color MenuHighlight = Color.White;
        public static Color MenuSelected = Color.OrangeRed;
        public static Color MenuHeader = Color.Orange;
        public static Color OutlineColor = new Color(40, 40, 40);

        public static Color DisabledText = new Color(80, 80, 80);
        public static Color DisabledBackground = new Color(60, 60, 60);

        /// <summary>
        /// Indexed by (int)FontSize in GetSize and GetSizeHighlight, so the enum values must stay
        /// within 0..3 or those lookups throw IndexOutOfRangeException.
        /// </summary>
        public static Vector2[] FontSizes = {
          new Vector2(.315f, .315f), new Vector2(.361f, .361f),
          new Vector2(.431f, .431f), new Vector2(.509f, .509f)
        };

        ///
        /// PROPERTIES
        /// 
        protected SpriteSheetRuntime.SpriteSheet menuSheet;
        protected SpriteFont menuFont;

        protected TextBox headerBox;
        protected ControlMenuItem backItem;
        protected TextBox description;

        protected Vector2 menuPosition = new Vector2(160, 180);

        /// <summary>
        /// Starts far outside the menu area as the position used before any MouseInput call has
        /// stored a real one.
        /// </summary>
        protected Vector2 mousePosition = new Vector2(-1000, -1000);

        ///
        /// STRUCTORS
        /// 
        public MenuScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
            Rumbler.DisableRumble();
        }

        public static Vector2 GetSize(FontSize size)
        {
            // Vector2 is a struct, so callers get a copy and changing it does not alter the shared
            // table; for example, FontSize value 2 gives (0.431, 0.431).
            return FontSizes[(int)size];
        }

        public static Vector2 GetSizeHighlight(FontSize size)
        {
            Vector2 sizeVector = FontSizes[(int)size];
            sizeVector.X *= 1f;
            return sizeVector;
        }

        ///
        ///  PUBLIC METHODS
        /// 
        public override void LoadContent()
        {
            // Must run before AddBackItem, AddHeader or AddDescription, since they pass menuFont
            // to the boxes they create, and before Draw, which uses menuSheet.
            menuSheet = ((Game)Main).Content.Load<SpriteSheetRuntime.SpriteSheet>("Menus/menus");
            menuFont = Main.FontsContent["venus_30"];

        }

        public void AddBackItem()
        {
            // Overloads fill in ExitScreen as the callback and the localized "menu_back" text when
            // these are not given.
            AddBackItem(new MenuItemSelected(ExitScreen));
        }

        public void AddBackItem(MenuItemSelected callback)
        {
            AddBackItem(callback, Strung.Get("menu_back"));
        }

        public void AddBackItem(string name)
        {
            AddBackItem(new MenuItemSelected(ExitScreen), name);
        }

        public void AddBackItem(MenuItemSelected callback, String name)
        {
            string controlText = (Solar2.Main.XboxControls) ? Strung.Get("message_cancelx")
                          : Strung.Get("message_cancel");

            controlText = Strung.Get("message_selectt");

            // Once stored, the back item takes part in Update, MouseInput and Draw; screens that
            // never call AddBackItem leave it null and those steps skip it.
            backItem = new ControlMenuItem(callback, menuFont, name, controlText);
            backItem.Position = new Vector2(220f, 600f);
            backItem.ControlHitArea(-17, -17, 12, 10);
            backItem.SetAudio(Main.GlobalAudio, "menu_rollover", "menu_back");
        }

        public void AddHeader(String text)
        {
            headerBox = new TextBox(menuFont, text, GetSize(FontSize.Header));
            headerBox.Color = MenuHeader;
            headerBox.Position = new Vector2(140, 110);

            headerBox.SetOutline(1f, OutlineColor);
        }

        public void AddDescription(String text)
        {
            AddDescription(text, new Vector2(180, 500));
        }

        public void AddDescription(String text, Vector2 pos)
        {
            AddDescription(text, 920, pos);
        }

        public void AddDescription(String text, float textWidth)
        {
            AddDescription(text, textWidth, new Vector2(180, 500));
        }

        public void AddDescription(String text, float textWidth, Vector2 pos)
        {
            // The box is created only on the first call, so textWidth only matters then; later
            // calls reuse the box and replace only its text and position.
            if (description == null)
            {
                description = new TextBox(menuFont, null, GetSize(FontSize.Medium), textWidth);
                description.Color = SolarYellow;
                description.SetOutline(1f, OutlineColor);
            }

            description.Text = text;
            description.Position = pos;
            // Wrapping runs after the new text is assigned, so the line breaks match the current
            // text.
            description.WrapText();
        }

        public void InitializeStandardMenu<T>(Vector2 menuPos, List<T> menuItems,
            Dictionary<int, float> spacers) where T : MenuItem
        {
            // Every item gets a hit area as wide as the widest item, so the rows line up whatever
            // their text lengths.
            int widestWidth = MenuItem.WidestWidth(menuItems);
            int highestHeight = MenuItem.HighestHeight(menuItems);

            float ySpacer = 4;

            ySpacer = 16f;

            for (int i = 0; i < menuItems.Count; i++)
            {
                // Rows are highestHeight + 16 apart; for example, with highestHeight 30, item 2
                // starts at y = 92 before spacers are added.
                float yPos = i * (highestHeight + ySpacer);

                /// Handle spacers

                if (spacers != null)
                {
                    // Each spacer pushes down its own row and every row after it: with spacers {2:
                    // 20} and row height 30, the rows sit at 0, 46, 112 and 158.
                    foreach (KeyValuePair<int, float> pair in spacers)
                    {
                        if (pair.Key <= i)
                        {
                            yPos += pair.Value;
                        }
                    }
                }

                menuItems[i].Position = menuPos + new Vector2(0, yPos);

                T menuItem = menuItems[i];

                // The box starts 15 left and 13 above the item, and is widestWidth + 30 wide and
                // highestHeight + 22 high; with widest 200, it is 230 wide.
                menuItem.HitAreaOnSet(-5 - 10, -3 - 10, widestWidth + 10 + 20, highestHeight + 2 + 20);
            }
        }

        public void InitializeStandardMenuWide<T>(Vector2 menuPos, List<T> menuItems,
        Dictionary<int, float> spacers) where T : MenuItem
        {
            int widestWidth = MenuItem.WidestWidth(menuItems);
            int highestHeight = MenuItem.HighestHeight(menuItems);

            float ySpacer = 4;

            // Same layout as InitializeStandardMenu but with rows 50 units apart, for example 80
            // apart when highestHeight is 30.
            ySpacer = 50;

            for (int i = 0; i < menuItems.Count; i++)
            {
                float yPos = i * (highestHeight + ySpacer);

                /// Handle spacers

                if (spacers != null)
                {
                    foreach (KeyValuePair<int, float> pair in spacers)
                    {
                        if (pair.Key <= i)
                        {
                            yPos += pair.Value;
                        }
                    }
                }

                menuItems[i].Position = menuPos + new Vector2(0, yPos);

                T menuItem = menuItems[i];

                menuItem.HitAreaOnSet(-15, -13, widestWidth + 10 + 20, highestHeight + 2 + 20);
            }
        }

        public void InitializeOptionsMenu<T>(Vector2 menuPos, List<T> menuItems) where T : MenuItem
        {
            // Options rows share a fixed 700-unit width and take no spacers, so rows are evenly
            // spaced highestHeight + 14 apart.
            int widestWidth = 700;
            int highestHeight = MenuItem.HighestHeight(menuItems);

            float ySpacer = 5;
            ySpacer = 14f;

            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Position = menuPos + new Vector2(0, i * (highestHeight + ySpacer));

                T menuItem = menuItems[i];
                menuItem.HitAreaOnSet(-5, -3, widestWidth + 10, highestHeight + 2);

                // SetSlider runs only for OptionsMenuItem rows, after that row's position and hit
                // area are assigned.
                if (menuItems[i] is OptionsMenuItem)
                {
                    (menuItems[i] as OptionsMenuItem).SetSlider();
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            // Only mouse input is handled here; keyboard and gamepad handling is left to
            // subclasses.
            if (Solar2.Main.MouseControls)
            {
                MouseInput(Main.GetMenuMouse(input), input.IsLeftMouseClick());
            }
        }

        public virtual void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            // Kept so Draw can place the cursor and subclasses can use the last known position.
            this.mousePosition = mousePosition;

            if (backItem != null)
            {
                backItem.MouseInput(mousePosition, mouseClicked);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (backItem != null)
            {
                backItem.Update(time);
            }
        }

        public sealed override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Main.SpriteBatch;

            // Converts the screen's transition alpha to a 0..1 factor used by every element; for
            // example, 127 gives about 0.5.
            float localAlpha = TransitionAlpha / 255f;

            // Called before any batch is opened here, so an override can change render targets
            // first.
            DrawPreRenderTarget(spriteBatch);

            DrawMenu(spriteBatch, localAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                                null, null, null, null,
                                (base.Main as Main).GetMenuMatrix(this));

            if (backItem != null)
            {
                backItem.Draw(spriteBatch, menuSheet, localAlpha);
            }

            if (headerBox != null)
            {
                headerBox.Draw(spriteBatch, localAlpha);
            }

            if (description != null)
            {
                description.Draw(spriteBatch, localAlpha);
            }

            spriteBatch.End();

            // The cursor gets its own batch, begun after the shared elements end, so it draws over
            // the whole menu.
            if (Solar2.Main.MouseControls)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                    null, null, null, null,
                    (base.Main as Main).GetMenuMatrix(this));

                spriteBatch.Draw(menuSheet.Texture, mousePosition,
                    menuSheet.GetAnimRect(32), Color.White * localAlpha, 0f,
                    Vector2.Zero, 1f / PowerMain.ScaleFactor, SpriteEffects.None, 1f);

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Called outside any Begin/End pair, so each implementation must begin and end its own
        /// sprite batch.
        /// </summary>
        public abstract void DrawMenu(SpriteBatch spriteBatch, float localAlpha);

        public virtual void DrawPreRenderTarget(SpriteBatch spriteBatch)
        {
        }

    }
}
