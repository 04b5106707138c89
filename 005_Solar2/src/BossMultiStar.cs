/*
 * A multi-star variant whose update only runs the base body update and sums its stars' mass. It
 * skips MultiStar's star easing, shields, sound scaling and collapse checks. It passes no
 * container, so Remove returns it to no pool, and Body.Update leaves its orbit tree unarranged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Power;
using SpriteSheetRuntime;


namespace Solar2
{
    public class BossMultiStar : MultiStar
    {
        public BossMultiStar(World world, GraphicsManager graphics) 
            : base(world, graphics, null) { }

        public void ActivateBoss(Vector2 position)
        {
            base.Activate(position);
        }

        public override void Update(float elapsed)
        {
            Update(elapsed, world.Particles.BodyExtraParticles);

            if (!missionObject && !world.Camera.OnScreen(position, 4000) && !world.Player.isControl(this))
                world.RemoveObject(this);
        }

        // Call update without the star updating
        public override void Update(float elapsed, ParticleCPUSystem particleSystem)
        {
            // CallBodyUpdate reaches Body.Update; base.Update here would run MultiStar's full
            // update.
            CallBodyUpdate(elapsed);

            FillTemp();

            mass = 0;
            // Calculate my total mass
            for (int i = 0; i < MultiStar.tempOrbits.Count; i++)
                mass += MultiStar.tempOrbits[i].moon.mass;
        }
    }
}
