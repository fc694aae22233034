// Stand-in for the Unity engine's audio (AudioClip, AudioSource): clips are named lengths, and a
// playing source's time runs with the frames and stops at the clip's end. No sound is made.
namespace UnityEngine {
    public class AudioClip : Object {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour {
        AudioClip current;
        public float time;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        /// <summary>Setting the clip rewinds it.</summary>
        public AudioClip clip { get => current; set { current = value; time = 0; } }

        public void Play() => isPlaying = clip != null;
        public void Pause() => isPlaying = false;

        public void Stop() {
            isPlaying = false;
            time = 0;
        }

        internal void Advance(float dt) {
            if (isPlaying && (time += dt) >= clip.length)
                Stop();
        }
    }
}
