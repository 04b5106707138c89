/*
 * Draws a tiling nebula backdrop by cutting a window of texels out of one texture and stretching
 * it over a large world area around the camera. Draw makes two passes that share this object's
 * fields. Each pass calls SetValues and SetOffset to fix the scale and the texture offset, then
 * calls Droop. Droop turns the camera's top-left into texel coordinates and splits the window into
 * one, two or four rectangles where it runs past the texture edge, and DrawNebula draws each
 * rectangle. An eased fade, advanced by Update, gates drawing and scales the colour.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2;

public class NebulaBase : IDrawableObject
{
  public static bool DebugDrawNebulas = true;
  public World world;
  private Texture2D nebulaTexture;
  private Color nebulaDrawColor = (Color) Color.White;
  private int sampleOffsetX = 0;
  private int sampleOffsetY = 0;
  /// <summary>
  /// World units per texel, equal to sizeRequired / sampleSize. It stays 0 until SetValues runs,
  /// and Draw always calls SetValues before Droop.
  /// </summary>
  private float scaleUp = 0.0f;
  private float alphaFactor = 1f;
  private int detailSampleOffsetX = 0;
  private int detailSampleOffsetY = 0;
  private int nebulaSampleOffsetX = 0;
  private int nebulaSampleOffsetY = 0;
  /// <summary>
  /// Wrap period for sample coordinates: VectorToSamplePos reduces them modulo this, and Droop
  /// splits any window that would pass it.
  /// </summary>
  private const int textureSize = 2048;
  private SamplerState wrapSamplerState;
  private int sampleSize;
  private int sizeRequired;
  /// <summary>
  /// Draw reads this as Value: it skips both passes below 0.01 and multiplies the value into colour
  /// alpha and into the effect's FadeFactor.
  /// </summary>
  private EasedFloat blackFade = new EasedFloat(5f, new EaseFunction(Ease.quadEaseInOut));

  public NebulaBase(World world)
  {
    this.world = world;
    this.nebulaTexture = world.epsilon.neublaTexture;
    world.epsilon.nebulaEffect?.Parameters["alphaFactor"].SetValue(0.91f);
    this.blackFade.AbsoluteValue = 1f;
    // Random starting offsets for the two passes, so each instance samples a different region of
    // the texture.
    this.detailSampleOffsetX = Funk.RandInt(0, 600);
    this.detailSampleOffsetY = Funk.RandInt(0, 600);
    this.nebulaSampleOffsetX = Funk.RandInt(0, 1800);
    this.nebulaSampleOffsetY = Funk.RandInt(0, 1800);
    // Wrap addressing on all axes with anisotropic filtering; both Begin calls in Draw use it.
    this.wrapSamplerState = new SamplerState();
    this.wrapSamplerState.AddressU = TextureAddressMode.Wrap;
    this.wrapSamplerState.AddressV = TextureAddressMode.Wrap;
    this.wrapSamplerState.AddressW = TextureAddressMode.Wrap;
    this.wrapSamplerState.Filter = TextureFilter.Anisotropic;
  }

  /// <summary>
  /// Sets the window size in texels and the world size it is stretched to; for example, 9200 / 1420
  /// gives a scaleUp of about 6.48.
  /// </summary>
  public void SetValues(int sizeRequired, int sampleSize)
  {
    this.sampleSize = sampleSize;
    this.sizeRequired = sizeRequired;
    this.scaleUp = (float) sizeRequired / (float) sampleSize;
  }

  public void SetOffset(int offsetX, int offsetY)
  {
    this.sampleOffsetX = offsetX;
    this.sampleOffsetY = offsetY;
  }

  public void SetFadeOut(float fadeOutTime)
  {
    this.blackFade.TransitionTime = fadeOutTime;
    this.blackFade.Value = 0.0f;
  }

  public void SetFadeIn(float fadeInTime)
  {
    this.blackFade.TransitionTime = fadeInTime;
    this.blackFade.Value = 1f;
  }

  public void SetAbsoluteFade(float fade) => this.blackFade.AbsoluteValue = fade;

  public void Update(float elapsed) => this.blackFade.Update(elapsed);

  /// <summary>
  /// Divides by scaleUp, rounds up, adds the pass offset, then wraps into 0..2047. The C# remainder
  /// keeps the sign, so negatives are shifted up: X -20000 with scaleUp 6.48 and offset 300 gives
  /// -3086 + 300 = -2786, remainder -738, result 1310.
  /// </summary>
  public void VectorToSamplePos(Vector2 pos, out int sampleX, out int sampleY)
  {
    sampleX = (int) Math.Ceiling((double) (pos.X / this.scaleUp)) + this.sampleOffsetX;
    sampleY = (int) Math.Ceiling((double) (pos.Y / this.scaleUp)) + this.sampleOffsetY;
    sampleX %= textureSize;
    sampleY %= textureSize;
    if (sampleX < 0)
      sampleX = textureSize + sampleX;
    if (sampleY < 0)
      sampleY = textureSize + sampleY;
  }

  public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
  {
    if (this.blackFade.Value < 0.01f)
      return;
    if (!NebulaBase.DebugDrawNebulas)
      return;
    // Detail pass: additive blend, 1420 texels stretched over 9200 units, alpha 0.95 times the
    // fade.
    this.nebulaDrawColor = new Color(255, 220, 255);
    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, this.wrapSamplerState, (DepthStencilState) null, (RasterizerState) null, (Effect) null, new Matrix?(this.world.Camera.GetCameraMatrix()));
    this.alphaFactor = 0.95f * this.blackFade.Value;
    this.SetValues(9200, 1420);
    this.SetOffset(this.detailSampleOffsetX, this.detailSampleOffsetY);
    this.Droop(spriteBatch, (SpriteSheet) null);
    spriteBatch.End();
    // The second pass needs the custom effect; without it, only the detail pass is drawn.
    if (this.world.epsilon.nebulaEffect == null)
      return;
    this.world.epsilon.nebulaEffect.Parameters["FadeFactor"].SetValue(this.blackFade.Value);
    // Nebula pass: alpha blending through the effect, with only 210 texels over 9200 units (about
    // 43.8 units per texel). alphaFactor carries over from the first pass.
    this.nebulaDrawColor = new Color((int) byte.MaxValue, 140, (int) byte.MaxValue);
    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, this.wrapSamplerState, (DepthStencilState) null, (RasterizerState) null, this.world.epsilon.nebulaEffect, new Matrix?(this.world.Camera.GetCameraMatrix()));
    this.SetValues(9200, 210);
    this.SetOffset(this.nebulaSampleOffsetX, this.nebulaSampleOffsetY);
    this.Droop(spriteBatch, (SpriteSheet) null);
    spriteBatch.End();
  }

  public void Droop(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
  {
    Vector2 topLeft = this.world.Camera.CameraTopLeft();
    // The fraction lies in (0, 1]: 100 / 6.48 = 15.43 with ceiling 16 gives 0.43, and an exact
    // multiple gives 1. Subtracting fraction * scaleUp puts the draw origin at (ceiling - 1) *
    // scaleUp, so texels stay fixed in world space as the camera moves.
    float fractionX = topLeft.X / this.scaleUp - (float) Math.Ceiling((double) (topLeft.X / this.scaleUp)) + 1f;
    float fractionY = topLeft.Y / this.scaleUp - (float) Math.Ceiling((double) (topLeft.Y / this.scaleUp)) + 1f;
    Vector2 adjustFactor = new Vector2(fractionX * this.scaleUp, fractionY * this.scaleUp);
    int sampleX;
    int sampleY;
    this.VectorToSamplePos(topLeft, out sampleX, out sampleY);
    // The window crosses both texture edges, so four pieces are drawn (main, right, below and
    // diagonal); in each axis their sizes add up to sampleSize.
    if (sampleX + this.sampleSize > textureSize && sampleY + this.sampleSize > textureSize)
    {
      // Counts the texels past the edge. For example, sampleX 1900 with sampleSize 210 gives 62,
      // so the main piece is 148 wide and the right piece is 62 wide, placed 148 * scaleUp units
      // to the right.
      int overflowX = sampleX + this.sampleSize - textureSize;
      int overflowY = sampleY + this.sampleSize - textureSize;
      Vector2 rightOffset = new Vector2((float) (this.sampleSize - overflowX) * this.scaleUp, 0.0f);
      Vector2 downOffset = new Vector2(0.0f, (float) (this.sampleSize - overflowY) * this.scaleUp);
      Vector2 diagonalOffset = rightOffset + downOffset;
      int rightSampleX;
      int rightSampleY;
      // Each extra piece takes its texel start from its own shifted world position, which wraps
      // back to the start of the texture on the overflowing axis.
      this.VectorToSamplePos(topLeft + rightOffset, out rightSampleX, out rightSampleY);
      int downSampleX;
      int downSampleY;
      this.VectorToSamplePos(topLeft + downOffset, out downSampleX, out downSampleY);
      int diagonalSampleX;
      int diagonalSampleY;
      this.VectorToSamplePos(topLeft + diagonalOffset, out diagonalSampleX, out diagonalSampleY);
      this.DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, sampleX, sampleY, this.sampleSize - overflowX, this.sampleSize - overflowY);
      this.DrawNebula(spriteBatch, topLeft, adjustFactor, rightOffset, rightSampleX, rightSampleY, overflowX, this.sampleSize - overflowY);
      this.DrawNebula(spriteBatch, topLeft, adjustFactor, downOffset, downSampleX, downSampleY, this.sampleSize - overflowX, overflowY);
      this.DrawNebula(spriteBatch, topLeft, adjustFactor, diagonalOffset, diagonalSampleX, diagonalSampleY, overflowX, overflowY);
    }
    else if (sampleX + this.sampleSize > textureSize)
    {
      int overflowX = sampleX + this.sampleSize - textureSize;
      Vector2 rightOffset = new Vector2((float) (this.sampleSize - overflowX) * this.scaleUp, 0.0f);
      int rightSampleX;
      int rightSampleY;
      this.VectorToSamplePos(topLeft + rightOffset, out rightSampleX, out rightSampleY);
      this.DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, sampleX, sampleY, this.sampleSize - overflowX, this.sampleSize);
      this.DrawNebula(spriteBatch, topLeft, adjustFactor, rightOffset, rightSampleX, rightSampleY, overflowX, this.sampleSize);
    }
    else if (sampleY + this.sampleSize > textureSize)
    {
      int overflowY = sampleY + this.sampleSize - textureSize;
      Vector2 downOffset = new Vector2(0.0f, (float) (this.sampleSize - overflowY) * this.scaleUp);
      int downSampleX;
      int downSampleY;
      this.VectorToSamplePos(topLeft + downOffset, out downSampleX, out downSampleY);
      this.DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, sampleX, sampleY, this.sampleSize, this.sampleSize - overflowY);
      this.DrawNebula(spriteBatch, topLeft, adjustFactor, downOffset, downSampleX, downSampleY, this.sampleSize, overflowY);
    }
    else
      this.DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, sampleX, sampleY, this.sampleSize, this.sampleSize);
  }

  /// <summary>
  /// Draws one texture rectangle at the snapped origin plus the piece offset, scaled by scaleUp and
  /// tinted by the pass colour times alphaFactor.
  /// </summary>
  public void DrawNebula(
    SpriteBatch spriteBatch,
    Vector2 topLeft,
    Vector2 adjustFactor,
    Vector2 positionOffset,
    int sampleX,
    int sampleY,
    int sampleWidth,
    int sampleHeight)
  {
    spriteBatch.Draw(this.nebulaTexture, topLeft + positionOffset - adjustFactor, new Rectangle?(new Rectangle(sampleX, sampleY, sampleWidth, sampleHeight)), this.nebulaDrawColor * this.alphaFactor, 0.0f, Vector2.Zero, this.scaleUp, SpriteEffects.None, 1f);
  }
}
