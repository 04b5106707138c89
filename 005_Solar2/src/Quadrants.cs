/*
 * Keeps a 6 by 6 grid of QuadrantTile backgrounds following the camera with parallax, plus one
 * title sprite fixed at World.Start_Position. The constructor adds the tiles to the inherited
 * depth container, activates them, then places the grid at the start position. Update moves the
 * grid with the camera and writes each tile's worldPosition. Draw passes the fade times
 * alphaFactor to every tile. Tiles call back into UpdateBackgroundGraphics for their sprites,
 * which are chosen with world.random and Funk.
 */
using System;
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
    public class Quadrants : BasicDepthContainer<QuadrantTile>
    {
        public static bool DebugDrawQuadrants = true;
        public World world;

        private TileManager<QuadrantTile> tiles;
        private List<QuadrantTile> allTiles;

        /// <summary>
        /// Eased fade level. Draw skips everything below 0.01 and otherwise multiplies it by
        /// alphaFactor for every tile and the title.
        /// </summary>
        private EasedFloat blackFade = new EasedFloat(5f, Ease.quadEaseInOut);
        /// <summary>
        /// Update multiplies the camera center by this to get the parallax shift; a worked number
        /// is given there.
        /// </summary>
        public float parallaxFactor = 1f;
        public float alphaFactor = 1f;

        QuadrantGraphic titleGraphic;

        public Quadrants(World world, float parallaxFactor, float alphaFactor)
        {
            this.world = world;
            this.parallaxFactor = parallaxFactor;
            this.alphaFactor = alphaFactor;
            blackFade.AbsoluteValue = 1f;

            // The tiles are 1500 units wide, 6 across and 6 down; UpdateBackgroundGraphics places
            // sprites against the same 1500 bound.
            tiles = new TileManager<QuadrantTile>(1500f, 6, 6);
            allTiles = tiles.GetAllTiles();
            for (int t = 0; t < allTiles.Count; t++) { this.AddObject(allTiles[t]); }
            // Activate runs only after every tile has been added, and each call fills that tile's
            // sprites from this object.
            for (int t = 0; t < allTiles.Count; t++) { allTiles[t].Activate(this); }
            tiles.UpdateTileLocations(World.Start_Position);

            {
                // The title uses the "title" anim of the backgrounds sheet, centred on its origin
                // at the start position, at 26% white and 2.4 times size; its rotation stays at
                // the default.
                SpriteSheet sheet = world.Graphics.GetSheetOnName("backgrounds");
                titleGraphic.animRect = sheet.GetAnimRect("title");
                titleGraphic.relativePosition = World.Start_Position;
                titleGraphic.color = Color.White * 0.26f;
                titleGraphic.scale = 2.4f;
                titleGraphic.spriteEffects = SpriteEffects.None;
                titleGraphic.origin = sheet.GetAnimOrigin("title");
            }
        }

        public void SetFadeOut(float fadeOutTime)
        {
            blackFade.TransitionTime = fadeOutTime;
            blackFade.Value = 0f;
        }

        public void SetFadeIn(float fadeInTime)
        {
            blackFade.TransitionTime = fadeInTime;
            blackFade.Value = 1f;
        }

        public void SetAbsoluteFade(float fade)
        {
            blackFade.AbsoluteValue = fade;
        }

        public Rectangle GetStarsRectangle()
        {
            // Anim 17 of the backgrounds sheet is the star field; anims 1 to 16 are the random
            // sprites chosen below.
            SpriteSheetRuntime.Anim stars = world.Graphics.GetAnim("backgrounds", 17);
            return stars.GetRectangle();
        }

        public SpriteSheetRuntime.Anim GetRandomBackground()
        {
            // Next(16) returns 0 to 15, and the sixteen cases map these one to one onto anims 1 to
            // 16. Each anim is therefore equally likely, and the throw after the switch is not
            // reached.
            switch (world.random.Next(16))
            {
                case 0: return world.Graphics.GetAnim("backgrounds", 1);
                case 1: return world.Graphics.GetAnim("backgrounds", 9);
                case 2: return world.Graphics.GetAnim("backgrounds", 10);
                case 3: return world.Graphics.GetAnim("backgrounds", 11);
                case 4: return world.Graphics.GetAnim("backgrounds", 12);
                case 5: return world.Graphics.GetAnim("backgrounds", 13);
                case 6: return world.Graphics.GetAnim("backgrounds", 14);
                case 7: return world.Graphics.GetAnim("backgrounds", 15);
                case 8: return world.Graphics.GetAnim("backgrounds", 16);
                case 9: return world.Graphics.GetAnim("backgrounds", 2);
                case 10: return world.Graphics.GetAnim("backgrounds", 3);
                case 11: return world.Graphics.GetAnim("backgrounds", 4);
                case 12: return world.Graphics.GetAnim("backgrounds", 5);
                case 13: return world.Graphics.GetAnim("backgrounds", 6);
                case 14: return world.Graphics.GetAnim("backgrounds", 7);
                case 15: return world.Graphics.GetAnim("backgrounds", 8);
            }
            throw new Exception("Wa");
        }

        public void UpdateBackgroundGraphics(ref List<QuadrantGraphic> graphics)
        {
            // The list is cleared and refilled in place, so a tile keeps the same list object
            // across Shifted calls.
            graphics.Clear();
            // Next(5, 12) gives 5 to 11 sprites per tile.
            int count = world.random.Next(5, 12);
            for (int i = 0; i < count; i++)
            {
                QuadrantGraphic g = new QuadrantGraphic();
                g.animRect = GetRandomBackground().GetRectangle();
                g.rotation = Funk.RandAngle();
                g.color = Color.White * 0.8f;
                g.scale = Funk.RandFloat(0.8f, 1.2f);
                // maxDist is half the rectangle's diagonal, the farthest a corner reaches from the
                // centred origin at scale 1 under any rotation. Positions are kept that far inside
                // the 1500-unit tile. Example: a 200 by 100 rectangle gives about 111.8, so each
                // axis ranges from 111.8 to 1388.2.
                float maxDist = (float)Math.Sqrt(Math.Pow(g.animRect.Width / 2f, 2) + Math.Pow(g.animRect.Height / 2f, 2));
                g.relativePosition = Funk.RandPosition(maxDist, 1500f - maxDist, maxDist, 1500f - maxDist);
                g.spriteEffects = Funk.RandMirror();
                g.origin = new Vector2(g.animRect.Width / 2f, g.animRect.Height / 2f);
                graphics.Add(g);
            }
        }

        public void Update(float elapsed)
        {
            // The grid is located around the camera center plus parallaxShift, then every tile is
            // moved back by parallaxShift, so a tile's world position shifts by -parallaxFactor
            // times the camera's movement. Example: factor 0.5 and center (1000, 0) give a shift
            // of (500, 0). The grid is laid out around (1500, 0) and its tiles are placed 500
            // units to the left.
            Vector2 parallaxShift = world.Camera.CameraCenter() * parallaxFactor;
            tiles.UpdateTileLocations(world.Camera.CameraCenter() + parallaxShift);
            blackFade.Update(elapsed);

            for (int x = 0; x < tiles.gridWidth; x++)
            {
                for (int y = 0; y < tiles.gridHeight; y++)
                {
                    QuadrantTile tile = tiles.GetTileAt(x, y);
                    // Recomputed for every tile on every update: column x and row y add x and y
                    // times tileSize to the grid origin.
                    tile.worldPosition = tiles.GridPosition; //gridPosition is the starting world position of our tile grid.
                    tile.worldPosition.X += x * tiles.tileSize;
                    tile.worldPosition.Y += y * tiles.tileSize;
                    tile.worldPosition -= parallaxShift;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (!DebugDrawQuadrants)
                return;
            if (blackFade.Value < 0.01f)
                return;

            // objects is the inherited container list that the constructor filled with all 36
            // tiles.
            for (int x = 0; x < objects.Count; x++)
            {
                objects[x].Draw(spriteBatch, spriteSheet, blackFade.Value * alphaFactor);
            }
            
            // The title is drawn after the tiles, and only when the start position passes the
            // 2000-unit OnScreen test.
            if (world.Camera.OnScreen(World.Start_Position, 2000f))
            {
                spriteBatch.Draw(spriteSheet.Texture, titleGraphic.relativePosition, titleGraphic.animRect, titleGraphic.color * (blackFade.Value * alphaFactor), titleGraphic.rotation, titleGraphic.origin, titleGraphic.scale, titleGraphic.spriteEffects, 1f);
            }
        }
    }
}
