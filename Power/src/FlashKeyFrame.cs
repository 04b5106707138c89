/*
 * Represents one keyframe of a layer: a span of frames that starts at startFrame, lasts duration
 * frames, and holds the objects shown during it along with its tween settings. The constructor
 * copies the content, maps the rotate string to an enum, and builds a typed FlashObject for each
 * content object, passing itself and the parent. InitializeContent and InitializeGraphics forward
 * only to the object kinds that need libraries or graphics. Draw turns a layer frame into a
 * keyframe-relative frame and draws every object with it. GetTweenFactor gives the eased progress
 * for that relative frame. The sound plays once until ResetAudio clears the flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;

namespace Power
{
	public class FlashKeyFrame
	{
		protected string name;
		protected int startFrame;
		protected int duration; //length
		protected string soundName;
		protected string metaData;

		protected bool hasTween;
		protected float tweenEasing;
		protected FlashTweenRotateType tweenRotate;
		protected float tweenRotateTimes;
		protected bool tweenScale;

		protected FlashObject[] objects;


		public string Name { get { return name; } }
		public int StartFrame { get { return startFrame; } }
		public int Duration { get { return duration; } }
		public string SoundName { get { return soundName; } }
		public string MetaData { get { return metaData; } }

		public bool HasTween { get { return hasTween; } }
		public float TweenEasing { get { return tweenEasing; } }
		public FlashTweenRotateType TweenRotate { get { return tweenRotate; } }
		public float TweenRotateTimes { get { return tweenRotateTimes; } }
		public bool TweenScale { get { return tweenScale; } }

		public FlashObject[] Objects { get { return objects; } }

		protected bool audioPlayed = false;

		public FlashKeyFrame(FlashFrameContent content, FlashObject parent)
		{
			name = content.Name;
			startFrame = content.StartFrame;
			duration = content.Duration;
			soundName = content.SoundName;
			metaData = content.MetaData;

			hasTween = content.HasTween;
			tweenEasing = content.TweenEasing;
			tweenRotateTimes = content.TweenRotateTimes;
			tweenScale = content.TweenScale;

			// An unrecognised rotate string throws only when the keyframe tweens; otherwise
			// tweenRotate keeps the enum's default value.
			if(content.TweenRotate == "none")
			{
				tweenRotate = FlashTweenRotateType.None;
			}
			else if(content.TweenRotate == "auto")
			{
				tweenRotate = FlashTweenRotateType.Auto;
			}
			else if(content.TweenRotate == "clockwise")
			{
				tweenRotate = FlashTweenRotateType.Clockwise;
			}
			else if(content.TweenRotate == "counter-clockwise")
			{
				tweenRotate = FlashTweenRotateType.CClockwise;
			}
			else
			{
				if(hasTween)
					throw new Exception("Rotation type not found while parsing FlashKeyFrame: " + content.TweenRotate);
			}

			// Each object is built by the runtime type of its content, and plain FlashObject is
			// the fallback for any other type.
			objects = new FlashObject[content.Objects.Length];
			for (int x = 0; x < objects.Length; x++)
			{
				FlashObjectContent obj = content.Objects[x];
				if (obj is FlashGraphicContent)
				{
					objects[x] = new FlashGraphic(obj as FlashGraphicContent, this, parent);
				}
				else if (obj is FlashPolygonContent)
				{
					objects[x] = new FlashPolygon(obj as FlashPolygonContent, this, parent);
				}
				else if(obj is FlashTimelineObjectContent)
				{
					objects[x] = new FlashTimelineObject(obj as FlashTimelineObjectContent, this, parent);
				}
				else
				{
					objects[x] = new FlashObject(obj, this, parent);
				}
			}
		}

		public void InitializeContent(PolygonLibraryContent polygonLibrary, FlashTimelineLibraryContent timelineLibrary)
		{
			for (int x = 0; x < objects.Length; x++)
			{
				switch (objects[x].Type)
				{
					// Containers receive both libraries and polygons receive only the polygon
					// library; other object types need nothing here.
					case FlashObjectType.Container:
						(objects[x] as FlashTimelineObject).InitializeContent(polygonLibrary, timelineLibrary);
						break;
					case FlashObjectType.Polygon:
						(objects[x] as FlashPolygon).InitializeContent(polygonLibrary);
						break;
				}
			}
		}

		public void InitializeGraphics(GraphicsDepthManager graphicsManager)
		{
			for (int x = 0; x < objects.Length; x++)
			{
				switch (objects[x].Type)
				{
					// Only containers and graphics take part in graphics setup.
					case FlashObjectType.Container:
						(objects[x] as FlashTimelineObject).InitializeGraphics(graphicsManager);
						break;
					case FlashObjectType.Graphic:
						(objects[x] as FlashGraphic).InitializeGraphics(graphicsManager);
						break;
				}
			}
		}

		public void UpdateAudio(AudioManager audio, int timelineFrame)
		{
			// Without an audio manager or a sound name, the keyframe is silent.
			if (audio == null || string.IsNullOrEmpty(soundName))
				return;

			//start the sound
			if (!audioPlayed)
			{
				// The cue starts only on the first call after construction or ResetAudio, so later
				// frames of the same keyframe do not restart it.
				audio.PlayBasicCue(soundName);
				audioPlayed = true;
			}
		}

		public void ResetAudio()
		{
			audioPlayed = false;
		}

		/// <summary>
		/// Gets the factor which this keyframe has tweened, from 0 to 1
		/// If this keyframe does not have a tween, will always return 0
		/// </summary>
		/// <param name="relativeFrame">frame relative to this keyframe</param>
		public float GetTweenFactor(int relativeFrame)
		{
			if(!hasTween)
				return 0;
			
			//set up easing
			float easing = tweenEasing / 100;

			// Example: with tweenEasing 50, easing is 0.5; relativeFrame 5 of duration 10 gives
			// percent 0.5.
			float percent = relativeFrame / (float)duration;
			if(easing == 0)
			{
				return percent;
			}
			
			// first is a quadratic ease-out curve and sec is an ease-in curve; their average
			// always equals percent. In the example, first 0.75 and sec 0.25 give avg 0.5.
			float first = -percent * percent + 2 * percent;
			float sec = percent * percent;
			float avg = (first + sec) / 2;

			if(easing < 0)
			{
				// Negative easing moves the result toward sec, and -1 returns sec exactly; with
				// -0.5 the example gives 0.5 - 0.5 * 0.25 = 0.375.
				return avg + easing * (avg - sec);
			}
			else
			{
				// Positive easing moves the result toward first, and 1 returns first; with 0.5 the
				// example gives 0.5 + 0.5 * 0.25 = 0.625.
				return avg + easing * (first - avg);
			}
		}

		/// <summary>
		/// Gets the absolute timeline frame for a frame relative to this keyframe
		/// </summary>
		public int RelativeToAbsolute(int relativeFrame)
		{
			return relativeFrame + startFrame;
		}

		/// <summary>
		/// Gets the relative frame to this keyframe for an absolute timeline frame
		/// </summary>
		public int AbsoluteToRelative(int absoluteFrame)
		{
			return absoluteFrame - startFrame;
		}

		public void Draw(SpriteBatch spriteBatch, int timelineFrame)
		{
			// Example: with startFrame 12 and timelineFrame 15, every object draws relative frame
			// 3.
			int relativeFrame = AbsoluteToRelative(timelineFrame);
			
			for (int x = 0; x < objects.Length; x++)
			{
				objects[x].Draw(spriteBatch, relativeFrame);
			}
		}
	}
}
