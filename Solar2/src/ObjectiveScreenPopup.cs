/*
 * Shows one objective as a panel with a colored background, its name, a complete or incomplete
 * line and an icon taken from a sprite sheet. Activate loads the objective's text, status and
 * icon; SetHighlighted sets the eased highlight target; Update advances the eased position and
 * highlight and rebuilds the hit area from the current position; Draw renders at that position.
 * Update must run before MouseOver can hit, because the hit area starts empty.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Power;

namespace Solar2
{
    public class ObjectiveScreenPopup
    {
        SpriteFont font;

        int iconIndex = 0;
        /// <summary>
        /// Screen position of the panel; its current Value is the top-left used for drawing and the
        /// hit area.
        /// </summary>
        EasedVector position = new EasedVector(0.5f, Ease.quadEaseInOut);
        /// <summary>
        /// Eased between 0 and 1; raises the background alpha from 0.15 to 0.40 when fully
        /// highlighted.
        /// </summary>
        EasedFloat highlight = new EasedFloat(0.2f, Ease.quadEaseInOut);

        public bool isHighlighted = false;
        TextBox nameTextBox, completedTextBox;

        /// <summary>
        /// Empty until the first Update, so MouseOver reports false before then.
        /// </summary>
        public Rectangle HitArea = Rectangle.Empty;

        string description;

        bool isCompleted = false;
        Color baseColor;

        public ObjectiveScreenPopup(SpriteFont font, Vector2 internalPosition)
        {
            position.AbsoluteValue = internalPosition;
            position.Value = internalPosition;

            this.font = font;

            // TEXT SETUP

            nameTextBox = new TextBox(font)
            {
                Position = new Vector2(50, 5),
                TextColor = MenuScreen.SolarYellow,
                TextAlign = Align.Left | Align.Center,
                ScaleVector = new Vector2(0.8f, 1.0f),
                Width = 280,
            };

            completedTextBox = new TextBox(font)
            {
                Position = new Vector2(50, 25),
                TextAlign = Align.Left | Align.Center,
                ScaleVector = new Vector2(0.8f, 1.0f),
                Width = 280,
            };
            nameTextBox.SetOutline(1, MenuScreen.OutlineColor);
            completedTextBox.SetOutline(1, MenuScreen.OutlineColor);
        }
        /// <summary>
        /// Green marks a completed objective and red an incomplete one; the status text uses that
        /// color blended 30 % toward white.
        /// </summary>
        public void Activate(string objName)
        {
            isCompleted = ObjectiveData.IsCompleted(objName);
            description = Strung.Get(ObjectiveData.GetDescription(objName));
            nameTextBox.Text = Strung.Get(ObjectiveData.GetName(objName));
            completedTextBox.Text = isCompleted ? Strung.Get("menu_complete") : Strung.Get("menu_incomplete");
            iconIndex = ObjectiveData.GetIcon(objName);
            baseColor = isCompleted ? Color.Green : Color.Red;
            completedTextBox.TextColor = Color.Lerp(baseColor, Color.White, 0.3f);
        }



        /// <summary>
        /// Only a change of state sets a new target, so repeated calls with the same value do
        /// nothing.
        /// </summary>
        public void SetHighlighted(bool newIsHighlighted)
        {
            if (!isHighlighted && newIsHighlighted)
            {
                highlight.Value = 1;
                isHighlighted = newIsHighlighted;
            }
            else if (isHighlighted && !newIsHighlighted)
            {
                highlight.Value = 0;
                isHighlighted = newIsHighlighted;
            }
        }

        public string GetDescription()
        {
            return description;
        }

        public bool MouseOver(Vector2 mousePosition)
        {
            return HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
        }

        public void Update(float elapsed)
        {
            position.Update(elapsed);
            highlight.Update(elapsed);


            // Rebuilt each frame so the 350 x 48 area follows the panel while it eases.
            HitArea = new Rectangle((int)position.Value.X, (int)position.Value.Y, 350, 48);
        }
        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spritesheet, float localAlpha)
        {
            Vector2 myPosition = position.Value;

            // Background alpha is localAlpha * (0.15 + 0.25 * highlight): 0.15 at rest and 0.40
            // when highlighted.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, baseColor * (localAlpha * (0.15f + 0.25f * highlight.Value)));

            nameTextBox.Draw(spriteBatch, localAlpha, myPosition);

            completedTextBox.Draw(spriteBatch, localAlpha, myPosition);

            SpriteSheetRuntime.Anim anim = spritesheet.GetAnim(iconIndex);

            // The icon is drawn at the panel's top-left around the animation's own origin, at
            // three-quarter scale.
            spriteBatch.Draw(spritesheet.Texture, 
                position: myPosition, 
                sourceRectangle: anim.GetRectangle(), 
                color: Color.White * localAlpha, 
                rotation: 0.0F, 
                origin: anim.GetOrigin(), 
                scale: 0.75f,
                effects: SpriteEffects.None, 
                layerDepth: 1.0f);
        }
    }
}
