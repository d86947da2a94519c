// Stand-in for Unity's ParticleSystem and Animation (plain, not Unity's code): ParticleSystem keeps its play state and start colour; nothing is simulated or animated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        bool playing;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    // src only looks it up and destroys it.
    public class Animation : Behaviour { }
}
