using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    /// <summary>
    /// Callback that receives a particle of any type
    /// </summary>
    /// <typeparam name="P"></typeparam>
    /// <param name="particle"></param>
    public delegate void ManagerReturnParticle<P>(P particle) where P : ParticleCPU, new();
    /// <summary>
    /// Callback for containers as they are deactivated
    /// </summary>
    /// <param name="manager"></param>
    /// <param name="container"></param>
    public delegate void ManagerContainerDeactivated<C, P>(DistributedParticleCPUSystem<C, P> manager, C container) where P : ParticleCPU, new() where C : DistributedParticleCPUContainer<P>, new();

    /// <summary>
    /// Pairs a value of type T with a float chance
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public struct RandChanceItem<T>
    {
        /// <summary>
        /// Plain mutable fields. A default instance holds default(T) and a chance of zero.
        /// </summary>
        public T value;
        /// <summary>
        /// No range is enforced here, and chances are not normalized across items.
        /// </summary>
        public float chance;
    }


}
