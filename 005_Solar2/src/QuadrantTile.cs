/*
 * One square of a scrolling star background. Its owning Quadrants gives it a random set of sprites
 * and a mirror flip on Activate, and rerolls both on Shifted. Each update, Quadrants sets its
 * worldPosition, and the tile draws everything relative to that position. Activate must come
 * before Shifted or Draw, since both read the quadrants field.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    public class QuadrantTile : ITile, IDrawableObject
    {
        public Quadrants quadrants;
        public Vector2 worldPosition = Vector2.Zero;
        /// <summary>
        /// A random mirror flip per tile, rerolled in Shifted, varies the repeated star image.
        /// </summary>
        private SpriteEffects tileFlip = Funk.RandMirror();
        public Rectangle starsRect;

        private List<QuadrantGraphic> backgroundGraphics = new List<QuadrantGraphic>(20);
        private List<QuadrantGraphic> nebulaGraphics = new List<QuadrantGraphic>(10);

        public QuadrantTile()
        {
        }

        public void Activate(Quadrants quadrants)
        {
            this.quadrants = quadrants;
            // starsRect is the star-field anim that Quadrants looks up in the backgrounds sheet.
            this.starsRect = quadrants.GetStarsRectangle();
            quadrants.UpdateBackgroundGraphics(ref backgroundGraphics);
        }

        public void Shifted()
        {
            quadrants.UpdateBackgroundGraphics(ref backgroundGraphics);
            tileFlip = Funk.RandMirror();
        }

        public void AddBackgroundGraphic(QuadrantGraphic graphic)
        {
            backgroundGraphics.Add(graphic);
        }

        /// <summary>
        /// Quadrants calls this overload. The offscreen test uses a 1600-unit box starting 50 units
        /// up and left of worldPosition, a little larger than the 1500-unit tile.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, float localAlpha)
        {
            //Don't draw if we're offscreen. Act as though we're 1600 units in diameter.
            if (!quadrants.world.Camera.OnScreen(worldPosition - new Vector2(50f, 50f), 1600f, 1600f))
                return;

            // localAlpha dims the star layer by darkening it toward black, while the sprites below
            // multiply their color by it and so fade in transparency.
            Color baseColor = Color.Lerp(Color.Black, Color.White, localAlpha);
            // The star image is drawn at twice its source size.
            spriteBatch.Draw(spritesheet.Texture, worldPosition, starsRect, baseColor, 0f, Vector2.Zero, 2f, tileFlip, 1f);

            for (int i = 0; i < backgroundGraphics.Count; i++)
            {
                QuadrantGraphic g = backgroundGraphics[i];
                spriteBatch.Draw(spritesheet.Texture, worldPosition + g.relativePosition, g.animRect, g.color * localAlpha, g.rotation, g.origin, g.scale, g.spriteEffects, 1f);
            }
        }

        /// <summary>
        /// This overload exists for IDrawableObject and draws nothing; Quadrants uses the
        /// three-argument one.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
        }
    }
}
