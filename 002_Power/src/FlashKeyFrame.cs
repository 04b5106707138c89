/*
 * Holds one key frame of a layer: its frame span, optional sound cue, tween settings and the
 * objects shown while it is active. The constructor maps content strings to the tween rotation
 * enum and builds each object as the matching FlashObject subtype, handing it this key frame and
 * the owning parent. InitializeContent and then InitializeGraphics forward to the subtypes that
 * need library or graphics lookups. During playback the layer picks the active key frame. That key
 * frame converts the timeline frame to a relative frame for its objects and supplies the eased
 * tween factor they interpolate with.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using PowerRuntime;
using SpriteSheetRuntime;

namespace Power
{
    public class FlashKeyFrame
    {
        // For accessing and debugging frames
        protected string name; 
        
        // Position of this key frame
        protected int startFrame;
        protected int duration;

        // Sound
        protected string soundName;

        // Meta data
        protected string metaData;

        // Tweening
        protected bool hasTween;
        /// <summary>
        /// Easing in the range used by GetTweenFactor: divided by 100, negative values ease in and
        /// positive values ease out.
        /// </summary>
        protected float tweenEasing;
        protected FlashTweenRotateType tweenRotate; // as FlashTweenRotateType
        protected float tweenRotateTimes;
        protected bool tweenScale;

        // The parts that make up the graphic
        protected FlashObject[] objects;

        /// <summary>
        /// Set once the cue has played, so it plays at most once until ResetAudio clears it.
        /// </summary>
        protected bool audioPlayed = false;

        public string Name
        {
            get { return name; }
        }

        public int StartFrame
        {
            get { return startFrame; }
        }

        public int Duration
        {
            get { return duration; }
        }

        public string SoundName
        {
            get { return soundName; }
        }

        public string MetaData
        {
            get { return metaData; }
        }

        public bool HasTween
        {
            get { return hasTween; }
        }

        public float TweenEasing
        {
            get { return tweenEasing; }
        }

        public FlashTweenRotateType TweenRotate
        {
            get { return tweenRotate; }
        }
         
        public float TweenRotateTimes
        {
            get { return tweenRotateTimes; }
        }

        public bool TweenScale
        {
            get { return tweenScale; }
        }

        public FlashObject[] Objects
        {
            get { return objects; }
        }

        public FlashKeyFrame(FlashFrameContent content, FlashObject parent)
        {
            name = content.Name;

            startFrame = content.StartFrame;
            duration = content.Duration;

            soundName = content.SoundName;

            metaData = content.MetaData;

            hasTween = content.HasTween;
            tweenEasing = content.TweenEasing;

            // An unrecognized rotation string is an error only when the key frame tweens;
            // otherwise tweenRotate keeps the enum's default value.
            switch (content.TweenRotate)
            {
                case "none":
                    tweenRotate = FlashTweenRotateType.None;
                    break;
                case "auto":
                    tweenRotate = FlashTweenRotateType.Auto;
                    break;
                case "clockwise":
                    tweenRotate = FlashTweenRotateType.Clockwise;
                    break;
                case "counter-clockwise":
                    tweenRotate = FlashTweenRotateType.CClockwise;
                    break;
                default:
                    if (hasTween)
                    {
                        throw new Exception("Rotation type not found while parsing FlashKeyFrame: " + content.TweenRotate);
                    }
                    break;
            }

            tweenRotateTimes = content.TweenRotateTimes;

            tweenScale = content.TweenScale;

            // Create the objects held by this key frame.
            objects = new FlashObject[content.Objects.Length];
            // Subtypes are chosen by content type; any other content becomes a plain FlashObject,
            // which InitializeContent and InitializeGraphics then skip.
            for (int i = 0; i < objects.Length; i++)
            {
                FlashObjectContent objectContent = content.Objects[i];
                if (objectContent is FlashGraphicContent)
                {
                    objects[i] = new FlashGraphic(objectContent as FlashGraphicContent, this, parent);
                }
                else if (objectContent is FlashPolygonContent)
                {
                    objects[i] = new FlashPolygon(objectContent as FlashPolygonContent, this, parent);
                }
                else if (objectContent is FlashTimelineObjectContent)
                {
                    objects[i] = new FlashTimelineObject(objectContent as FlashTimelineObjectContent, this, parent);
                }
                else
                {
                    objects[i] = new FlashObject(objectContent, this, parent);
                }
            }
        }

        /// <summary>
        /// Must run after the libraries' dictionaries are built; containers build their nested
        /// timeline here and polygons fetch their points.
        /// </summary>
        public void InitializeContent(PolygonLibraryContent polygonLibrary, FlashTimelineLibraryContent timelineLibrary)
        {
            // Initialize the content of the objects
            for (int i = 0; i < objects.Length; i++)
            {
                switch (objects[i].Type)
                {
                    case FlashObjectType.Container:
                        (objects[i] as FlashTimelineObject).InitializeContent(polygonLibrary, timelineLibrary);
                        break;
                    case FlashObjectType.Polygon:
                        (objects[i] as FlashPolygon).InitializeContent(polygonLibrary);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only containers and graphics need graphics lookups; polygons and plain objects are
        /// skipped.
        /// </summary>
        public void InitializeGraphics(GraphicsManager graphicsManager)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                switch (objects[i].Type)
                {
                    case FlashObjectType.Container:
                        (objects[i] as FlashTimelineObject).InitializeGraphics(graphicsManager);
                        break;
                    case FlashObjectType.Graphic:
                        (objects[i] as FlashGraphic).InitializeGraphics(graphicsManager);
                        break;
                    default:
                        break;
                }
            }
        }

        public void UpdateAudio(AudioManager audio, int timelineFrame)
        {
            // Without an audio manager or a sound name, nothing plays and audioPlayed stays
            // unchanged.
            if (audio == null || string.IsNullOrEmpty(soundName))
            {
                return;
            }

            if (!audioPlayed)
            {
                audio.PlayBasicCue(soundName);
                audioPlayed = true;
            }
        }

        public void ResetAudio()
        {
            audioPlayed = false;
        }

        // Returns a factor between 0 and 1, articulated somewhat with ease.
        public float GetTweenFactor(int relativeFrame)
        {
            if (!hasTween)
            {
                return 0f;
            }

            // Example: easing 50 gives ease 0.5, and relative frame 5 of 10 gives inner 0.5.
            float ease = tweenEasing / 100f;
            float inner = (float)relativeFrame / (float)duration;

            if (ease == 0)
            {
                return inner;
            }

            // easeOut rises fast (2t - t²) and easeIn slow (t²); their mean equals inner, since
            // the squares cancel. Example: inner 0.5 gives easeOut 0.75, easeIn 0.25 and linear
            // 0.5.
            float easeOut = -(inner * inner) + 2 * inner;
            float easeIn = inner * inner;
            float linear = (easeOut + easeIn) / 2f;

            if (ease < 0f)
            {
                // Negative ease blends toward easeIn: ease -1 returns easeIn exactly, so inner 0.5
                // gives 0.25.
                return linear + ease * (linear - easeIn);
            }

            // Positive ease blends toward easeOut: ease 0.5 at inner 0.5 gives 0.5 + 0.5 × (0.75 -
            // 0.5) = 0.625.
            return linear + ease * (easeOut - linear);
        }

        // From relative frame for this key frame, to full timeline
        public int RelativeToAbsolute(int relativeFrame)
        {
            return relativeFrame + startFrame;
        }

        // From full timeline framing, to relative for this key frame
        public int AbsoluteToRelative(int absoluteFrame)
        {
            return absoluteFrame - startFrame;
        }

        // Mostly just relays information onto the objects 
        public void Draw(SpriteBatch spriteBatch, int timelineFrame)
        {
            // Objects work in frames counted from this key frame's start: timeline frame 12 in a
            // key frame starting at 10 becomes 2.
            int relativeFrame = AbsoluteToRelative(timelineFrame);
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].Draw(spriteBatch, relativeFrame);
            }
        }
    }
}
