// Stand-in for UnityEngine.ParticleSystem: no emission is set up here (its modules are editor data), so a system
// never holds particles and simulating it changes nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public int particleCount => 0;

        public int GetParticles(Particle[] particles) => 0;

        public void Simulate(float t, bool withChildren, bool restart)
        {
        }

        public struct Particle
        {
            public Vector3 position { get; }
            public float rotation { get; }

            public float GetCurrentSize(ParticleSystem system) => 0f;
        }
    }
}
