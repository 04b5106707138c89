using System;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
	/// <summary>
	/// Plays a Segment made of up to three frame ranges: intro (state 0), loop (state 1) and outro
	/// (state 2). It raises a finished callback when the segment ends and an event callback when a
	/// listed frame is reached.
	/// </summary>
	public class AnimationController
	{
		public const int defaultFramesPerSecond = 30;
		
		Segment[] segments;
		Segment segment;
		Segment segmentTransition;
		bool segmentUseIntro;
		int segmentStartIndex;
		
		AnimationSegmentFinished segmentFinished;
		AnimationSegmentEvent segmentEvent;
		
		float time;
		
		float framesPerSecond;
		float timePerFrame;
		
		public int currentFrame;
		public float loopDelay;
		
		bool isDelaying;
		float currentLoopDelay;
		
		public bool IsDelaying { get { return isDelaying; } }
		
		
		public AnimationController(AnimationSegmentFinished segmentFinished, AnimationSegmentEvent segmentEvent)
		{
			this.segmentFinished = segmentFinished;
			this.segmentEvent = segmentEvent;
		}
		public AnimationController()
		{
			
		}
		public void NewSegments(Segment[] segments)
		{
			this.segments = segments;
		}
		
		/// <summary>
		/// A single reused segment for simple animations; the finished callback reports it as index
		/// -1.
		/// </summary>
		Segment simpleSegment = new Segment();
		
		/// <summary>
		/// Animation from zero to total frames - 1. 
		/// </summary>
		/// <param name="totalFrames">Total frames</param>
		/// <param name="looping">If should loop naturally</param>
		public void NewSimpleAnimation(int totalFrames, bool looping)
		{
			NewSimpleAnimation(0, totalFrames - 1, looping, 0, 0);
		}
		
		/// <summary>
		/// Animation from zero to total frames - 1.
		/// </summary>
		/// <param name="totalFrames">Total frames</param>
		/// <param name="looping">If should loop naturally</param>
		/// <param name="fps">Animation speed. Frames per second</param>
		public void NewSimpleAnimation(int totalFrames, bool looping, int fps)
		{
			NewSimpleAnimation(0, totalFrames - 1, looping, fps, 0);
		}
		
		/// <summary>
		/// Animation from zero to total frames - 1. 
		/// </summary>
		/// <param name="totalFrames">Total frames</param>
		/// <param name="looping">If should loop naturally</param>
		/// <param name="fps">Animation speed. Frames per second</param>
		/// <param name="loopDelay">Delay between loops</param>
		public void NewSimpleAnimation(int totalFrames, bool looping, int fps, float loopDelay)
		{
			NewSimpleAnimation(0, totalFrames - 1, looping, fps, loopDelay);
		}
		
		/// <summary>
		/// Animation from start frame to end frame. 
		/// </summary>
		/// <param name="startFrame">Start frame</param>
		/// <param name="endFrame">End frame</param>
		/// <param name="looping">If should loop naturally</param>
		public void NewSimpleAnimation(int startFrame, int endFrame, bool looping)
		{
			NewSimpleAnimation(startFrame, endFrame, looping, 0, 0);
		}
		
		/// <summary>
		/// Animation from start frame to end frame. 
		/// </summary>
		/// <param name="startFrame">Start frame</param>
		/// <param name="endFrame">End frame</param>
		/// <param name="looping">If should loop naturally</param>
		/// <param name="fps">Animation speed. Frames per second</param>
		/// <param name="loopDelay">Delay between loops</param>
		public void NewSimpleAnimation(int startFrame, int endFrame, bool looping, int fps, float loopDelay)
		{
			// A non-looping range is stored as an outro so that it plays once and then finishes.
			if(looping)
			{
				simpleSegment.SetIntro(0, 0); //No Intro
				simpleSegment.SetLoop(startFrame, endFrame);
				simpleSegment.SetOutro(0, 0); //No Outro
			}
			else
			{
				simpleSegment.SetIntro(0, 0); //No Intro
				simpleSegment.SetLoop(0, 0);  //No loop
				simpleSegment.SetOutro(startFrame, endFrame);
			}
			this.loopDelay = loopDelay;
			simpleSegment.SetFPS(fps);
			// Passing skipOutro as true makes a simple animation replace the current one
			// immediately.
			SetSegment(simpleSegment, true, false, 0);
		}
		
		public void SetSegment(Segment newSegment, bool skipOutro, bool useIntro, int startIndex)
		{
			if(skipOutro || segment == null)
				SetSegmentInsant(newSegment, useIntro, startIndex);
			else
				SetSegmentTransition(newSegment,useIntro, startIndex);
		}
		
		public void SetSegmentIndex(int newSegmentIndex, bool skipOutro,  bool useIntro, int startIndex)
		{
			if(newSegmentIndex >= segments.Length)
				throw new Exception("Can't set segment larger than segments:");
			if(skipOutro || segment == null)
				SetSegmentInsant(segments[newSegmentIndex], useIntro, startIndex);
			else
				SetSegmentTransition(segments[newSegmentIndex], useIntro, startIndex);
		}
		
		/// <summary>
		/// Sets the start state from the segment's parts: the intro only if one exists and is
		/// requested, otherwise the loop, otherwise the outro. A non-zero startIndex overrides both
		/// the frame and the state.
		/// </summary>
		public void SetSegmentInsant(Segment newSegment, bool useIntro, int startIndex)
		{
			segmentTransition = null;
			segment = newSegment;
			isDelaying = false;
			if(segment.framesPerSecond != 0)
				framesPerSecond = segment.framesPerSecond;
			else
				framesPerSecond = defaultFramesPerSecond;
			// A segment FPS of 0 falls back to 30, so timePerFrame is about 0.033 seconds and is
			// never a division by zero.
			timePerFrame = 1/framesPerSecond;
			
			
			if(!segment.hasIntro || !useIntro)
			{
				if(segment.hasLoop)
					segment.state = 1;
				else
					segment.state = 2;
			}
			else
			{
				segment.state = 0;
			}
			if(startIndex != 0)
			{
				currentFrame = startIndex;
				segment.state = segment.GetState(startIndex);
			}
			else
				currentFrame = segment.firstFrame;
		}
		
		/// <summary>
		/// Stores the new segment and lets the current outro play first; SegmentFinished switches
		/// over once it ends. Without an outro the switch is immediate.
		/// </summary>
		public void SetSegmentTransition(Segment newSegment, bool useIntro, int startIndex)
		{
			segmentTransition = newSegment;
			segmentUseIntro = useIntro;
			segmentStartIndex = startIndex;
			if(segment.hasOutro)
			{
				if(segment.state != 2)
				{
					segment.state = 2;
					currentFrame = segment.firstFrame;
				}
			}
			else
				SetSegmentInsant(segmentTransition, useIntro, startIndex);
		}
		
		
		public void EndSegment()
		{
			if(segment == null)
			{
				Console.WriteLine("EndSegment is null");
				return;
			}
			if(segment.hasOutro)
			{
				segment.state = 2;
				currentFrame = segment.firstFrame;
			}
			else
				SegmentFinished();
		}
		
		/// <summary>
		/// A pending transition takes priority, and the callback fires only when nothing follows.
		/// The segment is cleared before the callback so that the callback can start a new one.
		/// </summary>
		public void SegmentFinished()
		{
			if(segmentTransition != null)
			{
				SetSegmentInsant(segmentTransition, segmentUseIntro, segmentStartIndex);
				segmentTransition = null;
			}
			else
			{
				int segmentIndex;
				
				if(segment == simpleSegment)
					segmentIndex = -1;
				else
				{
					
					segmentIndex = Array.IndexOf(segments, segment);
				}
				
				segment = null;
				if(segmentFinished != null)
					segmentFinished(segmentIndex, this);
			}
		}
		
		public void Reset()
		{
			if(segments != null)
			{
				for(int i=0; i < segments.Length; i++)
				{
					segments[i].state = 0;
				}
			}
			simpleSegment.state = 0;
			currentFrame = 0;
			segment = null;
		}

		/// <summary>
		/// Elapsed time is in seconds. While delaying between loops no frames advance, and the
		/// delay time is not added to the frame timer.
		/// </summary>
		public void Update(float elapsed)
		{
			if(segment == null)
				return;
			if(isDelaying)
			{
				currentLoopDelay += elapsed;
				if(currentLoopDelay > loopDelay)
					isDelaying = false;
				else
                    return;
			}
			time += elapsed;
			//Keep reading frames until we are caught up!
			while(time > timePerFrame)
			{
				time -= timePerFrame;
				
				//If were currently looping
				if(segment.state == 1)
				{			
					currentFrame++;
					if(currentFrame > segment.lastFrame)
					{
						currentFrame = segment.firstFrame;
						if(loopDelay > 0)
						{
							isDelaying = true;
							currentLoopDelay = 0;
						}
					}
				}
				else
				{		
					currentFrame++;
					if(segment.state == 0)
					{
						if(currentFrame > segment.lastFrame)
						{
							//If there is a loop after intro: Go to it
							if(segment.hasLoop)
							{
								segment.state = 1;
								currentFrame = segment.firstFrame;
							}
							else if(segment.hasOutro)
							{
								//Else if their is an outro after the intro: Go to it.
								segment.state = 2;
								currentFrame = segment.firstFrame;
							}
							else
							{
								//Else we are done with this segment!
								SegmentFinished();
								if(segment == null)
								{
									return;
								}
							}
						}
					}
					else if(segment.state == 2)
					{
						// The outro finishes upon reaching its last frame, using >= rather than
						// the > used for the intro, so the last frame is shown when the segment
						// ends.
						if(currentFrame >= segment.lastFrame)
						{
							currentFrame = segment.lastFrame;
							SegmentFinished();
							if(segment == null)
							{
								return;
							}
						}
					}
				}
				
				//If this frame has an event attached to it: Send it through!
				if(segment.events != null)
				{
					for(int i=0; i < segment.events.Length; i++)
					{
						if(currentFrame == segment.events[i])
						{
							if(segmentEvent != null)
								segmentEvent(Array.IndexOf(segments, segment), currentFrame, this);
							break;
						}
					}
				}
			}
		}
	}
}
