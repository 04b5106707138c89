/*
 * Holds a packed texture with per-frame rectangles, origins, trims and sizes, all indexed by the
 * same sheet-wide frame number. The constructor reads these from a content stream in a fixed
 * order, then groups consecutive frames sharing a key into Anim objects reachable by name or
 * position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime;

public class SpriteSheet
{
    private string name;
    private Texture2D texture;

    private Rectangle[] rectangles;
    private Vector2[] origins;
    private Vector2[] trims;
    private Vector2[] sizes;

    private Anim[] compiledAnims;
    private Dictionary<string, Anim> animByKey;
    private int totalTextures;

    internal SpriteSheet(ContentReader input)
    {
        name = input.ReadObject<string>();
        texture = input.ReadObject<Texture2D>();
        rectangles = input.ReadObject<Rectangle[]>();
        origins = input.ReadObject<Vector2[]>();
        trims = input.ReadObject<Vector2[]>();
        sizes = input.ReadObject<Vector2[]>();
        // If the key array cannot be read, every frame gets the empty key, giving one animation
        // named "" over all frames, counted from origins.
        string[] animKeys = null;
        try
        {
            animKeys = input.ReadObject<string[]>();
        }
        catch (Exception)
        {
            animKeys = new string[origins.Length];
            for(int i = 0; i < animKeys.Length; i++)
                animKeys[i] = "";
        }

        totalTextures = rectangles.Length;

        List<Anim> anims = new List<Anim>();
        Anim currentAnim = null;
        int firstFrame = 0, currentFrame = 0;
        // A new Anim starts whenever a key differs from the previous frame's, closing the prior
        // run; keys run, run, jump give run frames 0 to 1 and jump frame 2.
        for (int i = 0; i < animKeys.Length; i++)
        {
            if ((currentAnim == null) || (currentAnim.Name != animKeys[i]))
            {
                if (currentAnim != null)
                {
                    currentAnim.SetFrames(firstFrame, firstFrame + currentFrame - 1);
                }
                currentAnim = new Anim(this, animKeys[i]);
                anims.Add(currentAnim);

                firstFrame = i;
                currentFrame = 0;
            }
            currentFrame++;
        }
        // Closes the last run; with no keys no Anim exists.
        if (currentAnim!= null)
            currentAnim.SetFrames(firstFrame, firstFrame + currentFrame - 1);

        compiledAnims = anims.ToArray();
        animByKey = new Dictionary<string, Anim>(compiledAnims.Length);
        // Add throws ArgumentException when one key forms two separate runs.
        for (int i = 0; i < compiledAnims.Length; i++)
        {
            animByKey.Add(compiledAnims[i].Name, compiledAnims[i]);
        }
    }

    public Texture2D Texture => texture;
    public string Name => name;

    internal Rectangle GetRectangle(int spriteIndex)
    {
        return rectangles[spriteIndex];
    }

    internal Vector2 GetOrigin(int spriteIndex)
    {
        return origins[spriteIndex];
    }

    internal Vector2 GetTrim(int spriteIndex)
    {
        return trims[spriteIndex];
    }

    internal Vector2 GetSizes(int spriteIndex)
    {
        return sizes[spriteIndex];
    }

    public int TotalTextures => totalTextures;

    /// <summary>
    /// An unknown name throws KeyNotFoundException.
    /// </summary>
    public Anim GetAnim(string name)
    {
        return animByKey[name];
    }

    public Anim GetAnim(int index)
    {
        if (index == -1)
            return null;

        return compiledAnims[index];
    }

}
