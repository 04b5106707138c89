/*
 * A FlashObject carrying polygon points, which InitializeContent looks up in the polygon library
 * by the object's name; it adds no drawing of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using PowerRuntime;

namespace Power
{
    public class FlashPolygon : FlashObject
    {
        protected Vector2[] points;

        public Vector2[] Points
        {
            get { return points; }
        }

        public FlashPolygon(FlashPolygonContent content, FlashKeyFrame keyFrame, FlashObject parent)
            : base(content, keyFrame, parent)
        {
            type = FlashObjectType.Polygon;
        }

        public void InitializeContent(PolygonLibraryContent polygonLibrary)
        {
            // Points stay null until this has run.
            points = polygonLibrary.GetPoints(name);
        }
    }
}
