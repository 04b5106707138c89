/*
 * Describes one animation clip as up to three frame ranges (intro, loop and outro), plus event
 * frames and a frame rate. The state field picks which range firstFrame and lastFrame report, and
 * GetState maps a frame back to a state. The static helpers shift the ranges by a sheet offset or
 * build a segment from three sprite-sheet animations.
 */
using SpriteSheetRuntime;

namespace Power
{
	public class Segment
	{
		public int introFirst;
		public int introLast;
		public int loopFirst;
		public int loopLast;
		public int outroFirst;
		public int outroLast;
		/// <summary>
		/// 0 is intro, 1 is loop and 2 is outro. Any other value makes firstFrame and lastFrame
		/// return 0.
		/// </summary>
		public int state;
		
		public int[] events;
		public int framesPerSecond;

		public bool hasIntro;
		public bool hasLoop;
		public bool hasOutro;

		public Segment(int introFirst, int introLast, int loopFirst, int loopLast, int outroFirst, int outroLast)
		{
			SetIntro(introFirst, introLast);
			SetLoop(loopFirst, loopLast);
			SetOutro(outroFirst, outroLast);
		}
		
		public Segment()
		{
		}
		
		public int firstFrame
		{
			get
			{
				switch (state)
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
				switch (state)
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
		
		public void SetIntro(int first, int last)
		{
			introFirst = first;
			introLast = last;
			// A range of exactly 0 to 0 is the marker for an absent part.
			hasIntro = !(introFirst == 0 && introLast == 0);
		}
		
		public void SetLoop(int first, int last)
		{
			loopFirst = first;
			loopLast = last;
			hasLoop = !(loopFirst == 0 && loopLast == 0);
		}
		
		public void SetOutro(int first, int last)
		{
			outroFirst = first;
			outroLast = last;
			hasOutro = !(outroFirst == 0 && outroLast == 0);
		}
		
		// Returns a state based on the given frame.
		public int GetState(int frame)
		{
			// Parts are checked in intro, loop, outro order, so overlapping ranges resolve to the
			// earlier part. A frame outside every present range also gives 0.
			if(hasIntro && frame >= introFirst && frame <= introLast)
				return 0;
			if (hasLoop && frame >= loopFirst && frame <= loopLast)
				return 1;
			if (hasOutro && frame >= outroFirst && frame <= outroLast)
				return 2;
			
			return 0;
		}

		public void SetAbsoluteEvents(params int[] args)
		{
			// The params array is stored as passed, so an array handed in by the caller stays
			// shared with this segment.
			events = args;
		}
		
		public void SetFPS(int newFPS)
		{
			framesPerSecond = newFPS;
		}
		
		public static void AdjustSegment(Segment segment, int startFrame)
		{
			// Only present parts are shifted, which keeps the 0-to-0 absent marker intact. For
			// example, loop 2..5 with startFrame 10 becomes 12..15.
			if (segment.hasIntro)
			{
				segment.introFirst += startFrame;
				segment.introLast += startFrame;
			}
			
			if (segment.hasLoop)
			{
				segment.loopFirst += startFrame;
				segment.loopLast += startFrame;
			}
			
			if (segment.hasOutro)
			{
				segment.outroFirst += startFrame;
				segment.outroLast += startFrame;
			}
		}

		public static void AdjustSegments(Segment[] segments, int startFrame)
		{
			// Segments are shifted in place, so calling this twice on the same array adds
			// startFrame twice.
			foreach (Segment segment in segments)
			{
				AdjustSegment(segment, startFrame);
			}
		}

		/// <summary>
		/// The has flags are set from the frame ranges of each non-null animation.
		/// </summary>
		public static Segment BuildFromIndexs(Anim intro, Anim loop, Anim outro)
		{
			// Starting from all-zero ranges leaves each part absent unless its animation is
			// supplied.
			Segment segment = new Segment(0, 0, 0, 0, 0, 0);
			if (intro != null)
			{
				segment.SetIntro(intro.FirstFrame, intro.LastFrame);
			}
			if (loop != null)
			{
				segment.SetLoop(loop.FirstFrame, loop.LastFrame);
			}
			if (outro != null)
			{
				segment.SetOutro(outro.FirstFrame, outro.LastFrame);
			}
			return segment;
		}
	}
}
