/*
 * Declares a Draw call that renders with a given SpriteBatch and sprite sheet.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    public interface IDrawableObject
    {
        void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet);
    }
}
