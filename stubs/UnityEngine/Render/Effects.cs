// Stand-in for Unity's ParticleSystem (headless: no particles; the project only holds a reference).
namespace UnityEngine
{
    public class ParticleSystem : Component { }
}
