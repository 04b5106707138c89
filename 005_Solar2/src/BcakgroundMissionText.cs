/*
 * Shows mission messages as faint yellow text in the world that types itself out one character per
 * update while fading in. BcakgroundMissionText pools the items: AddText takes one and activates
 * it, Update ticks each item and returns it to the pool once its position is off camera by more
 * than a 4000-unit margin, and Draw wraps the items' drawing in one additive, blurred batch using
 * the camera matrix. Activate must run before an item is drawn, because Draw reads the message it
 * stores.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;
using Power.Core;

namespace Solar2
{
    public class BcakgroundMissionTextItem : IDrawableObject
    {
        public Vector2 position;

        TextBox textBox;
        string message;
        int characterCount;
        /// <summary>
        /// Halves the eased alpha, so the text never gets brighter than 0.5 opacity.
        /// </summary>
        const float alphaFactor = .5f;

        EasedFloat transitionAlpha;
        Color solarYellow;

        public BcakgroundMissionTextItem(SpriteFont font)
        {
            position = Vector2.Zero;

            // transition alpha
            float transitionAlphaEasedTime = 1.0f;
            EaseFunction transitionAlphaEaseFunction = Ease.quartEaseOut;
            transitionAlpha = new EasedFloat(transitionAlphaEasedTime, transitionAlphaEaseFunction);

            solarYellow = new Color(255, 255, 152); // sunlight hex->rgb

            TextBox tmpTextBox = new TextBox(font, null,
                new Vector2(1.7f, 1.7f), 0.0f, TextBoxAlign.Center);
            tmpTextBox.Color = solarYellow;
            textBox = tmpTextBox;
        }

        public void Activate(string message, Vector2 position)
        {
            this.position = position;
            this.message = message;
            textBox.Position = position;

            // Restarts the one-second quartEaseOut fade from 0 toward 1 for each new message.
            transitionAlpha.AbsoluteValue = 0.0f;
            transitionAlpha.Value = 1.0f;

            // setting up text
            textBox.TextBuilder.Remove(0, textBox.TextBuilder.Length);
            textBox.TextBuilder.Append(message, 0, message.Length);

            textBox.SetAlign(TextBoxAlign.Center);

            // SetAlign runs while the builder holds the whole message; the builder is then emptied
            // so drawing starts with no characters shown.
            textBox.TextBuilder.Remove(0, textBox.TextBuilder.Length);
            characterCount = 0;
        }

        public void Update(float elapsed)
        {
            transitionAlpha.Update(elapsed);
            // Counts frames, not seconds, so the reveal speed follows the update rate rather than
            // elapsed.
            characterCount += 1;
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
            textBox.Alpha = transitionAlpha.Value * alphaFactor;

            int numberOfCharacters = characterCount;
            // Clamps the frame count to the message length; for "abc" after 5 updates, 3
            // characters are drawn.
            if (numberOfCharacters > message.Length)
                numberOfCharacters = message.Length;

            textBox.TextBuilder.Remove(0, textBox.TextBuilder.Length);
            textBox.TextBuilder.Append(message, 0, numberOfCharacters);

            textBox.Draw(spriteBatch);
        }
    }

    public class BcakgroundMissionText : PooledDepthContainer<BcakgroundMissionTextItem>
    {
        public World world;

        public BcakgroundMissionText(World world)
        {
            this.world = world;
        }

        public void AddText(string message, Vector2 position)
        {
            BcakgroundMissionTextItem missionText = GetNewObject();
            missionText.Activate(message, position);
        }

        public void Update(float elapsed)
        {
            // Runs from the end, so returning an item to the pool inside the loop does not shift
            // the items still to be visited.
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                BcakgroundMissionTextItem missionTextItem = objects[i];

                if (!world.Camera.OnScreen(missionTextItem.position, 4000.0f))
                {
                    ReturnObject(missionTextItem);
                    continue;
                }

                missionTextItem.Update(elapsed);
            }
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, world.epsilon.blurEffect, world.Camera.GetCameraMatrix());
            base.Draw(spriteBatch, spriteSheet);
            spriteBatch.End();
        }
    }
}
