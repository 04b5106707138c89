/*
 * Plain data holders describing a level. LevelData gathers camera info, lists of sheet names, and
 * arrays of graphics, physics, event and object placements, each with a name and a Vector2
 * position. None of these classes parse or validate anything themselves, so every field stays at
 * its default until some other code fills it.
 */
using Microsoft.Xna.Framework;

namespace PowerRuntime
{
    public class EventLevelData
    {
        public string EventName;
        public string Stats;
        public string Name;
        public Vector2 Pos;
    }

    public class GraphicsLevelData
    {
        public string Name;
        public string Sheet;
        public int[] Index;
        public Vector2 Pos;
        public float Depth;
        public float[] AnimData;
    }

    public class LevelData
    {
        public LevelInfo Info;
        public string[] LevelSheets;
        public string[] ObjectSheets;
        public GraphicsLevelData[] Graphics;
        public PhysicsLevelData[] Physics;
        public EventLevelData[] Events;
        public ObjectLevelData[] Objects;
    }

    public class LevelInfo
    {
        public Rectangle CameraLock;
        public Vector2 StartPos;
    }

    public class ObjectLevelData
    {
        public string Name;
        public string Sheet;
        public int[] Index;
        public Vector2 Pos;
        public string Stats;
    }

    public class PhysicsLevelData
    {
        public string Name;
        public Vector2 Pos;
        public int Substance;
    }
}
