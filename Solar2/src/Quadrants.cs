/*
 * Draws a repeating star-and-debris background from an 18 by 18 grid of 1050-unit tiles, each
 * filled at construction with four to nine random sprites that are rotated, scaled and mirrored.
 * Draw finds the grid cell under the camera's top-left, wraps it into the grid and draws enough
 * tiles to cover the view, so the pattern repeats every 18900 world units. A faint title sprite is
 * added when World.Start_Position is near the screen. The eased fade, times alphaFactor, dims
 * everything, and drawing stops below 0.01.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2;

public class Quadrants : IDrawableObject
{
  public static bool DebugDrawQuadrants = true;
  public World world;
  private QuadrantTile[,] tiles;
  private QuadrantGraphic titleGraphic;
  private const int tileSize = 1050;
  private SpriteSheetRuntime.Anim stars;
  private EasedFloat blackFade = new EasedFloat(5f, new EaseFunction(Ease.quadEaseInOut));
  public float parallaxFactor = 1f;
  public float alphaFactor = 1f;

  public Quadrants(World world, float parallaxFactor, float alphaFactor)
  {
    this.world = world;
    this.parallaxFactor = parallaxFactor;
    this.alphaFactor = alphaFactor;
    SpriteSheet spriteSheet = world.Graphics.GetSheetOnName("backgrounds");
    this.blackFade.AbsoluteValue = 1f;
    this.stars = spriteSheet.GetAnim(17);
    this.tiles = new QuadrantTile[18, 18];
    for (int tileX = 0; tileX < this.tiles.GetLength(0); ++tileX)
    {
      for (int tileY = 0; tileY < this.tiles.GetLength(1); ++tileY)
      {
        this.tiles[tileX, tileY] = new QuadrantTile();
        // Random.Next(4, 10) excludes 10, so each tile gets 4 to 9 graphics.
        int graphicCount = world.random.Next(4, 10);
        for (int index = 0; index < graphicCount; ++index)
        {
          QuadrantGraphic quadrantGraphic;
          quadrantGraphic = default(QuadrantGraphic);
          quadrantGraphic.anim = this.GetRandomBackground();
          quadrantGraphic.rotation = Funk.RandAngle();
          quadrantGraphic.color = Color.White * 0.8f;
          quadrantGraphic.scale = Funk.RandFloat(0.6f, 1f);
          // Keeps the centre at least half the sprite's larger side, at its scale, from every tile
          // edge; a 200 by 100 sprite at scale 0.8 gets margin 80 and a centre between 80 and 970.
          float margin = (float) Math.Max(quadrantGraphic.anim.GetRectangle().Width, quadrantGraphic.anim.GetRectangle().Height) * 0.5f * quadrantGraphic.scale;
          quadrantGraphic.relativePosition = Funk.RandPosition(margin, 1050f - margin, margin, 1050f - margin);
          quadrantGraphic.spriteEffects = Funk.RandMirror();
          this.tiles[tileX, tileY].backgroundGraphics.Add(quadrantGraphic);
        }
      }
    }
    this.titleGraphic = default(QuadrantGraphic);
    this.titleGraphic.anim = spriteSheet.GetAnim(0);
    // The title is placed in absolute world coordinates rather than relative to a tile.
    this.titleGraphic.relativePosition = World.Start_Position;
    this.titleGraphic.color = Color.White * 0.26f;
    this.titleGraphic.scale = 2.4f;
    this.titleGraphic.spriteEffects = SpriteEffects.None;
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

  /// <summary>
  /// Next(16) returns 0 to 15, and the cases map these to animations 1 to 16 of the backgrounds
  /// sheet once each, so each is equally likely and the default case cannot be reached.
  /// </summary>
  public SpriteSheetRuntime.Anim GetRandomBackground()
  {
    switch (this.world.random.Next(16))
    {
      case 0:
        return this.world.Graphics.GetAnim("backgrounds", 1);
      case 1:
        return this.world.Graphics.GetAnim("backgrounds", 9);
      case 2:
        return this.world.Graphics.GetAnim("backgrounds", 10);
      case 3:
        return this.world.Graphics.GetAnim("backgrounds", 11);
      case 4:
        return this.world.Graphics.GetAnim("backgrounds", 12);
      case 5:
        return this.world.Graphics.GetAnim("backgrounds", 13);
      case 6:
        return this.world.Graphics.GetAnim("backgrounds", 14);
      case 7:
        return this.world.Graphics.GetAnim("backgrounds", 15);
      case 8:
        return this.world.Graphics.GetAnim("backgrounds", 16);
      case 9:
        return this.world.Graphics.GetAnim("backgrounds", 2);
      case 10:
        return this.world.Graphics.GetAnim("backgrounds", 3);
      case 11:
        return this.world.Graphics.GetAnim("backgrounds", 4);
      case 12:
        return this.world.Graphics.GetAnim("backgrounds", 5);
      case 13:
        return this.world.Graphics.GetAnim("backgrounds", 6);
      case 14:
        return this.world.Graphics.GetAnim("backgrounds", 7);
      case 15:
        return this.world.Graphics.GetAnim("backgrounds", 8);
      default:
        throw new Exception("Wa");
    }
  }

  public void Update(float elapsed)
  {
    this.blackFade.Update(elapsed);
  }

  public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
  {
    if (!Quadrants.DebugDrawQuadrants)
      return;
    if (this.blackFade.Value < 0.01f)
      return;
    // Floors the division, then takes the remainder; C# keeps the sign, so negatives are shifted
    // up. For example, top-left X -2000 gives floor(-1.905) = -2, remainder -2, tile 16.
    int startTileX = (int) Math.Floor((double) (this.world.Camera.CameraTopLeft().X / 1050f)) % this.tiles.GetLength(0);
    int startTileY = (int) Math.Floor((double) (this.world.Camera.CameraTopLeft().Y / 1050f)) % this.tiles.GetLength(1);
    if (startTileX < 0)
      startTileX += this.tiles.GetLength(0);
    if (startTileY < 0)
      startTileY += this.tiles.GetLength(1);
    float viewWidth = this.world.Camera.CameraRight() - this.world.Camera.CameraLeft();
    float viewHeight = this.world.Camera.CameraBottom() - this.world.Camera.CameraTop();
    // One extra tile covers the partly visible tile at the start: a 1920-unit view gives
    // ceil(1.83) + 1 = 3 columns.
    int tilesAcross = (int) Math.Ceiling((double) (viewWidth / 1050f)) + 1;
    int tilesDown = (int) Math.Ceiling((double) (viewHeight / 1050f)) + 1;
    float fade = this.blackFade.Value * this.alphaFactor;
    // Stars are dimmed by lerping their tint toward black rather than through alpha.
    Color starColor = Color.Lerp(Color.Black, Color.White, fade);
    for (int column = 0; column < tilesAcross; ++column)
    {
      for (int row = 0; row < tilesDown; ++row)
      {
        int tileX = (startTileX + column) % this.tiles.GetLength(0);
        int tileY = (startTileY + row) % this.tiles.GetLength(1);
        QuadrantTile tile = this.tiles[tileX, tileY];
        // The tile's world position uses the unwrapped cell index, so tiles keep advancing across
        // the world while their contents repeat from the wrapped grid.
        Vector2 tilePosition = new Vector2((float) (((int) Math.Floor((double) (this.world.Camera.CameraTopLeft().X / 1050f)) + column) * tileSize), (float) (((int) Math.Floor((double) (this.world.Camera.CameraTopLeft().Y / 1050f)) + row) * tileSize));
        spriteBatch.Draw(this.stars.SpriteSheet.Texture, tilePosition, new Rectangle?(this.stars.GetRectangle()), starColor, 0.0f, Vector2.Zero, 1.4f, tile.tileFlip, 1f);
        for (int index = 0; index < tile.backgroundGraphics.Count; ++index)
        {
          QuadrantGraphic backgroundGraphic = tile.backgroundGraphics[index];
          // Graphic positions are offsets from the tile's top-left and are drawn about the sprite
          // centre, so rotation does not move them.
          spriteBatch.Draw(backgroundGraphic.anim.SpriteSheet.Texture, tilePosition + backgroundGraphic.relativePosition, new Rectangle?(backgroundGraphic.anim.GetRectangle()), backgroundGraphic.color * fade, backgroundGraphic.rotation, backgroundGraphic.anim.GetCenterOrigin(), backgroundGraphic.scale, backgroundGraphic.spriteEffects, 1f);
        }
      }
    }
    // The title is drawn only when Camera.OnScreen reports Start_Position with a 2000 margin,
    // using the texture of the sheet passed to Draw.
    if (!this.world.Camera.OnScreen(World.Start_Position, 2000f))
      return;
    Color titleColor = this.titleGraphic.color;
    spriteBatch.Draw(spriteSheet.Texture, this.titleGraphic.relativePosition, new Rectangle?(this.titleGraphic.anim.GetRectangle()), titleColor * (this.blackFade.Value * this.alphaFactor), this.titleGraphic.rotation, this.titleGraphic.anim.GetOrigin(), this.titleGraphic.scale, this.titleGraphic.spriteEffects, 1f);
  }
}
