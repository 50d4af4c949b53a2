// Stand-in for Unity's audio (AudioClip, AudioSource, Microphone): nothing is heard; sources print what
// would play, and the microphone's clip carries the level the host sets (Host.micLevel).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        bool mIsMicrophone;

        public int samples { get; private set; }
        public int channels { get; private set; }

        internal AudioClip(string name, int samples, int channels, bool isMicrophone)
        {
            this.name = name;
            this.samples = samples;
            this.channels = channels;
            mIsMicrophone = isMicrophone;
        }

        // Samples from offset on: silence, or for the microphone a tone whose peak is the host's mic level now.
        public bool GetData(float[] data, int offset)
        {
            for (int i = 0; i < data.Length; i++)
            {
                int frame = (offset + i / channels) % 100;
                data[i] = mIsMicrophone ? Host.micLevel * MathF.Cos(2 * MathF.PI * frame / 100) : 0;
            }
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (clip != null)
                Debug.Log("Play sound: " + clip.name);
        }

        public void Stop()
        {
            Debug.Log("Stop sound: " + gameObject.name);
        }
    }

    public static class Microphone
    {
        // A looping clip of lengthSec seconds fed by the host's microphone level.
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            return new AudioClip("Microphone", lengthSec * frequency, 1, true);
        }

        // Nothing is held here to release: the clip reads the host's level whenever it is read.
        public static void End(string deviceName)
        {
        }
    }
}
