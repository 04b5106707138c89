/*
 * Describes one named animation as a contiguous range of sheet frames and turns animation-relative
 * frame numbers into sheet-wide indices for rectangle, origin, trim and size lookups. SpriteSheet
 * creates each Anim while loading and fixes its range through SetFrames. The origin overloads add
 * the frame's trim and mirror the result inside the frame rectangle for flipped drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime;

public class Anim
{
    private readonly SpriteSheet spriteSheet;
    private readonly string name;

    private int firstFrame;
    private int lastFrame;
    private int totalFrames;

    public string Name => name;
    public string SheetName => spriteSheet.Name;

    public SpriteSheet SpriteSheet => spriteSheet;

    public int FirstFrame => firstFrame;
    public int LastFrame => lastFrame;
    public int TotalFrames => totalFrames;

    public Anim(SpriteSheet spriteSheet, string name)
    {
        this.spriteSheet = spriteSheet;
        this.name = name;
    }

    /// <summary>
    /// Called by SpriteSheet once a run of frames is counted; lastFrame is inclusive, so first 4
    /// and last 7 give TotalFrames 4.
    /// </summary>
    internal void SetFrames(int firstFrame, int lastFrame)
    {
        this.firstFrame = firstFrame;
        this.lastFrame = lastFrame;
        totalFrames = lastFrame - firstFrame + 1;
    }

    public Rectangle GetRectangle()
    {
        return spriteSheet.GetRectangle(firstFrame);
    }

    /// <summary>
    /// animFrame is not checked against TotalFrames, so a value past LastFrame reads a later
    /// animation's frame or throws IndexOutOfRangeException past the sheet's arrays.
    /// </summary>
    public Rectangle GetRectangle(int animFrame)
    {
        return spriteSheet.GetRectangle(firstFrame + animFrame);
    }

    /// <summary>
    /// Integer division happens before conversion, so a 33 by 20 frame gives (16, 10).
    /// </summary>
    public Vector2 GetCenterOrigin()
    {
        Rectangle rect = spriteSheet.GetRectangle(firstFrame);
        return new Vector2(rect.Width / 2, rect.Height / 2);
    }

    public Vector2 GetOrigin()
    {
        return spriteSheet.GetOrigin(firstFrame) + spriteSheet.GetTrim(firstFrame);
    }

    public Vector2 GetOrigin(int animationFrame)
    {
        return spriteSheet.GetOrigin(firstFrame + animationFrame) + spriteSheet.GetTrim(firstFrame + animationFrame);
    }

    /// <summary>
    /// Only the first frame's trim is added to the caller's origin; the stored origin is not used.
    /// </summary>
    public Vector2 GetOrigin(Vector2 customOrigin)
    {
        return spriteSheet.GetTrim(firstFrame) + customOrigin;
    }

    public Vector2 GetOrigin(SpriteEffects effect)
    {
        return GetOrigin(0, effect, spriteSheet.GetOrigin(firstFrame), Vector2.Zero);
    }

    public Vector2 GetOrigin(int animationFrame, SpriteEffects effect)
    {
        return GetOrigin(animationFrame, effect, spriteSheet.GetOrigin(firstFrame + animationFrame), Vector2.Zero);
    }
    public Vector2 GetOrigin(int animationFrame, SpriteEffects effect, Vector2 customOrigin)
    {
        return GetOrigin(animationFrame, effect, customOrigin, Vector2.Zero);
    }

    /// <summary>
    /// Adds trim, subtracts adjustPosition, then mirrors one axis for a single flip: width 40,
    /// origin X 10 and trim X 2 give 40 - 12 = 28.
    /// </summary>
    public Vector2 GetOrigin(int animationFrame, SpriteEffects effect, Vector2 customOrigin, Vector2 adjustPosition)
    {
        Vector2 trim = spriteSheet.GetTrim(firstFrame + animationFrame);
        Rectangle rect = spriteSheet.GetRectangle(firstFrame + animationFrame);

        if (effect == SpriteEffects.None)
        {
            return customOrigin + trim - adjustPosition;
        }
        else if (effect == SpriteEffects.FlipVertically)
        {
            customOrigin += trim;
            customOrigin -= adjustPosition;
            customOrigin.Y = rect.Height - customOrigin.Y;
            return customOrigin;
        }
        else if (effect == SpriteEffects.FlipHorizontally)
        {
            customOrigin += trim;
            customOrigin -= adjustPosition;
            customOrigin.X = rect.Width - customOrigin.X;
            return customOrigin;
        }
        // Any other effect, including both flips combined, returns customOrigin with no trim or
        // adjustment.
        return customOrigin;
    }

    public Vector2 GetTrim()
    {
        return spriteSheet.GetTrim(firstFrame);
    }

    public Vector2 GetTrim(int animFrame)
    {
        return spriteSheet.GetTrim(firstFrame + animFrame);
    }

    public Vector2 GetSize()
    {
        return spriteSheet.GetSizes(firstFrame);
    }

    public Vector2 GetSize(int animFrame)
    {
        return spriteSheet.GetSizes(firstFrame + animFrame);
    }
}
