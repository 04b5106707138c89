using System;
using Microsoft.Xna.Framework;

namespace Power
{
    /// <summary>
    /// Delegate for making new Container classes
    /// </summary>
    /// <typeparam name="P"></typeparam>
    /// <returns></returns>
    public delegate DistributedParticleCPUContainer<P> CreateContainer<P>() where P : ParticleCPU, new();
    /// <summary>
    /// Delegate for creating particles
    /// </summary>
    /// <typeparam name="P"></typeparam>
    /// <returns></returns>
    public delegate P CreateParticle<P>() where P : ParticleCPU, new();

}
