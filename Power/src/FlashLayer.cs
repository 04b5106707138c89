/*
 * A named layer of a timeline that owns its keyframes and picks the one that covers a given frame
 * for drawing or audio. Construction builds the keyframes, then points every object of a tweening
 * keyframe at the first object of the following keyframe. InitializeContent must run before
 * SheetsUsed is read: it initializes each keyframe, then collects distinct sheet names from
 * graphics and nested timelines. GetKeyFrame finds the covering keyframe with a linear search over
 * half-open spans.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;

namespace Power
{
	public class FlashLayer
	{
		protected string name;

		protected int totalFrames;
		protected FlashKeyFrame[] keyFrames;
		protected string[] sheetsUsed;

		public string Name { get { return name; } }
		public int TotalFrames { get { return totalFrames; } }
		public FlashKeyFrame[] KeyFrames { get { return keyFrames; } }
		public string[] SheetsUsed { get { return sheetsUsed; } }

		public FlashLayer(FlashLayerContent content, FlashObject parent)
		{
			name = content.Name;
			totalFrames = content.TotalFrames;

			keyFrames = new FlashKeyFrame[content.KeyFrames.Length];

			for (int x = 0; x < keyFrames.Length; x++)
			{
				keyFrames[x] = new FlashKeyFrame(content.KeyFrames[x], parent);
			}

			//link the objects of tweened keyframes to the first object of the next keyframe
			for (int x = 0; x < keyFrames.Length; x++)
			{
				FlashKeyFrame currentFrame = keyFrames[x];
				//if the current frame has a tween and there is a next frame
				if(currentFrame.HasTween && x < keyFrames.Length - 1)
				{
					// The last keyframe has no successor, so its tween target is never set here.
					FlashKeyFrame nextFrame = keyFrames[x + 1];

					//we need at least one object in each frame
					if(currentFrame.Objects.Length == 0 || nextFrame.Objects.Length == 0)
						continue;

					for(int y = 0; y < currentFrame.Objects.Length; y++)
					{
						// Every object in the current keyframe targets only object 0 of the next
						// keyframe, so other objects of the next keyframe are never tween targets.
						currentFrame.Objects[y].SetTweenTarget(nextFrame.Objects[0]);
					}

					if(currentFrame.Objects.Length > 1 || nextFrame.Objects.Length > 1)
					{
						// The warning is only printed; the links made above remain.
						Console.WriteLine("WARNING: Need to be just 1 object tweening, not multiple");
					}
				}
			}

		}

		public void InitializeContent(PolygonLibraryContent polygonLibrary, FlashTimelineLibraryContent timelineLibrary)
		{
			for (int x = 0; x < keyFrames.Length; x++)
			{
				// This runs before sheets are gathered, so nested content is initialized before
				// its SheetsUsed is read below.
				keyFrames[x].InitializeContent(polygonLibrary, timelineLibrary);
			}

			// The Contains checks keep each sheet name once, in first-seen order; 10 is only the
			// starting capacity.
			List<string> sheets = new List<string>(10);
			for (int x = 0; x < keyFrames.Length; x++)
			{
				for (int y = 0; y < keyFrames[x].Objects.Length; y++)
				{
					FlashObject obj = keyFrames[x].Objects[y];
					switch (obj.Type)
					{
						case FlashObjectType.Container:
							FlashTimeline symbol = (obj as FlashTimelineObject).Timeline;
							for (int z = 0; z < symbol.SheetsUsed.Length; z++)
							{
								if (!sheets.Contains(symbol.SheetsUsed[z]))
									sheets.Add(symbol.SheetsUsed[z]);
							}
							break;
						case FlashObjectType.Graphic:
							string sheet = (obj as FlashGraphic).Sheet;
							if (!sheets.Contains(sheet))
								sheets.Add(sheet);
							break;
					}
				}
			}

			sheetsUsed = sheets.ToArray();
		}

		public void InitializeGraphics(GraphicsDepthManager graphicsManager)
		{
			for (int x = 0; x < keyFrames.Length; x++)
			{
				keyFrames[x].InitializeGraphics(graphicsManager);
			}
		}

		/// <summary>
		/// Check the audio of whatever key frame we're at.
		/// </summary>
		public void UpdateAudio(AudioManager audio, int timelineFrame)
		{
			// Frames outside the layer give null, so nothing plays.
			FlashKeyFrame keyFrame = GetKeyFrame(timelineFrame);

			if (keyFrame == null)
				return;

			keyFrame.UpdateAudio(audio, timelineFrame);
		}

		public void ResetAudio()
		{
			for (int x = 0; x < keyFrames.Length; x++)
			{
				keyFrames[x].ResetAudio();
			}
		}
		
		public FlashKeyFrame GetKeyFrame(int timelineFrame)
		{
			// An out-of-range frame returns null instead of throwing; Draw and UpdateAudio both
			// treat null as nothing to do.
			if (timelineFrame < 0 || timelineFrame >= totalFrames)
				return null;

			for (int x = 0; x < keyFrames.Length; x++)
			{
				// Spans are half-open: with StartFrame 10 and Duration 5, frames 10 through 14
				// match and frame 15 belongs to the next keyframe.
				if (timelineFrame >= keyFrames[x].StartFrame && timelineFrame < keyFrames[x].StartFrame + keyFrames[x].Duration)
					return keyFrames[x];
			}

			// A frame inside the layer that no keyframe covers is treated as an error.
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
