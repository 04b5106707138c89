/*
 * Menu under the pause screen with one item that, after a confirmation prompt, puts the god-mode
 * settings back to their defaults. ApplyDefault resets the static World star-color, spawn-menu and
 * fire-on-action values, tells the tablet interface that the spawn mode changed, and resets
 * whichever of the three option items exist. The back item only closes the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    class GodModeScreen : OptionsScreen
    {
        #region Fields
        string[] starColorOptions = { Strung.Get("god_starcolor0"), Strung.Get("god_starcolor1"), Strung.Get("god_starcolor2"), Strung.Get("god_starcolor3") };
        string[] spawnModeOptions = { Strung.Get("options_rumble2"), Strung.Get("options_rumble1") };
        string[] actionModeOptions = { Strung.Get("god_actionmode0"), Strung.Get("god_actionmode1") };

        /// <summary>
        /// These may be null; ApplyDefault uses ?. on each, so the World values are still reset
        /// when an item is absent.
        /// </summary>
        private OptionsMenuItem starColorOption;
        private OptionsMenuItem spawnModeOption;
        private OptionsMenuItem actionModeOption;

        private PauseMenuScreen pauseScreen;
        private PhysicsOptionsScreen settingsScreen;

        bool fullGodMode = false;
        bool cheatGodMode = false;

        #endregion

        #region Initialization
        public GodModeScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, PhysicsOptionsScreen settingsScreen, bool cheatGodMode, bool fullGodMode)
            : base(epsilon)
        {            
            this.pauseScreen = pauseScreen;
            this.settingsScreen = settingsScreen;
            this.cheatGodMode = cheatGodMode;
            this.fullGodMode = fullGodMode;
            
        }

        public override void LoadContent()
        {
            base.LoadContent();

            AddBackItem(new MenuItemSelected(ApplySettingsAndDuck), Strung.Get("menu_back"));
            AddHeader(Strung.Get("god_title"));

            // Default
            options.Add(new StandardMenuItem(Main.GlobalAudio, new MenuItemSelected(DefaultSelected), menuFont, Strung.Get("god_default"), Strung.Get("god_default_description")));

            InitMenu();
        }

        
        void DefaultSelected()
        {
            MessageBoxScreen confirmationMenu = new MessageBoxScreen(Strung.Get("god_defaultareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            confirmationMenu.Accepted += ApplyDefault;
            Main.AddScreen(confirmationMenu, ControllingPlayer);
        }

        /// <summary>
        /// Only runs from the prompt's Accepted event. Each option is put back to selection 0 and
        /// the matching World value is set directly.
        /// </summary>
        void ApplyDefault(object s, PlayerIndexEventArgs pIndex)
        {
            starColorOption?.SetSelectedSelection(0);
            World.StarColorMode = StarColorMode.Normal;

            spawnModeOption?.SetSelectedSelection(0);
            World.ShowSpawnMenu = false;
            // Called after ShowSpawnMenu becomes false; it requires epsilon.world and its
            // TabletInterface to be set.
            epsilon.world.TabletInterface.SpawnModeChanged();

            actionModeOption?.SetSelectedSelection(0);
            World.FireOnAction = false;
        }

        public void ApplySettingsAndDuck()
        {
            ExitScreen();
        }



        #endregion

        #region Drawing
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            base.DrawMenu(spriteBatch, localAlpha);
        }
        #endregion
    }
}
