/*
 * A single background label that fades in while typing out its message. Activate sets the position
 * and message, restarts the fade from 0 toward 1 and resets the character counter. Update advances
 * the fade and reveals one more character per call. Draw refills the text box with the revealed
 * prefix and draws it at half the faded alpha.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;


namespace Solar2
{
    public  class BcakgroundMissionTextItem : IDrawableObject
    {

        TextBox textBox;

        int characterCount = 0;

        string message;

        EasedFloat transitionAlpha = new EasedFloat(1f, Ease.quartEaseOut);

        const float alphaFactor = .5f;

        Color solarYellow = new Color(255, 255, 152);

        public Vector2 position = Vector2.Zero;

        public BcakgroundMissionTextItem(SpriteFont font)
        {

            // Middle and center alignment centres the text on position.
            textBox = new TextBox(font) { TextColor = solarYellow, Scale = 1.7f, TextAlign = Align.middle | Align.center };

        }

        public void Activate(string message, Vector2 position)
        {
            this.position = position;
            this.message = message;
            textBox.Position = position;

            transitionAlpha.AbsoluteValue = 0f;
            transitionAlpha.Value = 1f;

            textBox.TextBuilder.Remove(0, textBox.TextBuilder.Length);
            textBox.TextBuilder.Append(message, 0, message.Length);
            textBox.TextBuilder.Remove(0, textBox.TextBuilder.Length);

            characterCount = 0;
        }
        

        public void Update(float elapsed)
        {
            transitionAlpha.Update(elapsed);            
            // The counter grows once per call, not per unit of elapsed time, so typing speed
            // follows the update rate.
            characterCount++;
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spritesheet)
        {
            textBox.Alpha = transitionAlpha.Value*alphaFactor;

            // Clamped so Append never reads past the message: with "Hello" and a counter of 9, all
            // 5 characters are shown.
            int shownCharacters = characterCount;
            if (shownCharacters > message.Length)
            {
                shownCharacters = message.Length;
            }

            textBox.TextBuilder.Remove(0, textBox.TextBuilder.Length);
            textBox.TextBuilder.Append(message, 0, shownCharacters);

            textBox.Draw(spriteBatch);
        }
    }
}
