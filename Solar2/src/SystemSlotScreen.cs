/*
 * A menu screen drawn over a MicroWorld scene, holding a list of StandardMenuItems and a
 * StandardMiniMenu. Update steps the world, every item and the mini menu by the frame's elapsed
 * seconds. DrawPreRenderTarget runs the world's render-target pass before DrawMenu. DrawMenu
 * blacks out the background at the transition alpha, draws the world, then draws the items and the
 * mini menu in one sprite batch under the screen's menu matrix.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    class SystemSlotScreen : MenuScreen
    {
        Epsilon epsilon;
        PauseMenuScreen pauseScreen;

        private List<StandardMenuItem> menuItems = new List<StandardMenuItem>(10);
        private int highlightedItem = 0;
        /// <summary>
        /// Starts at -1, outside any index of menuItems.
        /// </summary>
        private int selectedItem = -1;
        private int tempSelected = 0;
        private int latestDisplayed = 0; // The highest slot we've shown on the menu

        StandardMiniMenu miniMenu;

        MicroWorld microWorld;
        /// <summary>
        /// Zoom handed to microWorld.DrawRenderTarget every frame.
        /// </summary>
        float microZoom = 0.6f;
        /// <summary>
        /// Centre of a 1280 × 720 layout, (640, 360).
        /// </summary>
        Vector2 centerPos = new Vector2(1280 / 2, 720 / 2);

        public SystemSlotScreen(Epsilon epsilon, PauseMenuScreen pauseScreen)
        {
            this.epsilon = epsilon;
            this.pauseScreen = pauseScreen;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            microWorld.Update(elapsed);

            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Update(elapsed);
            }

            miniMenu.Update(elapsed);
        }

        public override void DrawPreRenderTarget(SpriteBatch spriteBatch)
        {
            // Runs before DrawMenu, and uses the same menu matrix that DrawMenu's sprite batch
            // uses.
            microWorld.DrawRenderTarget(spriteBatch, Vector2.Zero, microZoom, (this.Main as Main).GetMenuMatrix(this));
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            Main.DrawScreenTexture(Color.Black, this.TransitionAlpha);
            microWorld.Draw(spriteBatch, localAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (this.Main as Main).GetMenuMatrix(this));

            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Draw(spriteBatch, menuSheet, localAlpha);
            }

            miniMenu.Draw(spriteBatch, menuSheet, localAlpha);

            spriteBatch.End();
        }
    }
}
