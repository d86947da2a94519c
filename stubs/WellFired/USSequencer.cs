// Stand-in for the uSequencer cut-scene player (plain, not the vendor's code): while playing, RunningTime follows
// game time; at Duration the sequence stops and IsPlaying turns false. Nothing is animated.
using UnityEngine;

namespace WellFired
{
    public class USSequencer : MonoBehaviour
    {
        public float Duration = 3f;
        public float RunningTime { get; set; }
        public bool IsPlaying { get; private set; }

        public void Play() { IsPlaying = true; }

        public void Stop()
        {
            IsPlaying = false;
            RunningTime = 0f;
        }

        void Update()
        {
            if (!IsPlaying) return;
            RunningTime += Time.deltaTime;
            if (RunningTime >= Duration)
            {
                RunningTime = Duration;
                IsPlaying = false;
            }
        }
    }
}
