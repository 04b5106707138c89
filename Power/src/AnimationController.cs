/*
 * Plays frame-numbered animations built from Segment objects, each with up to three frame ranges:
 * an intro, a loop and an outro. The controller holds one current segment and optionally a queued
 * one. Callers start a segment directly or by index into the array given to NewSegments, then call
 * Update each tick with elapsed seconds to advance currentFrame. Update walks intro, loop and
 * outro by the segment's state. When a segment ends, it starts the queued segment or clears the
 * current one and raises the finished callback. Playback state is stored on the Segment object
 * itself, so resetting or starting a segment changes it for every holder.
 */
using System;

namespace Power
{
	public class AnimationController
	{
		/// <summary>
		/// Used when a segment's framesPerSecond is 0, which the NewSimpleAnimation overloads
		/// without an fps argument pass in.
		/// </summary>
		public const int defaultFramesPerSecond = 30;

		float framesPerSecond;
		/// <summary>
		/// Derived as 1 / framesPerSecond each time a segment starts; SetTimePerFrame overrides it
		/// until the next start.
		/// </summary>
		float timePerFrame;

		public bool IsDelaying
		{
			get { return isDelaying;  }
		}

		/// <summary>
		/// Indexed set for SetSegmentIndex, also searched to turn the current segment back into an
		/// index for callbacks.
		/// </summary>
		Segment[] segments = null;

		Segment segment = null;
		/// <summary>
		/// Segment waiting for the current one's outro to end; segmentUseIntro and
		/// segmentStartIndex hold the arguments it will start with.
		/// </summary>
		Segment segmentTransition = null;
		bool segmentUseIntro = false;
		int segmentStartIndex = 0;

		/// <summary>
		/// Reused by every NewSimpleAnimation call, so a new simple animation overwrites the
		/// previous one's ranges.
		/// </summary>
		Segment simpleSegment = new Segment();

		AnimationSegmentFinished segmentFinished = null;
		AnimationSegmentEvent segmentEvent = null;

		/// <summary>
		/// Seconds not yet spent on a frame; not reset when the segment changes, so a remainder
		/// carries into the next segment.
		/// </summary>
		float time = 0;
		public int currentFrame = 0;

		public float loopDelay = 0f;
		bool isDelaying = false;
		float currentLoopDelay = 0f;

		public AnimationController( AnimationSegmentFinished segmentFinished, AnimationSegmentEvent segmentEvent )
		{
			this.segmentFinished = segmentFinished;
			this.segmentEvent = segmentEvent;
		}

		public AnimationController()
		{
		}

		public void NewSegments( Segment[] segments )
		{
			this.segments = segments;
		}

		/// <summary>
		/// Frame count becomes the range 0 to totalFrames - 1; for example 12 frames play 0 to 11.
		/// </summary>
		public void NewSimpleAnimation( int totalFrames, bool looping )
		{
			NewSimpleAnimation( 0, totalFrames - 1, looping, 0, 0 );
		}

		public void NewSimpleAnimation( int totalFrames, bool looping, int fps )
		{
			NewSimpleAnimation( 0, totalFrames - 1, looping, fps, 0 );
		}

		public void NewSimpleAnimation( int totalFrames, bool looping, int fps, float loopDelay )
		{
			NewSimpleAnimation( 0, totalFrames - 1, looping, fps, loopDelay );
		}

		public void NewSimpleAnimation( int startFrame, int endFrame, bool looping )
		{
			NewSimpleAnimation( startFrame, endFrame, looping, 0, 0 );
		}

