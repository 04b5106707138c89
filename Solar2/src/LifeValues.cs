/*
 * Serializable record of one life's progress: phase, evolution time, experience, counts of each
 * ship type, turrets and kills. Also holds a small struct describing one timed build entry.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    [System.Serializable]
    public class LifeValues
    {
        public int phase = -1;
        public float evolutionTime = 0;
        public float xp = 0;
        public int strikers = 0;
        public int capitals = 0;
        public int heavys = 0;
        public int auras = 0;
        public int turrets = 0;
        public int kills = 0;

        public LifeValues()
        {
            Default();
        }

        /// <summary>
        /// Puts every field back to its starting value. phase starts at -1, not 0, and the
        /// constructor runs this too.
        /// </summary>
        public void Default()
        {
            phase = -1;
            evolutionTime = 0;
            xp = 0;
            strikers = 0;
            capitals = 0;
            heavys = 0;
            auras = 0;
            turrets = 0;
            kills = 0;
        }
    }

    /// <summary>
    /// One build entry: a time, the build type and an animation index, all set by the constructor.
    /// </summary>
    public struct LifeBuildItem
    {
        public float time;
        public LifeBuildType type;
        public int animIndex;

        public LifeBuildItem(float time, LifeBuildType type, int animIndex)
        {
            this.time = time;
            this.type = type;
            this.animIndex = animIndex;
        }
    }
}
