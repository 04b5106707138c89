/*
 * Tracks a 2D view rectangle in world space and turns it into matrices and coordinate conversions
 * for drawing. SetPosition, or SetCamera which sets zoom first, derives the view size from the
 * shared default size divided by zoom. It then places the rectangle around a centre and clamps it
 * into CameraLock when one is set. The edge, centre, visibility and matrix methods all read that
 * stored rectangle. Update decays a random shake offset that the matrices add to the position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
	public class WorldCamera
	{
		/// <summary>
		/// Static, so shared by every camera; the sizing constructor overwrites them for all
		/// instances.
		/// </summary>
		public static int DefaultWidth = 1280;
		public static int DefaultHeight = 720;
		/// <summary>
		/// Global multiplier folded into every SetZoom value.
		/// </summary>
		public static float ZoomFactor = 1.0f;
		static Random random = new Random();

		float cameraWidth = 0.0f;
		float cameraHeight = 0.0f;

		Vector2 cameraPosition = Vector2.Zero;

		/// <summary>
		/// World area the view is kept inside; Rectangle.Empty turns clamping off.
		/// </summary>
		public Rectangle CameraLock = Rectangle.Empty;

		public float zoom = 1.0f;

		public bool CameraLockToHorizontalCenter = false;

		public bool LockPositionToIntegers = false;

		public Vector2 Shake = Vector2.Zero;
		public float ShakeRemaining = 0f;
		public float ShakeTotalDuration = 0f;
		public float ShakeMagnitude = 0f;

		public WorldCamera( int width, int height )
		{
			DefaultWidth = width;
			DefaultHeight = height;
		}

		public WorldCamera()
		{
		}
		
		public void SetCamera( Vector2 cameraCenter, float zoom )
		{
			SetZoom( zoom );
			SetPosition( cameraCenter );
		}
		
		/// <summary>
		/// For example, at 1280x720 and zoom 2 the view is 640x360, and centre (1000, 500) gives a
		/// top-left of (680, 320). A view wider than the lock takes the lock's width with X left as
		/// computed; a narrower one is pushed back inside the lock's left or right edge.
		/// </summary>
		public void SetPosition( Vector2 cameraCenter )
		{
			cameraWidth = DefaultWidth / zoom;
			cameraHeight = DefaultHeight / zoom;

			cameraPosition.X = cameraCenter.X - cameraWidth / 2;
			cameraPosition.Y = cameraCenter.Y - cameraHeight / 2;
			
			if ( CameraLock != Rectangle.Empty )
			{
				if ( CameraLock.Width <= cameraWidth )
				{
					cameraWidth = CameraLock.Width;
				}
				else
				{
					if ( cameraPosition.X < CameraLock.Left )
					{
						cameraPosition.X = CameraLock.Left;
					}
					else if ( cameraPosition.X + cameraWidth > CameraLock.Right )
					{
						cameraPosition.X = CameraLock.Right - cameraWidth;
					}
				}

				if ( CameraLockToHorizontalCenter )
				{
					cameraPosition.Y = CameraLock.Y + CameraLock.Height / 2 - cameraHeight / 2;
				}
				else
				{
					if ( CameraLock.Height <= cameraHeight )
					{
						cameraHeight = CameraLock.Height;
					}
					else
					{
						if ( cameraPosition.Y < CameraLock.Top )
						{
							cameraPosition.Y = CameraLock.Top;
						}
						else if ( cameraPosition.Y + cameraHeight > CameraLock.Bottom )
						{
							cameraPosition.Y = CameraLock.Bottom - cameraHeight;
						}
					}
				}
			}
		}

		/// <summary>
		/// Computes where the centre would land after clamping, without changing the camera, and
		/// writes it back through the ref argument. Unlike SetPosition, a view wider than the lock
		/// is aligned to the lock's left edge, and one taller than the lock is offset from its top.
		/// </summary>
		public void CameraLockAdjustPosition( ref Vector2 localCameraCenter )
		{
			float localCamWidth = DefaultWidth / zoom;
			float localCamHeight = DefaultHeight / zoom;

			Vector2 localCamPosition = new Vector2();

			localCamPosition.X = localCameraCenter.X - localCamWidth / 2;
			localCamPosition.Y = localCameraCenter.Y - localCamHeight / 2;

			if ( CameraLock != Rectangle.Empty )
			{
				if ( CameraLock.Width <= localCamWidth )
				{
					localCamPosition.X = CameraLock.Left;
					localCamWidth = CameraLock.Width;
				}
				else
				{
					if ( localCamPosition.X < CameraLock.Left )
					{
						localCamPosition.X = CameraLock.Left;
					}
					else if ( localCamPosition.X + localCamWidth > CameraLock.Right )
					{
						localCamPosition.X = CameraLock.Right - localCamWidth;
					}
				}

				if ( CameraLockToHorizontalCenter )
				{
					// The vertical branches use localCamHeight, derived from the current zoom.
					localCamPosition.Y = CameraLock.Y + CameraLock.Height / 2 - localCamHeight / 2;
				}
				else
				{
					if ( CameraLock.Height <= localCamHeight )
					{
						// For example, a 720-high view over a 600-high lock gives bottomDiff 120
						// and a top of Top + 60. Once the height becomes 600, the centre is Top +
						// 360.
						int bottomDiff = (int)localCamHeight - CameraLock.Height;

						localCamPosition.Y = CameraLock.Top + bottomDiff / 2;
						localCamHeight = CameraLock.Height;
					}
					else
					{
						if ( localCamPosition.Y < CameraLock.Top )
						{
							localCamPosition.Y = CameraLock.Top;
						}
						else if ( localCamPosition.Y + localCamHeight > CameraLock.Bottom )
						{
							localCamPosition.Y = CameraLock.Bottom - localCamHeight;
						}
					}
				}
			}
			
			localCameraCenter.X = localCamPosition.X + localCamWidth / 2;
			localCameraCenter.Y = localCamPosition.Y + localCamHeight / 2;
		}

		/// <summary>
		/// Only stores the zoom; the view size follows on the next SetPosition.
		/// </summary>
		public void SetZoom( float zoom )
		{
			this.zoom = zoom * ZoomFactor;
		}

		/// <summary>
		/// Strict comparisons, so points exactly on an edge count as off screen.
		/// </summary>
		public bool OnScreen( Vector2 point )
		{
			return
				point.X > CameraLeft() &&
				point.X < CameraRight() &&
				point.Y > CameraTop() &&
				point.Y < CameraBottom();
		}

		public bool OnScreen( Vector2 point, float buffer )
		{
			return
				point.X > CameraLeft() - buffer &&
				point.X < CameraRight() + buffer &&
				point.Y > CameraTop() - buffer &&
				point.Y < CameraBottom() + buffer;
		}

		/// <summary>
		/// Treats point as the top-left corner of a width by height box and reports overlap, with
		/// touching edges included.
		/// </summary>
		public bool OnScreen( Vector2 point, float width, float height )
		{
			return
				point.X <= CameraRight() &&
				point.X + width >= CameraLeft() &&
				point.Y <= CameraBottom() &&
				point.Y + height >= CameraTop();
		}

		/// <summary>
		/// Maps the view to -1..1 on each axis about its centre; for example, with a 1280x720 view
		/// centred on (640, 360), point (960, 360) gives (0.5, 0).
		/// </summary>
		public Vector2 RelativeToScreen( Vector2 point )
		{
			Vector2 rPoint = point - CameraCenter();

			rPoint.X /= CameraHalfWidth();
			rPoint.Y /= CameraHalfHeight();

			return rPoint;
		}

		public Vector2 CameraToScreen( Vector2 coordinate )
		{
			return Vector2.Transform( coordinate, GetCameraMatrix() );
		}

		/// <summary>
		/// Scales the pixel position's fraction of the screen size by the view size; for example,
		/// pixel (640, 360) on a 1280x720 screen maps to the view centre.
		/// </summary>
		public Vector2 ScreenToCamera( Vector2 screenPosition, float screenWidth, float screenHeight )
		{
			Vector2 returned = new Vector2(
				screenPosition.X / screenWidth,
				screenPosition.Y / screenHeight
			);

			return cameraPosition + new Vector2( cameraWidth, cameraHeight ) * returned;
		}

		/// <summary>
		/// A start point not strictly inside the view is returned unchanged. Otherwise edges are
		/// tried top, right, bottom, left with Funk.LineToLine against a far target along the
		/// angle. The first hit's resultPosition is returned, moved further by buffer along the
		/// angle.
		/// </summary>
		public Vector2 BeyondScreen( Vector2 startPoint, float angle, float buffer )
		{
			if ( !OnScreen( startPoint ) ) return startPoint;

			Vector2 resultPosition;
			float s, t;
			Vector2 target = startPoint + Funk.Polar( angle, 5000000 );
			Vector2 tl = CameraTopLeft();
			Vector2 tr = CameraTopRight();
			Vector2 bl = CameraBottomLeft();
			Vector2 br = CameraBottomRight();

			Vector2 result;

			if ( Funk.LineToLine( tl, tr, startPoint, target, out resultPosition, out s, out t ) )
			{
				result = resultPosition;
			}
			else if ( Funk.LineToLine( tr, br, startPoint, target, out resultPosition, out s, out t ) )
			{
				result = resultPosition;
			}
			else if ( Funk.LineToLine( br, bl, startPoint, target, out resultPosition, out s, out t ) )
			{
				result = resultPosition;
			}
			else if ( Funk.LineToLine( bl, tl, startPoint, target, out resultPosition, out s, out t ) )
			{
				result = resultPosition;
			}
			else
			{
				return startPoint;
			}

			return result + Funk.Polar( angle, buffer );
		}

		/// <summary>
		/// Works from the view centre toward targetPoint, against edges inset by buffers: X from
		/// the top, Y from the right, Z from the bottom, W from the left. angle is set from Atan2
		/// even when no edge reports a hit and the centre is returned.
		/// </summary>
		public Vector2 IndicatorLocation( Vector2 targetPoint, Vector4 buffers, out float angle )
		{
			angle = 0;
			Vector2 resultPosition;
			float s, t;
			Vector2 camCenter = CameraCenter();

			Vector2 toDirection =
				targetPoint -
				camCenter;

			angle = (float)Math.Atan2( toDirection.Y, toDirection.X );

			Vector2 target = CameraCenter() + Funk.Polar( angle, 5000000 );
			Vector2 tl = CameraTopLeft() + new Vector2( buffers.W, buffers.X );
			Vector2 tr = CameraTopRight() + new Vector2( -buffers.Y, buffers.X );
			Vector2 bl = CameraBottomLeft() + new Vector2( buffers.W, -buffers.Z );
			Vector2 br = CameraBottomRight() + new Vector2( -buffers.Y, -buffers.Z );

			Vector2 result;

			if ( Funk.LineToLine( tl, tr, camCenter, target, out resultPosition, out s, out t ) )
			{
				result = resultPosition;
			}
			else if ( Funk.LineToLine( tr, br, camCenter, target, out resultPosition, out s, out t ) )
			{
				result = resultPosition;
			}
			else if ( Funk.LineToLine( br, bl, camCenter, target, out resultPosition, out s, out t ) )
			{
				result = resultPosition;
			}
			else if ( Funk.LineToLine( bl, tl, camCenter, target, out resultPosition, out s, out t ) )
			{
				result = resultPosition;
			}
			else
			{
				return camCenter;
			}

			return result;
		}

		/// <summary>
		/// A shorter shake never cuts off a longer one still running, but the magnitude is always
		/// replaced; for example, with 0.5 s left, BeginShake(0.3, 4) keeps 0.5 s and shakes at 4.
		/// </summary>
		public void BeginShake( float totalTime, float magnitude )
		{
			if ( ShakeRemaining <= totalTime )
			{
				ShakeRemaining = totalTime;
				ShakeTotalDuration = totalTime;
			}

			ShakeMagnitude = magnitude;
		}

		/// <summary>
		/// Passing the larger Y as bottom and the smaller as top makes world Y grow downward on
		/// screen; depth runs 0 to 1.
		/// </summary>
		public Matrix GetProjectionMatrix()
		{
			return Matrix.CreateOrthographicOffCenter(
				CameraLeft() + Shake.X,
				CameraRight() + Shake.X,
				CameraBottom() + Shake.Y,
				CameraTop() + Shake.Y,
				0, 1 );
		}

		/// <summary>
		/// Covers only the top-left quarter of the view.
		/// </summary>
		public Matrix GetHalfProjectionMatrix()
		{
			return Matrix.CreateOrthographicOffCenter(
				CameraLeft() + Shake.X,
				CameraLeft() + CameraHalfWidth() + Shake.X,
				CameraTop() + CameraHalfHeight() + Shake.Y,
				CameraTop() + Shake.Y,
				0, 1 );
		}

		public Matrix GetTranslationMatrix()
		{
			return Matrix.CreateTranslation(
				-( cameraPosition.X + Shake.X ),
				-( cameraPosition.Y + Shake.Y ), 0 );
		}

		/// <summary>
		/// Translates by the shaken top-left, then scales by zoom. With LockPositionToIntegers, the
		/// scaled translation is rounded so the view moves in whole pixels.
		/// </summary>
		public Matrix GetCameraMatrix()
		{
			Matrix returned = GetTranslationMatrix() * Matrix.CreateScale( new Vector3( zoom, zoom, 0 ) );

			if ( LockPositionToIntegers )
			{
				returned.M41 = (float)Math.Round( returned.M41 );
				returned.M42 = (float)Math.Round( returned.M42 );
			}

			return returned;
		}

		/// <summary>
		/// Same as GetCameraMatrix at half zoom, with no rounding.
		/// </summary>
		public Matrix GetHalfCameraMatrix()
		{
			return GetTranslationMatrix() * Matrix.CreateScale( new Vector3( zoom * 0.5f, zoom * 0.5f, 0 ) );
		}
		
		public Rectangle GetRectangle()
		{
			return new Rectangle( (int)cameraPosition.X, (int)cameraPosition.Y, (int)cameraWidth, (int)cameraHeight );
		}

		public float GetZoom()
		{
			return zoom;
		}

		public Vector2 CameraCenter()
		{
			return new Vector2( cameraPosition.X + cameraWidth / 2, cameraPosition.Y + cameraHeight / 2 );
		}

		public Vector2 CameraTopLeft()
		{
			return cameraPosition;
		}

		public Vector2 CameraTopRight()
		{
			return new Vector2( CameraRight(), CameraTop() );
		}

		public Vector2 CameraBottomLeft()
		{
			return new Vector2( CameraLeft(), CameraBottom() );
		}

		public Vector2 CameraBottomRight()
		{
			return new Vector2( CameraRight(), CameraBottom() );
		}
		
		public float CameraLeft()
		{
			return cameraPosition.X;
		}
		
		public float CameraRight()
		{
			return cameraPosition.X + cameraWidth;
		}
		
		public float CameraTop()
		{
			return cameraPosition.Y;
		}

		public float CameraBottom()
		{
			return cameraPosition.Y + cameraHeight;
		}

		public float CameraHalfWidth()
		{
			return cameraWidth / 2;
		}

		public float CameraHalfHeight()
		{
			return cameraHeight / 2;
		}

		/// <summary>
		/// Each call picks a new random offset in -magnitude..magnitude per axis and scales it by
		/// the share of time left. For example, with 1 s total and 0.25 s left, offsets reach at
		/// most a quarter of the magnitude. Once time runs out, the offset and timers return to
		/// zero.
		/// </summary>
		public void Update( float elapsed )
		{
			if ( ShakeRemaining > 0 )
			{
				ShakeRemaining -= elapsed;

				Shake.X = 2 * ShakeMagnitude * (float)( random.NextDouble() ) - ShakeMagnitude;
				Shake.Y = 2 * ShakeMagnitude * (float)( random.NextDouble() ) - ShakeMagnitude;

				Shake *= ShakeRemaining / ShakeTotalDuration;
			}
			else
			{
				this.Shake = Vector2.Zero;
				ShakeRemaining = 0;
				ShakeTotalDuration = 0;
			}
		}
	}
}
