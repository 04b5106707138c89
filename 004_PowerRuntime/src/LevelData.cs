/*
 * Plain containers for one level's data. LevelData bundles a LevelInfo, two lists of sheet names,
 * and arrays of graphics, physics, event and object entries; each entry holds a name and a Vector2
 * position among other public fields. Nothing here loads, fills or checks these values: every
 * class has only fields and an empty constructor, so whatever reads a level writes the fields
 * directly.
 */
using System;
using Microsoft.Xna.Framework;

namespace PowerRuntime
{
    public class EventLevelData
    {
        public string EventName;
        public string Stats;
        public string Name;
        public Vector2 Pos;

        public EventLevelData() { }
    }

    public class GraphicsLevelData
    {
        public string Name;
        public string Sheet;
        public int[] Index;
        public Vector2 Pos;
        public float Depth;
        public float[] AnimData;

        public GraphicsLevelData() { }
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

        public LevelData() { }
    }

    public class LevelInfo
    {
        public Rectangle CameraLock;
        public Vector2 StartPos;

        public LevelInfo() { }
    }

    public class ObjectLevelData
    {
        public string Name;
        public string Sheet;
        public int[] Index;
        public Vector2 Pos;
        public string Stats;

        public ObjectLevelData() { }
    }

    public class PhysicsLevelData
    {
        public string Name;
        public Vector2 Pos;
        public int Substance;

        public PhysicsLevelData() { }
    }
}
