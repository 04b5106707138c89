/*
 * A timeline made of layers, used both as the root of an animation and as the content of a
 * container object. The constructor builds one FlashLayer per content layer and passes on the
 * parent that those layers' objects are placed relative to. InitializeContent initializes the
 * layers, then merges their sheet names without duplicates. InitializeGraphics, UpdateAudio and
 * Draw forward to every layer with the same timeline frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Power
{
    public class FlashTimeline
    {
        // Sorted by lower layer first 
        public FlashLayer[] Layers;
         
        // Number of frames in the timeline. 
        protected int totalFrames;
          
        protected FlashLayer[] layers;
         
        // Sheets used by this layer
        protected string[] sheetsUsed; 

        public int TotalFrames
        {
            get { return totalFrames; }
        }

        public string[] SheetsUsed
        {
            get { return sheetsUsed; }
        }
         
        public FlashTimeline(FlashTimelineContent content, FlashObject parent)
        {
            // The frame count comes from content, not from the layers; the root animation's length
            // and a container's Loop and Once rules use it.
            totalFrames = content.TotalFrames;

            layers = new FlashLayer[content.Layers.Length];
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i] = new FlashLayer(content.Layers[i], parent);
            }
        }

        public void InitializeContent(PolygonLibraryContent polygonLibrary, FlashTimelineLibraryContent timelineLibrary)
        {
            // Initialize all the content
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].InitializeContent(polygonLibrary, timelineLibrary);
            }

            // Pull our all the asset names used
            List<string> sheetsUsed = new List<string>(10);
            // Runs after the layer loop, because each layer sets its SheetsUsed only in its own
            // InitializeContent.
            for (int i = 0; i < layers.Length; i++)
            {
                for (int j = 0; j < layers[i].SheetsUsed.Length; j++)
                {
                    if (!sheetsUsed.Contains(layers[i].SheetsUsed[j]))
                    {
                        sheetsUsed.Add(layers[i].SheetsUsed[j]);
                    }
                }
            }

            this.sheetsUsed = sheetsUsed.ToArray(); 
        }

        public void InitializeGraphics(GraphicsManager graphicsManager)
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

        public void Draw(SpriteBatch spriteBatch, int timelineFrame)
        {
            // Layers are drawn in array order, first to last, each showing its key frame for the
            // same frame.
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].Draw(spriteBatch, timelineFrame);
            }
        }
    }
}
