/*
 * One layer of a timeline: a list of key frames spanning the layer's frame count. After building
 * the key frames, the constructor links each tweening key frame's objects to the first object of
 * the next key frame, which they interpolate toward. InitializeContent initializes the key frames,
 * then gathers the distinct sheet names used by their graphics and nested timelines for the
 * timeline to merge. Per frame, GetKeyFrame finds the key frame covering a timeline frame, and
 * Draw and UpdateAudio forward to it.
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
    public class FlashLayer
    {
        // For accessing and debugging. 
        protected string name;

        // The number of frames in the entire layer. 
        protected int totalFrames;

        // The actual frames
        protected FlashKeyFrame[] keyFrames; 

        // Sheets used by this layer
        protected string[] sheetsUsed; 

        public string Name
        {
            get { return name; }
        }

        public int TotalFrames
        {
            get { return totalFrames; }
        }

        public FlashKeyFrame[] KeyFrames
        {
            get { return keyFrames; }
        }

        public string[] SheetsUsed
        {
            get { return sheetsUsed; }
        }

        public FlashLayer(FlashLayerContent content, FlashObject parent)
        {
            name = content.Name;

            totalFrames = content.TotalFrames;

            keyFrames = new FlashKeyFrame[content.KeyFrames.Length];
            for (int i = 0; i < keyFrames.Length; i++)
            {
                keyFrames[i] = new FlashKeyFrame(content.KeyFrames[i], parent);
            }

            // Index everything for the next one
            for (int i = 0; i < keyFrames.Length; i++)
            {
                FlashKeyFrame keyFrame = keyFrames[i];
                // The last key frame has no successor, so its tween flag links nothing; an empty
                // key frame on either side also links nothing.
                if (keyFrame.HasTween && i < keyFrames.Length - 1)
                {
                    FlashKeyFrame keyToFrame = keyFrames[i + 1];
                    if (keyFrame.Objects.Length == 0 || keyToFrame.Objects.Length == 0)
                    {
                        continue;
                    }

                    for (int j = 0; j < keyFrame.Objects.Length; j++) 
                    {
                        // Every object targets the successor's first object, so with several
                        // objects they all tween toward that same one.
                        keyFrame.Objects[j].SetTweenTarget(keyToFrame.Objects[0]);
                    }
                    if (keyFrame.Objects.Length > 1 || keyToFrame.Objects.Length > 1)
                    {
                        Console.WriteLine("WARNING: Need to be just 1 object tweening, not multiple");
                    }
                }
            }
        }

        public void InitializeContent(PolygonLibraryContent polygonLibrary, FlashTimelineLibraryContent timelineLibrary)
        {
            // Initialize all the content
            for (int i = 0; i < keyFrames.Length; i++)
            {
                keyFrames[i].InitializeContent(polygonLibrary, timelineLibrary);
            }

            // Pull our all the asset names used
            List<string> sheetsUsed = new List<string>(10);
            for (int i = 0; i < keyFrames.Length; i++)
            {
                for (int j = 0; j < keyFrames[i].Objects.Length; j++)
                {
                    FlashObject obj = keyFrames[i].Objects[j];
                    switch (obj.Type)
                    {
                        // A container contributes its nested timeline's sheets, which the key
                        // frame loop above has already built and collected.
                        case FlashObjectType.Container:
                            FlashTimeline timeline = (obj as FlashTimelineObject).Timeline;
                            for (int k = 0; k < timeline.SheetsUsed.Length; k++)
                            {
                                if (!sheetsUsed.Contains(timeline.SheetsUsed[k]))
                                {
                                    sheetsUsed.Add(timeline.SheetsUsed[k]);
                                }
                            }
                            break;
                        case FlashObjectType.Graphic:
                            string sheet = (obj as FlashGraphic).Sheet;
                            if (!sheetsUsed.Contains(sheet))
                            {
                                sheetsUsed.Add(sheet);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // The local list shadows the field and is stored only once complete, holding names in
            // first-seen order without duplicates.
            this.sheetsUsed = sheetsUsed.ToArray(); 
        }

        public void InitializeGraphics(GraphicsManager graphicsManager)
        {
            for (int i = 0; i < keyFrames.Length; i++)
            {
                keyFrames[i].InitializeGraphics(graphicsManager); 
            }
        }

        public void UpdateAudio(AudioManager audio, int timelineFrame)
        {
            // Only the key frame active at this frame gets the audio update; frames outside the
            // layer do nothing.
            FlashKeyFrame keyFrame = GetKeyFrame(timelineFrame);
            if (keyFrame == null)
            {
                return;
            }
            keyFrame.UpdateAudio(audio, timelineFrame);
        }
            
        public void ResetAudio()
        {
            // Clearing every key frame lets each cue play again on the next pass.
            for (int i = 0; i < keyFrames.Length; i++)
            {
                keyFrames[i].ResetAudio();
            }
        }

        // Returns null if there's no keyframe for the timeline frame given. 
        public FlashKeyFrame GetKeyFrame(int timelineFrame)
        {
            // Out of bounds check. 
            if (timelineFrame < 0 || timelineFrame >= totalFrames)
            {
                // Frames outside 0 to totalFrames - 1 yield null, which Draw and UpdateAudio treat
                // as nothing to do.
                return null;
            }

            // Look for the keyframe in range
            for (int i = 0; i < keyFrames.Length; i++)
            {
                // Start is inclusive and end exclusive: with key frames at 0 (duration 5) and 5
                // (duration 3), frame 5 falls in the second.
                if (timelineFrame >= keyFrames[i].StartFrame &&
                    timelineFrame < keyFrames[i].StartFrame + keyFrames[i].Duration)
                {
                    return keyFrames[i];
                }
            }

            // A frame inside the layer's range that no key frame covers is a content error rather
            // than an empty frame.
            throw new Exception("Keyframe not found at: " + timelineFrame);
        }

        public void Draw(SpriteBatch spriteBatch, int timelineFrame)
        {
            FlashKeyFrame keyFrame = GetKeyFrame(timelineFrame);
            if (keyFrame == null)
            {
                return; 
            }

            keyFrame.Draw(spriteBatch, timelineFrame);
        }
    }
}
