// Stand-in for the engine's sound (UnityEngine and UnityEngine.Audio): sound is a device, so a
// source keeps its volume and pitch and plays nothing.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
