/*
 * Draws one selectable row of the missions screen: a tinted backdrop, a tree name and one icon per
 * mission, each colored by that mission's completion state. The owning screen builds it at a fixed
 * slot and calls Activate to give it a name and mission list. After that it calls Update and Draw
 * every frame, and MouseOver only starts to hit after an Update, because Update rebuilds the hit
 * rectangle from the eased position. SetHighlighted sets a 0-or-1 highlight target that brightens
 * the backdrop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class MissionPopup
    {
        public Microsoft.Xna.Framework.Graphics.SpriteFont font;
        private TextBox nameTextBox;
        /// <summary>
        /// Screen position of the popup's top-left corner; Update places HitArea from it and Draw
        /// uses it as the origin for the text and icons.
        /// </summary>
        private EasedVector position;
        /// <summary>
        /// Its target is 1 while highlighted and 0 otherwise; Draw adds 0.2 times its current value
        /// to the backdrop alpha.
        /// </summary>
        private EasedFloat highlight;
        public bool isHighlighted;
        public Microsoft.Xna.Framework.Rectangle HitArea;
        private Epsilon epsilon;

        /// <summary>
        /// Mission keys for this tree, set by Activate; Draw reads Count without a null check, so
        /// Activate must run before the first Draw.
        /// </summary>
        private List<string> missions;

        public MissionPopup(SpriteFont font, Microsoft.Xna.Framework.Vector2 internalPosition, Epsilon epsilon)
        {
            this.epsilon = epsilon;

            position = new EasedVector(0.5f, Power.Ease.quadEaseInOut);
            position.AbsoluteValue = internalPosition;
            position.Value = internalPosition;

            highlight = new EasedFloat(0.2f, Power.Ease.quadEaseInOut);

            HitArea = Microsoft.Xna.Framework.Rectangle.Empty;

            this.font = font;
            nameTextBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Center);
            // This offset is drawn relative to the popup position that Draw passes in; the box
            // starts centred with zero width until Activate switches it to left alignment.
            nameTextBox.Position = new Microsoft.Xna.Framework.Vector2(5, 10);
            nameTextBox.Color = MenuScreen.SolarYellow;
            nameTextBox.SetOutline(1, MenuScreen.OutlineColor);
        }

        public void Activate(string missionTreeName, List<string> missions)
        {
            this.missions = missions;
            nameTextBox.Text = missionTreeName;
            nameTextBox.SetAlign(TextBoxAlign.Left);
        }

        public void SetHighlighted(bool newIsHighlighted)
        {
            // Only a change of state sets a new highlight target, so repeated calls with the same
            // value leave a running ease untouched.
            if (!isHighlighted && newIsHighlighted == true)
            {
                highlight.Value = 1;
                isHighlighted = newIsHighlighted;
            }
            if (isHighlighted && !newIsHighlighted)
            {
                highlight.Value = 0;
                isHighlighted = newIsHighlighted;
            }
        }

        public List<string> GetMissions()
        {
            return missions;
        }

        public string GetMissionTreeName()
        {
            return nameTextBox.Text;
        }

        public bool MouseOver(Vector2 mousePosition)
        {
            return HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
        }

        public void Update(float elapsed)
        {
            position.Update(elapsed);
            highlight.Update(elapsed);
            // Rebuilt every frame at a fixed 350 by 40 from the truncated eased position, so hit
            // testing follows the popup while it moves.
            HitArea = new Microsoft.Xna.Framework.Rectangle
                ((int)position.Value.X, (int)position.Value.Y, 350, 40);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, float localAlpha)
        {
            // A tree counts as done when every mission is completed normally or with cheats, and
            // requiresLat41 records a cheat-only completion among the missions checked. The loop
            // stops at the first unfinished mission, and an empty list leaves completedAll true.
            bool completedAll = true;
            bool requiresLat41 = false;
            for (int i = 0; i < missions.Count; i++)
            {
                if (MissionData.IsCheatCompleted(missions[i]) && !MissionData.IsCompleted(missions[i]))
                    requiresLat41 = true;

                if (!MissionData.IsCompleted(missions[i]) && !MissionData.IsCheatCompleted(missions[i]))
                {
                    completedAll = false;
                    break;
                }
            }

            Microsoft.Xna.Framework.Vector2 popupPosition = position.Value;

            Microsoft.Xna.Framework.Color areaColor = Microsoft.Xna.Framework.Color.White;
            float areaAlpha = 0.2f;
            // Example: completed, completed, cheat-completed gives yellow at 0.3; all three
            // completed gives green at 0.2. Unfinished trees keep white at 0.2, and full highlight
            // adds 0.2 to any of these.
            if (completedAll)
            {
                areaColor = (!requiresLat41) ? new Microsoft.Xna.Framework.Color(0, 240, 0) : new Microsoft.Xna.Framework.Color(255, 220, 0);
                areaAlpha = (!requiresLat41) ? 0.2f : 0.3f;
            }

            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, areaColor * (localAlpha * (areaAlpha + highlight.Value * 0.2f)));
            nameTextBox.Draw(spriteBatch, popupPosition, localAlpha);

            for (int j = 0; j < missions.Count; j++)
            {
                // Icons step 40 pixels right from x 230, so the fourth (j = 3) sits at x 350, the
                // right edge of the hit rectangle.
                Microsoft.Xna.Framework.Vector2 iconPos = new Microsoft.Xna.Framework.Vector2(230 + (40 * j), 20) + popupPosition;

                Microsoft.Xna.Framework.Color arrowModulate = Microsoft.Xna.Framework.Color.White;
                float arrowAlpha = 0.4f;
                // A normal completion takes precedence over a cheat completion for the icon tint.
                if (MissionData.IsCompleted(missions[j]))
                {
                    arrowModulate = new Microsoft.Xna.Framework.Color(0, 255, 0);
                    arrowAlpha = 0.6f;
                }
                else if (MissionData.IsCheatCompleted(missions[j]))
                {
                    arrowModulate = new Microsoft.Xna.Framework.Color(250, 200, 0);
                    arrowAlpha = 0.6f;
                }

                // The backdrop sprite at scale 0.625 carries the completion tint. The mission's
                // own indicator sprite, found through the world's mission list, is drawn over it
                // at 0.5 in plain white.
                Anim iconBackAnim = spritesheet.GetAnim(11);
                spriteBatch.Draw(spritesheet.Texture, iconPos, iconBackAnim.GetRectangle(),
                    arrowModulate * localAlpha * arrowAlpha, 0.0f, iconBackAnim.GetOrigin(), 0.625f, SpriteEffects.None, 1.0f);

                Anim iconAnim = spritesheet.GetAnim(epsilon.world.God.Missions.GetMission(missions[j]).MissionIndicator);
                spriteBatch.Draw(spritesheet.Texture, iconPos, iconAnim.GetRectangle(),
                    Microsoft.Xna.Framework.Color.White * localAlpha, 0.0f, iconAnim.GetOrigin(), 0.5f, SpriteEffects.None, 1.0f);
            }
        }
    }
}
