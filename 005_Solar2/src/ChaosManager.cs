/*
 * Keeps a rolling 60-second sum of chaos amounts reported while chaos mode is on, tracks the
 * highest sum reached, and prints both at the top right of the title-safe area. ReportChaos
 * timestamps each amount with an internal clock that only advances in Update while a player body
 * is controlled. Update drops expired entries and recomputes the sum.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Power;
using Power.Core;

namespace Solar2
{
    public class ChaosManager : IDrawableObject
    {
        struct ChaosItem
        {
            public float force;
            public float time;
        }
        private World world;
        private SpriteFont font;
        public bool isChaos;

        public float internalTime;
        public float highestScore;
        public float currentScore;

        public BodyType scoreForType;

        private StringBuilder stringBuilder = new StringBuilder(64, 64);

        private Queue<ChaosItem> queue = new Queue<ChaosItem>(5);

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
            // Uses internal time rather than wall time, so entries line up with the clock Update
            // advances.
            item.time = internalTime;
            queue.Enqueue(item);
        }

        public void Update(float elapsed)
        {
            if (world.Player.Control == null || !isChaos)
                return;

            // Switching to another body type resets the clock and the window, but the highest
            // score carries over.
            if (!world.Player.isType(scoreForType))
            {
                scoreForType = world.Player.Control.bodyType;
                internalTime = 0.0f;
                queue.Clear();
            }

            internalTime += elapsed;
            while (queue.Count > 0)
            {
                ChaosItem item = queue.Peek();

                // Entries are queued in time order, so dequeuing stops at the first one not yet
                // expired. With internalTime 80, an entry at 10 is dropped (10 < 20) while one at
                // 75 stays.
                if (item.time < internalTime - 60.0f)
                    queue.Dequeue();
                else
                    break;
            }

            currentScore = 0.0f;
            foreach (ChaosItem item in queue)
            {
                currentScore += item.force;
            }

            if (currentScore > highestScore) highestScore = currentScore;
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (!isChaos)
                return;

            Vector2 place;
            Rectangle safeArea = spriteBatch.GraphicsDevice.Viewport.TitleSafeArea;
            // Text starts 510 pixels in from the right safe edge; the best score is drawn 40
            // pixels below the current one.
            place = new Vector2(safeArea.Right - 510, safeArea.Top + 10);

            float score = (float)Math.Floor(currentScore);
            float score2 = (float)Math.Floor(highestScore);


            stringBuilder.Remove(0, stringBuilder.Length);
            stringBuilder.ConcatFormat("Chaos {0} {1}", score, string.Empty);
            spriteBatch.DrawString(font, stringBuilder, place, Color.White);


            stringBuilder.Remove(0, stringBuilder.Length);
            stringBuilder.ConcatFormat("Chaos {0} {1}", score2, string.Empty);
            spriteBatch.DrawString(font, stringBuilder, place + new Vector2(0, 40), Color.White);
        }
    }
}
