/*
 * Callback type that takes a parent Body and returns an Orbit.
 */
using PowerRuntime;

namespace Solar2
{
    public delegate Orbit SpawnBodyInFiringMechanism(Body parent);
}
