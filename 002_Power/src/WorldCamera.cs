/*
 * Describes the visible part of a 2D world as a rectangle: a top-left position plus a width and
 * height equal to the shared default screen size divided by zoom. SetZoom must come before
 * SetPosition, because only SetPosition recomputes the size; SetCamera calls them in that order.
 * The rectangle feeds visibility tests, world-to-screen and screen-to-world conversions and the
 * drawing matrices, while Update, called once per frame, fades out a random shake offset that the
 * matrices add to the position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    public class WorldCamera
    {
        static Random random = new Random();

        /// <summary>
        /// Static, so shared by every camera; the sized constructor overwrites them for all
        /// instances.
        /// </summary>
        public static int DefaultWidth = 1280;
        public static int DefaultHeight = 720;

        public static float ZoomFactor = 1f;

        Vector2 cameraPosition = Vector2.Zero;
        /// <summary>
        /// Set only by SetPosition and zero before its first call, so until then the view has no
        /// size.
        /// </summary>
        float cameraWidth, cameraHeight;
        public Rectangle CameraLock = Rectangle.Empty;
        public bool CameraLockToHorizontalCenter;

        public float zoom = 1f;

        public float ShakeRemaining;
        public float ShakeTotalDuration;
        public float ShakeMagnitude;
        public Vector2 Shake = Vector2.Zero;

        public WorldCamera(int width, int height)
        {
            DefaultWidth = width;
            DefaultHeight = height;
        }

        public WorldCamera() { }

        /// <summary>
        /// Sets the Camera.
        /// </summary>
        /// <param name="cameraCenter">Camera Center.</param>
        /// <param name="zoom">0.0f to inf, the bigger the zoom factor, the closer the image.</param>
        public void SetCamera(Vector2 cameraCenter, float zoom)
        {
            SetZoom(zoom);
            SetPosition(cameraCenter);
        }

        public void SetPosition(Vector2 cameraCenter)
        {
            // Example: 1280 by 720 at zoom 2 gives a 640 by 360 view; centring on (1000, 500) puts
            // the top-left at (680, 320).
            cameraWidth = DefaultWidth / zoom;
            cameraHeight = DefaultHeight / zoom;
            cameraPosition.X = cameraCenter.X - cameraWidth / 2f;
            cameraPosition.Y = cameraCenter.Y - cameraHeight / 2f;
        }

        public void SetZoom(float zoom)
        {
            // The stored zoom includes the static ZoomFactor, and the view size does not change
            // until SetPosition runs.
            this.zoom = zoom * ZoomFactor;
            if (!CameraLock.IsEmpty)
            {
                float fullHeightRatio = (float)CameraLock.Height / (float)DefaultHeight;
                float fullWidthRatio = (float)CameraLock.Width / (float)DefaultWidth;
                zoom = MathHelper.Clamp(zoom, 0, MathHelper.Min(fullHeightRatio, fullWidthRatio));
            }
        }

        public bool OnScreen(Vector2 point)
        {
            // Strict comparisons, so a point exactly on an edge counts as off screen.
            return point.X > CameraLeft() && point.X < CameraRight() && point.Y > CameraTop() && point.Y < CameraBottom();
        }

        public bool OnScreen(Vector2 point, float buffer)
        {
            return point.X > CameraLeft()-buffer && point.X < CameraRight()+buffer && point.Y > CameraTop()-buffer && point.Y < CameraBottom()+buffer;
        }

        public bool OnScreen(Vector2 point, float width, float height)
        {
            // Tests whether a box with its top-left at point overlaps the view; touching an edge
            // counts as on screen.
            return !(point.X > CameraRight() || point.X + width < CameraLeft() || point.Y > CameraBottom() || point.Y + height < CameraTop());
        }

        public Vector2 RelativeToScreen(Vector2 point)
        {
            // Gives -1 to 1 across the view on each axis, with (0, 0) at the centre and positive Y
            // toward CameraBottom.
            Vector2 result = point - CameraCenter();
            result.X = result.X / CameraHalfWidth();
            result.Y = result.Y / CameraHalfHeight();
            return result;
        }

        public Vector2 ToScreen(Vector2 coordinate)
        {
            // With the camera at (680, 320), zoom 2 and no shake, world (1000, 500) becomes (640,
            // 360).
            return Vector2.Transform(coordinate, GetCameraMatrix());
        }

        public Vector2 ScreenToCamera(Vector2 screenPosition, float screenWidth, float screenHeight)
        {
            Vector2 result = new Vector2(screenPosition.X / screenWidth, screenPosition.Y / screenHeight);
            // Scales the fraction of the way across the screen by the view size, without shake:
            // screen (640, 360) on 1280 by 720 gives world (1000, 500) for the view above.
            return cameraPosition + new Vector2(cameraWidth, cameraHeight) * result;
        }

        /// <summary>
        /// Returns a point along an angle from an on-screen point, that is just off the screen
        /// </summary>
        public Vector2 BeyondScreen(Vector2 startPoint, float angle, float buffer)
        {
            if (!OnScreen(startPoint)) return startPoint;

            Vector2 result;

            Vector2 fakeEnd = startPoint + Funk.Polar(angle, 50000);

            Vector2 tl = CameraTopLeft();
            Vector2 tr = CameraTopRight();
            Vector2 bl = CameraBottomLeft();
            Vector2 br = CameraBottomRight();
            #region intersections
            float radialDistance, closestRadialDistance;
            Vector2 closest;
            // Edges are tried in the order top, right, bottom, left, and the first for which
            // Funk.LineToLine returns true gives the point; the buffer then moves it further along
            // the angle.
            if (Funk.LineToLine(tl, tr, startPoint, fakeEnd, out result, out radialDistance, out closestRadialDistance))
                closest = result;
            else if (Funk.LineToLine(tr, br, startPoint, fakeEnd, out result, out radialDistance, out closestRadialDistance))
                closest = result;
            else if (Funk.LineToLine(br, bl, startPoint, fakeEnd, out result, out radialDistance, out closestRadialDistance))
                closest = result;
            else if (Funk.LineToLine(bl, tl, startPoint, fakeEnd, out result, out radialDistance, out closestRadialDistance))
                closest = result;
            else
                return startPoint;
            #endregion

            return closest + Funk.Polar(angle, buffer);
        }

        public void BeginShake(float totalTime, float magnitude)
        {
            // A shorter shake does not cut a longer one short: with 2 seconds left,
            // BeginShake(0.5, m) keeps the 2 seconds but still takes the new magnitude.
            if (ShakeRemaining <= totalTime)
            {
                ShakeRemaining = totalTime;
                ShakeTotalDuration = totalTime;
            }
            ShakeMagnitude = magnitude;
        }

        public Microsoft.Xna.Framework.Matrix GetProjectionMatrix()
        {
            // Bottom and top are passed as the larger and smaller Y, so world Y grows downward on
            // screen.
            return Matrix.CreateOrthographicOffCenter(CameraLeft() + Shake.X, CameraRight() + Shake.X, CameraBottom() + Shake.Y, CameraTop()+Shake.Y, 0f, 1f);
        }

        public Microsoft.Xna.Framework.Matrix GetHalfProjectionMatrix()
        {
            // Covers only the top-left quarter of the view.
            return Matrix.CreateOrthographicOffCenter(CameraLeft() + Shake.X, CameraLeft() + CameraHalfWidth() + Shake.X, CameraTop() + CameraHalfHeight() + Shake.Y, CameraTop() + Shake.Y, 0f, 1f);
        }

        public Microsoft.Xna.Framework.Matrix GetTranslationMatrix()
        {
            return Matrix.CreateTranslation(-(cameraPosition.X + Shake.X), -(cameraPosition.Y + Shake.Y), 0f);
        }

        public Microsoft.Xna.Framework.Matrix GetCameraMatrix()
        {
            // Translation is applied before scaling, and the zero Z scale flattens depth.
            return GetTranslationMatrix() * Matrix.CreateScale(new Vector3(zoom, zoom, 0f));
        }

        public Microsoft.Xna.Framework.Matrix GetHalfCameraMatrix()
        {
            // Half zoom maps the view onto half the default size, 640 by 360 for 1280 by 720.
            return GetTranslationMatrix() * Matrix.CreateScale(new Vector3(zoom * 0.5f, zoom * 0.5f, 0f));
        }

        public Microsoft.Xna.Framework.Rectangle GetRectangle()
        {
            return new Microsoft.Xna.Framework.Rectangle((int)cameraPosition.X, (int)cameraPosition.Y, (int)cameraWidth, (int)cameraHeight);
        }
        public float GetZoom()
        {
            return zoom;
        }

        public Vector2 CameraCenter()
        {
            return new Vector2(cameraPosition.X + cameraWidth / 2, cameraPosition.Y + cameraHeight / 2);
        }

        public Vector2 CameraTopLeft()
        {
            return cameraPosition;
        }

        public Vector2 CameraTopRight()
        {
            return new Vector2(CameraRight(), CameraTop());
        }

        public Vector2 CameraBottomLeft()
        {
            return new Vector2(CameraLeft(), CameraBottom());
        }

        public Vector2 CameraBottomRight()
        {
            return new Vector2(CameraRight(), CameraBottom());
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

        public void Update(float elapsed)
        {
            if (ShakeRemaining > 0f)
            {
                ShakeRemaining -= elapsed;
                // Each axis gets a random offset from -magnitude up to magnitude, scaled by the
                // remaining share of the duration; with magnitude 10 and a quarter of the time
                // left, offsets stay within 2.5.
                Shake.X = 2 * ShakeMagnitude * (float)random.NextDouble() - ShakeMagnitude;
                Shake.Y = 2 * ShakeMagnitude * (float)random.NextDouble() - ShakeMagnitude;
                Shake *= ShakeRemaining / ShakeTotalDuration;
            }
            else
            {
                // Once time runs out the offset and both durations are cleared, so a later
                // BeginShake of any non-negative length is accepted.
                Shake = Vector2.Zero;
                ShakeRemaining = 0;
                ShakeTotalDuration = 0;
            }
        }
    }
}
