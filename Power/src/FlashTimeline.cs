/*
 * Holds the layers of one timeline and passes each lifecycle call to all of them in index order.
 * The intended sequence is construction, then InitializeContent, then InitializeGraphics, then
 * UpdateAudio and Draw per frame. SheetsUsed stays null until InitializeContent has run.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;

namespace Power
{
    public class FlashTimeline
    {
        public int TotalFrames { get { return totalFrames; } }
        public string[] SheetsUsed { get { return sheetsUsed; } }
        public FlashLayer[] Layers;

        protected int totalFrames;
        protected FlashLayer[] layers;

        protected string[] sheetsUsed;

        /// <summary>
        /// Every layer gets the same parent, the container object that owns this timeline, or null
        /// at the top level.
        /// </summary>
        public FlashTimeline(FlashTimelineContent content, FlashObject parent)
        {
            totalFrames = content.TotalFrames;

            layers = new FlashLayer[content.Layers.Length];
            for(int i = 0; i < layers.Length; i++)
            {
                layers[i] = new FlashLayer(content.Layers[i], parent);
            }
        }

        /// <summary>
        /// Layers are initialized before their sheet lists are read, because those lists are
        /// collected from the layers after InitializeContent.
        /// </summary>
        public void InitializeContent(PolygonLibraryContent polygonLibrary, FlashTimelineLibraryContent timelineLibrary)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].InitializeContent(polygonLibrary, timelineLibrary);
            }

            // The names are merged without duplicates in the order they are first seen, so two
            // layers that both use sheet A add it once.
            List<string> sheets = new List<string>(10);

            for (int i = 0; i < layers.Length; i++)
            {
                for (int j = 0; j < layers[i].SheetsUsed.Length; j++)
                {
                    if (!sheets.Contains(layers[i].SheetsUsed[j]))
                        sheets.Add(layers[i].SheetsUsed[j]);
                }
            }

            sheetsUsed = sheets.ToArray();
        }

        public void InitializeGraphics(GraphicsDepthManager graphicsManager)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].InitializeGraphics(graphicsManager);
            }
        }

        public void UpdateAudio(AudioManager audio, int timelineFrame)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].UpdateAudio(audio, timelineFrame);
            }
        }

        /// <summary>
        /// The same timeline frame goes to every layer; layers are drawn in index order.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, int timelineFrame)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].Draw(spriteBatch, timelineFrame);
            }
        }
    }
}
