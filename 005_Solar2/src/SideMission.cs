/*
 * Abstract base for missions created with no mission indicator: it passes -1 to Mission and
 * requires each subclass to supply UpdateSideMission.
 */
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public abstract class SideMission : Mission
    {
        public static string HerpyDerpy = "planet_collision";
        public SideMission(World world, string identifier, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, identifier, requiredPlayerBodyType, -1, requiredMissions)
        {

        }

        public abstract void UpdateSideMission(float elapsed);
    }
}