		/// <summary>
		/// A looping animation uses only the loop range and a one-shot only the outro range, so a
		/// one-shot ends through the outro path in Update. It starts at once, skipping any outro of
		/// the current segment.
		/// </summary>
		public void NewSimpleAnimation( int startFrame, int endFrame, bool looping, int fps, float loopDelay )
		{
			if ( looping )
			{
				simpleSegment.SetIntro( 0, 0 );
				simpleSegment.SetLoop( startFrame, endFrame );
				simpleSegment.SetOutro( 0, 0 );
			}
			else
			{
				simpleSegment.SetIntro( 0, 0 );
				simpleSegment.SetLoop( 0, 0 );
				simpleSegment.SetOutro( startFrame, endFrame );
			}

			this.loopDelay = loopDelay;
			simpleSegment.SetFPS( fps );

			SetSegment( simpleSegment, true, false, 0 );
		}

		/// <summary>
		/// Starts at once when skipOutro is set or nothing is playing; otherwise the current
		/// segment plays its outro first.
		/// </summary>
		public void SetSegment( Segment newSegment, bool skipOutro, bool useIntro, int startIndex )
		{
			if ( skipOutro || segment == null )
			{
				SetSegmentInsant( newSegment, useIntro, startIndex );
			}
			else
			{
				SetSegmentTransition( newSegment, useIntro, startIndex );
			}
		}

		/// <summary>
		/// Throws when the index is not below segments.Length, so NewSegments must have been called
		/// first.
		/// </summary>
		public void SetSegmentIndex( int newSegmentIndex, bool skipOutro, bool useIntro, int startIndex )
		{
			if ( !( newSegmentIndex < segments.Length ) )
			{
				throw new Exception( "Can't set segment larger than segments:" );
			}

			if ( skipOutro || segment == null )
			{
				SetSegmentInsant( segments[newSegmentIndex], useIntro, startIndex );
			}
			else
			{
				SetSegmentTransition( segments[newSegmentIndex], useIntro, startIndex );
			}
		}

		/// <summary>
		/// Replaces the current segment and drops any queued one. The starting state is the intro
		/// when it exists and useIntro is set, else the loop, else the outro. A nonzero startIndex
		/// is used as the frame itself, and the state comes from the range containing it.
		/// </summary>
		public void SetSegmentInsant( Segment newSegment, bool useIntro, int startIndex )
		{
			segmentTransition = null;
			segment = newSegment;
			isDelaying = false;

			if ( segment.framesPerSecond != 0 )
			{
				framesPerSecond = segment.framesPerSecond;
			}
			else
			{
				framesPerSecond = defaultFramesPerSecond;
			}

			timePerFrame = 1 / framesPerSecond;

			if ( !segment.hasIntro || !useIntro )
			{
				if ( segment.hasLoop )
				{
					segment.state = 1;
				}
				else
				{
					segment.state = 2;
				}
			}
			else
			{
				segment.state = 0;
			}

			if ( startIndex != 0 )
			{
				currentFrame = startIndex;
				segment.state = segment.GetState( startIndex );
			}
			else
			{
				currentFrame = segment.firstFrame;
			}
		}

		/// <summary>
		/// If the current segment has an outro, it jumps to the outro's first frame unless already
		/// in it, and SegmentFinished starts the queued segment when that outro ends. Without an
		/// outro, the switch happens now.
		/// </summary>
		public void SetSegmentTransition( Segment newSegment, bool useIntro, int startIndex )
		{
			segmentTransition = newSegment;
			segmentUseIntro = useIntro;
			segmentStartIndex = startIndex;

			if ( segment.hasOutro )
			{
				if ( segment.state != 2 )
				{
					segment.state = 2;
					currentFrame = segment.firstFrame;
				}
			}
			else
			{
				SetSegmentInsant( segmentTransition, useIntro, startIndex );
			}
		}

		public void SetTimePerFrame( float time )
		{
			timePerFrame = time;
		}

		/// <summary>
		/// Ends the current segment early: it plays the outro if there is one, otherwise finishes
		/// at once.
		/// </summary>
		public void EndSegment()
		{
			if ( segment == null )
			{
				Console.WriteLine( "EndSegment is null" );
			}
			else if ( segment.hasOutro )
			{
				segment.state = 2;
				currentFrame = segment.firstFrame;
			}
			else
			{
				SegmentFinished();
			}
		}

