/*
 * Keeps a rolling chaos score while isChaos is on. ReportChaos queues each amount with the current
 * internal time. Update drops entries older than 60 time units, sums the rest into currentScore
 * and raises highestScore if it is beaten, restarting the window whenever the player's body type
 * changes. Draw prints both scores, floored, near the top right of the title-safe area.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class ChaosManager : IDrawableObject
    {
        World world;

        SpriteFont font;

        /// <summary>
        /// Capacity and maximum capacity are both 64 characters, so the builder is reused without
        /// growing.
        /// </summary>
        System.Text.StringBuilder stringBuilder = new StringBuilder(64, 64);

        public bool isChaos = false;

        public float internalTime = 0;

        public float highestScore = 0;

        public float currentScore = 0;

        /// <summary>
        /// Items are queued in nondecreasing time order, so pruning only needs to look at the
        /// front.
        /// </summary>
        Queue<ChaosItem> queue = new Queue<ChaosItem>(5);

        public BodyType scoreForType = BodyType.None;

        public ChaosManager(World world, SpriteFont font)
        {
            this.world = world;
            this.font = font;
        }

        public void ReportChaos(float amount)
        {
            if (!isChaos)
                return;

            ChaosItem item;
            item.force = amount;
            item.time = internalTime;
            queue.Enqueue(item);
        }

        struct ChaosItem
        {
            public float force;
            public float time;
        }

        public void Update(float elapsed)
        {
            if (world.Player.Control == null || !isChaos)
                return;

            // A new body type restarts the clock and empties the queue; highestScore is kept.
            if (!world.Player.isType(scoreForType))
            {
                scoreForType = world.Player.Control.bodyType;
                internalTime = 0;
                queue.Clear();
            }

            internalTime += elapsed;

            // With internalTime at 100, an item from 39.5 is dropped and one from 40 is kept.
            while (queue.Count > 0)
            {
                if (queue.Peek().time < internalTime - 60f)
                {
                    queue.Dequeue();
                }
                else
                {
                    break;
                }
            }

            currentScore = 0f;
            foreach (ChaosItem item in queue)
            {
                currentScore += item.force;
            }

            if (currentScore > highestScore)
            {
                highestScore = currentScore;
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (!isChaos)
                return;


            // Text starts 510 pixels left of the safe area's right edge and 10 pixels below its
            // top; the best score sits 40 pixels lower.
            Vector2 pos = new Vector2(spriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Right - 510, spriteBatch.GraphicsDevice.Viewport.TitleSafeArea.Top + 10);

            float roundedScore = (float)Math.Floor(currentScore);
            float roundedHigh = (float)Math.Floor(highestScore);


            stringBuilder.Remove(0, stringBuilder.Length);
            stringBuilder.ConcatFormat("Chaos {0} {1}", roundedScore, "");
            spriteBatch.DrawString(font, stringBuilder, pos, Color.White);

            stringBuilder.Remove(0, stringBuilder.Length);
            stringBuilder.ConcatFormat("Chaos {0} {1}", roundedHigh, "");
            spriteBatch.DrawString(font, stringBuilder, pos + new Vector2(0, 40), Color.White);



        }
    }
}
