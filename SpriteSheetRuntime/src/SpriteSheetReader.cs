/*
 * Content pipeline reader for SpriteSheet: a first load builds a new sheet from the stream, while
 * a reload reads past every field in the constructor's order, refreshing only the existing texture
 * in place.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime;

public class SpriteSheetReader: ContentTypeReader<SpriteSheet>
{
    protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
    {
        if (existingInstance != null)
        {
            input.ReadObject<string>();
            input.ReadObject<Texture2D>(existingInstance.Texture);
            input.ReadObject<Rectangle[]>();
            input.ReadObject<Vector2[]>();
            input.ReadObject<Vector2[]>();
            input.ReadObject<Vector2[]>();
            // The key array may be absent, so a failed read is ignored as in the constructor.
            try
            {
                input.ReadObject<string[]>();
            }
            catch (Exception)
            {
            }
            return existingInstance;
        }
        else
        {
            return new SpriteSheet(input);
        }
    }
}