		/// <summary>
		/// With a queued segment, this starts it and reports nothing. Otherwise it clears the
		/// current segment and reports its index: -1 for the simple segment, when no array was
		/// given, or when the segment is not in the array.
		/// </summary>
		public void SegmentFinished()
		{
			if ( segmentTransition != null )
			{
				SetSegmentInsant( segmentTransition, segmentUseIntro, segmentStartIndex );
			
				segmentTransition = null;
			}
			else
			{
				int segmentIndex = ( segment == simpleSegment || segments == null ) ? -1 : Array.IndexOf( segments, segment );

				segment = null;

				if ( segmentFinished != null )
				{
					segmentFinished( segmentIndex, this );
				}
			}			
		}

		public void Reset()
		{
			if ( segments != null )
			{
				for ( int i = 0; i < segments.Length; i++ )
				{
					segments[i].state = 0;
				}
			}

			simpleSegment.state = 0;
			currentFrame = 0;

			segment = null;
		}

		/// <summary>
		/// Advances in whole frames, one step per timePerFrame that accumulated time exceeds. For
		/// example, at 10 fps with elapsed 0.25, two steps run and about 0.05 stays in time.
		/// </summary>
		public void Update( float elapsed )
		{
			if ( segment == null ) return;

			// While delaying, elapsed feeds only the delay counter. The pause is checked only
			// here, so steps left in the same call after a wrap still advance.
			if ( isDelaying )
			{
				currentLoopDelay += elapsed;

				if ( currentLoopDelay > loopDelay )
				{
					isDelaying = false;
				}
				else
				{
					return;
				}
			}

			time += elapsed;

			while ( time > timePerFrame )
			{
				time -= timePerFrame;

				if ( segment.state == 1 )
				{
					currentFrame++;

					// Wrapping back to the loop's first frame is where the optional loop delay
					// starts.
					if ( currentFrame > segment.lastFrame )
					{
						currentFrame = segment.firstFrame;

						if ( loopDelay > 0 )
						{
							isDelaying = true;
							currentLoopDelay = 0;
						}
					}
				}
				else
				{
					currentFrame++;

					if ( segment.state == 0 )
					{
						// The intro ends one step after its last frame and moves on to the loop,
						// else the outro, else finishes.
						if ( currentFrame > segment.lastFrame )
						{
							if ( segment.hasLoop )
							{
								segment.state = 1;
								currentFrame = segment.firstFrame;
							}
							else if ( segment.hasOutro )
							{
								segment.state = 2;
								currentFrame = segment.firstFrame;
							}
							else
							{
								SegmentFinished();
								// SegmentFinished may have cleared the segment, or started a
								// queued one, in which case stepping continues in the new segment.
								if ( segment == null ) return;
							}
						}
					}
					else if ( segment.state == 2 )
					{
						// The outro finishes on the step that reaches its last frame, leaving
						// currentFrame there.
						if ( !( currentFrame < segment.lastFrame ) )
						{
							currentFrame = segment.lastFrame;
							SegmentFinished();
							if ( segment == null ) return;
						}
					}
				}

				//Check Events
				if ( segment.events != null )
				{
					// Events are absolute frame numbers; at most one callback fires per step, and
					// it fires again each time that frame is reached.
					for ( int i = 0; i < segment.events.Length; i++ )
					{
						if ( currentFrame == segment.events[i] )
						{
							//Call event
							if ( segmentEvent != null )
							{
								segmentEvent( ( segments == null ) ? -1 : Array.IndexOf( segments, segment ), currentFrame, this );
							}
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Holds three frame ranges and the playback state: 0 for intro, 1 for loop, 2 for outro, as
	/// firstFrame and lastFrame read it.
	/// </summary>
	public class Segment
	{
		public int[] events;

		public int introFirst = 0;
		public int introLast = 0;

		public int loopFirst = 0;
		public int loopLast = 0;

		public int outroFirst = 0;
		public int outroLast = 0;

		public int state = 0;
		public int framesPerSecond = 0;

		public bool hasIntro = false;
		public bool hasLoop = false;
		public bool hasOutro = false;

		public Segment( int introFirst, int introLast, int loopFirst, int loopLast, int outroFirst, int outroLast )
		{
			SetIntro( introFirst, introLast );
			SetLoop( loopFirst, loopLast );
			SetOutro( outroFirst, outroLast );
		}

		public Segment()
		{
		}

		/// <summary>
		/// A range of 0..0 marks the part as absent, so a part made of frame 0 alone counts as
		/// missing.
		/// </summary>
		public void SetIntro( int first, int last )
		{
			introFirst = first;
			introLast = last;
			hasIntro = ( introFirst != 0 || introLast != 0 );
		}

		public void SetLoop( int first, int last )
		{
			loopFirst = first;
			loopLast = last;
			hasLoop = ( loopFirst != 0 || loopLast != 0 );
		}

		public void SetOutro( int first, int last )
		{
			outroFirst = first;
			outroLast = last;
			hasOutro = ( outroFirst != 0 || outroLast != 0 );
		}

		public int firstFrame
		{
			get
			{
				switch ( state )
				{
					case 0:
						return introFirst;
					case 1:
						return loopFirst;
					case 2:
						return outroFirst;
				}

				return 0;
			}
		}

		public int lastFrame
		{
			get
			{
				switch ( state )
				{
					case 0:
						return introLast;
					case 1:
						return loopLast;
					case 2:
						return outroLast;
				}

				return 0;
			}
		}

		/// <summary>
		/// Returns the first range holding the frame, checked intro, loop, outro; a frame in none
		/// of them gives 0.
		/// </summary>
		public int GetState( int frame )
		{
			if ( hasIntro )
			{
				if ( frame >= introFirst && frame <= introLast )
					return 0;
			}

			if ( hasLoop )
			{
				if ( frame >= loopFirst && frame <= loopLast )
					return 1;
			}

			if ( hasOutro )
			{
				if ( frame >= outroFirst && frame <= outroLast )
					return 2;
			}

			return 0;
		}

		public void SetAbsoluteEvents( params int[] args )
		{
			events = args;
		}

		public void SetFPS( int newFPS )
		{
			framesPerSecond = newFPS;
		}

		/// <summary>
		/// Shifts only the parts that are present; for example a loop of 2..5 with startFrame 10
		/// becomes 12..15. Events are not shifted.
		/// </summary>
		public static void AdjustSegment( Segment segment, int startFrame )
		{
			if ( segment.hasIntro )
			{
				segment.introFirst += startFrame;
				segment.introLast += startFrame;
			}

			if ( segment.hasLoop )
			{
				segment.loopFirst += startFrame;
				segment.loopLast += startFrame;
			}

			if ( segment.hasOutro )
			{
				segment.outroFirst += startFrame;
				segment.outroLast += startFrame;
			}
		}

		public static void AdjustSegments( Segment[] segments, int startFrame )
		{
			foreach ( Segment item in segments )
			{
				Segment.AdjustSegment( item, startFrame );
			}
		}

		/// <summary>
		/// A null argument leaves that part at 0..0, which reads as absent.
		/// </summary>
		public static Segment BuildFromIndexs( SpriteSheetRuntime.Anim intro, SpriteSheetRuntime.Anim loop, SpriteSheetRuntime.Anim outro )
		{
			Segment returned = new Segment( 0, 0, 0, 0, 0, 0 );

			if ( intro != null )
			{
				returned.SetIntro( intro.FirstFrame, intro.LastFrame );
			}

			if ( loop != null )
			{
				returned.SetLoop( loop.FirstFrame, loop.LastFrame );
			}

			if ( outro != null )
			{
				returned.SetOutro( outro.FirstFrame, outro.LastFrame );
			}

			return returned;
		}
	}
}
