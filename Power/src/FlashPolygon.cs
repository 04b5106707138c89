/*
 * Carries a named point list, placed like any FlashObject; the points stay null until
 * InitializeContent fetches them from the polygon library by this object's name.
 */
using Microsoft.Xna.Framework;
using PowerRuntime;

namespace Power
{
    public class FlashPolygon : FlashObject
    {
        public Vector2[] Points { get { return points; } }

        protected Vector2[] points;

        public FlashPolygon(FlashPolygonContent content, FlashKeyFrame keyFrame, FlashObject parent)
            : base(content, keyFrame, parent)
        {
            type = FlashObjectType.Polygon;
        }

        public void InitializeContent(PolygonLibraryContent polygonLibrary)
        {
            points = polygonLibrary.GetPoints(name);
        }
    }
}
