/*
 * One tile on a mission grid. Activate gives it a mission id and position, Update advances the
 * highlight ease and rebuilds its 60×60 HitArea from that position, MouseOver tests a point
 * against the area, and Draw colors the tile by completion state. HitArea only changes in Update,
 * so after Activate moves the tile, MouseOver uses the old area until the next Update. Tiles are
 * green when completed, gold when only cheat-completed or unlocked through overrideUnlockAll, and
 * faint white when locked.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    public class MissionPopup
    {
        private Epsilon epsilon;
        public SpriteFont font;
        public Vector2 position;
        private string mission;

        /// <summary>
        /// Set to 1 or 0 when the highlight state changes and advanced in Update; Draw adds Value *
        /// 0.2 * highlightMulti to the tile's alpha.
        /// </summary>
        EasedFloat highlight = new EasedFloat(0.2f, Ease.quadEaseInOut);

        public bool isHighlighted = false;
        /// <summary>
        /// Empty until the first Update, so MouseOver returns false before then.
        /// </summary>
        public Rectangle HitArea = Rectangle.Empty;

        Vector2 size = new Vector2(60,60);

        /// <summary>
        /// Stays -1 until Activate supplies a value.
        /// </summary>
        public int RequiredBody = -1;

        bool overrideUnlockAll = false;

        public MissionPopup(SpriteFont font, Vector2 internalPosition, Epsilon epsilon, bool overrideUnlockAll)
        {
            this.epsilon = epsilon;
            this.position = internalPosition;
            this.font = font;
            this.overrideUnlockAll = overrideUnlockAll;
        }

        public void Activate(string mission, Vector2 positi, int requiredBody)
        {
            this.position = positi;
            this.mission = mission;
            RequiredBody = requiredBody;
        }

        /// <summary>
        /// Touches highlight only when the state actually changes, so calling this every frame with
        /// the same value leaves the ease alone.
        /// </summary>
        public void SetHighlighted(bool newIsHighlighted)
        {
            if (!isHighlighted && newIsHighlighted)
            {
                highlight.Value = 1.0f;
                isHighlighted = newIsHighlighted;
            }
            else if (isHighlighted && !newIsHighlighted)
            {
                highlight.Value = 0.0f;
                isHighlighted = newIsHighlighted;
            }

        }

        public string GetMission()
        {
            return mission;
        }

        /// <summary>
        /// Coordinates are truncated to int before the test against the last HitArea.
        /// </summary>
        public bool MouseOver(Vector2 mousePosition)
        {
            return HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
        }

        public void Update(float elapsed)
        {
            highlight.Update(elapsed);
                        
            // Rebuilt every frame from position, so the area follows any change made by Activate.
            HitArea = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, float localAlpha, float highlightMulti)
        {
            bool isAvailable = true;
            bool isGodMode = false;

            // Cheat-completed but not normally completed counts as god mode; completed neither way
            // is locked, unless overrideUnlockAll unlocks it and also marks it as god mode.
            if (MissionData.IsCheatCompleted(mission) && !MissionData.IsCompleted(mission))
            {
                isGodMode = true;
            }
            
            if (!MissionData.IsCompleted(mission) && !MissionData.IsCheatCompleted(mission))
            {
                isAvailable = false;
            }

            if (!isAvailable && overrideUnlockAll)
            {
                isAvailable = true;
                isGodMode = true;
            }

            Vector2 pos = position;            

            Color statusColor = Color.White;
            float statusAlpha = 0.1f;
            
            // Locked tiles stay white at 0.1, completed ones go green at 0.2, god ones gold at
            // 0.3. Example: completed, highlight fully on, highlightMulti 1 and localAlpha 1 give
            // 0.2 + 0.2 = 0.4.
            if (isAvailable)
            {
                statusColor = isGodMode ? new Color(255, 220, 0) : new Color(0, 240, 0);
                statusAlpha = isGodMode ? 0.3f : 0.2f;
            }

            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, statusColor * (localAlpha * (statusAlpha + (highlight.Value) * 0.2f * highlightMulti)));

            Anim backAnim = spritesheet.GetAnim((int)Sprites.quadIndicator);
            // The mission id from Activate must be known to God.Missions, since its
            // MissionIndicator is read without a check.
            Anim missionAnim = spritesheet.GetAnim(epsilon.world.God.Missions.GetMission(mission).MissionIndicator);

            Vector2 statsPosition = pos;

            Color subStatusColor = Color.White;
            float subStatusAlpha = 0.3f;

            // The indicator background looks only at real completion state, so a tile unlocked by
            // overrideUnlockAll keeps the white 0.3 background.
            if (MissionData.IsCompleted(mission))
            {
                subStatusColor = new Color(0, 255, 0);
                subStatusAlpha = 0.5f;
            }
            else if (MissionData.IsCheatCompleted(mission))
            {
                subStatusColor = new Color(250, 200, 0);
                subStatusAlpha = 0.5f;
            }

            // Both sprites are centered at position + (30, 30), the middle of the tile, with the
            // mission icon scaled to 0.8.
            spriteBatch.Draw(spritesheet.Texture, statsPosition + size * 0.5f, backAnim.GetRectangle(), subStatusColor * localAlpha * subStatusAlpha, 0, backAnim.GetCenterOrigin(), 1.0f, SpriteEffects.None, 1.0f);
            spriteBatch.Draw(spritesheet.Texture, statsPosition + size * 0.5f, missionAnim.GetRectangle(), Color.White * localAlpha, 0, missionAnim.GetCenterOrigin(), 0.8f, SpriteEffects.None, 1.0f);

        }

        

       
    }
}
