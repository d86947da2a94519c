// Stand-in for Unity's audio (plain, not Unity's code): AudioSource/AudioClip/AudioListener/AudioSettings as state holders; no sound.
// The DSP clock is the unscaled game clock (sound goes on when Time.timeScale is 0). A playing non-looping source stops
// by itself once clip.length seconds have passed on it (a clip of length 0, e.g. a blank placeholder loaded from
// Resources, plays until stopped). playOnAwake is kept but does not start a source (only MonoBehaviours get messages).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples;
        public int frequency = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
        public static float volume = 1f;
    }

    public static class AudioSettings
    {
        public static double dspTime { get { return Time.unscaledTime; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f;
        public bool loop, mute, playOnAwake = true, ignoreListenerVolume;

        bool playing;
        double startAt; // dsp/game time when the clip started (or is due)

        public bool isPlaying
        {
            get
            {
                if (!playing) return false;
                double now = AudioSettings.dspTime;
                if (!loop && clip != null && clip.length > 0f && now - startAt >= clip.length) { playing = false; return false; }
                return true;
            }
        }

        public float time
        {
            get
            {
                if (!playing) return 0f;
                float t = (float)(AudioSettings.dspTime - startAt);
                if (t < 0f) return 0f;
                if (clip != null && clip.length > 0f) t = loop ? t % clip.length : Mathf.Min(t, clip.length);
                return t;
            }
            set { startAt = AudioSettings.dspTime - value; }
        }

        public int timeSamples
        {
            get { return clip != null ? (int)(time * clip.frequency) : 0; }
            set { time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; }
        }

        public void Play() { PlayScheduled(AudioSettings.dspTime); }
        public void PlayScheduled(double when) { playing = true; startAt = when; }
        public void Stop() { playing = false; }
    }
}
