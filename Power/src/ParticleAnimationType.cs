/*
 * Particle animation modes. Zero is None, the default for an unset field.
 */
namespace Power
{
    public enum ParticleAnimationType
    {
        None = 0,
        Looped = 1,
        NonLooped = 2,
    }
}
