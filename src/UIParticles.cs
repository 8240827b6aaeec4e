/*
 * Draws a ParticleSystem's particles as UI quads inside a canvas, so they can be masked like any
 * other graphic. Update advances the system with unscaled time and marks the graphic dirty. The
 * canvas then calls OnPopulateMesh, which reads the live particles and emits one textured quad per
 * particle.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(CanvasRenderer))]
[ExecuteInEditMode]
public class UIParticles : MaskableGraphic
{
    public override Texture mainTexture
    {
        get { return particleTexture; }
    }

    int particleCount;
    [SerializeField]
    Texture particleTexture;
    Vector4 particleUV = new Vector4(0, 0, 1, 1);
    ParticleSystem.Particle[] particles;
    UIVertex[] quad = new UIVertex[4];

    [SerializeField]
    ParticleSystem particleSys;

    protected override void OnPopulateMesh(VertexHelper vertexHelper)
    {
        vertexHelper.Clear();

        // The array is sized to the current count, and GetParticles reports how many it filled, so
        // the loop uses that return value.
        particles = new ParticleSystem.Particle[particleSys.particleCount];
        particleCount = particleSys.GetParticles(particles);
        for (int i = 0; i < particleCount; i++)
        {       
            // UVs cover the particleUV rectangle: vertex 0 gets (x, y), 1 gets (x, w), 2 gets (z,
            // w) and 3 gets (z, y), matching the corner order below.
            quad[0] = UIVertex.simpleVert;
            quad[0].uv0 = new Vector2(particleUV.x, particleUV.y);

            quad[1] = UIVertex.simpleVert;
            quad[1].uv0 = new Vector2(particleUV.x, particleUV.w);

            quad[2] = UIVertex.simpleVert;
            quad[2].uv0 = new Vector2(particleUV.z, particleUV.w);

            quad[3] = UIVertex.simpleVert;
            quad[3].uv0 = new Vector2(particleUV.z, particleUV.y);

            Vector2 pos = particles[i].position.xy();
            float rotation = particles[i].rotation;
            // Halved to a half-extent: a particle of size 10 gets corners at ±5 around its
            // position before rotation.
            float size = particles[i].GetCurrentSize(particleSys) * 0.5f;

            Vector2 nn = new Vector2(-size, -size).Rotate(rotation);
            Vector2 pn = new Vector2(-size, size).Rotate(rotation);
            Vector2 pp = new Vector2(size, size).Rotate(rotation);
            Vector2 np = new Vector2(size, -size).Rotate(rotation);

            quad[0].position = nn + pos;
            quad[1].position = pn + pos;
            quad[2].position = pp + pos;
            quad[3].position = np + pos;

            vertexHelper.AddUIVertexQuad(quad);
        }
    }

    public void Update()
    {
        // Unscaled time keeps particles moving when Time.timeScale is zero. SetAllDirty then
        // forces the mesh to rebuild every frame.
        particleSys.Simulate(Time.unscaledDeltaTime, false, false);

        SetAllDirty();
    }
}
