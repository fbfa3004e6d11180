// Part of the stand-in for XACT audio in XNA 3.1. No sound is made and no audio file is read.
// Cues keep their state (playing, stopped, variables); Play and Stop print
// `frame N: sound NAME play` and `frame N: sound NAME stop`.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions
    {
        AsAuthored
    }

    public struct AudioCategory
    {
        private float volume;

        public void SetVolume(float volume)
        {
            this.volume = volume;
        }
    }

    public class AudioEngine
    {
        public AudioEngine(string settingsFile)
        {
        }

        public AudioCategory GetCategory(string name)
        {
            return new AudioCategory();
        }

        public void Update()
        {
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }

        public WaveBank(AudioEngine audioEngine, string streamingWaveBankFilename, int offset, short packetsize)
        {
        }
    }

    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
        }

        public Cue GetCue(string name)
        {
            return new Cue(name);
        }
    }

    public class AudioListener
    {
        public Vector3 Forward { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Up { get; set; }
    }

    public class AudioEmitter
    {
        public Vector3 Forward { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
    }

    /// <summary>
    /// A cue plays until stopped (no sound ever ends by itself); Stop takes effect at once, so a
    /// cue is never seen stopping.
    /// </summary>
    public class Cue
    {
        private readonly string name;
        private readonly Dictionary<string, float> variables = new Dictionary<string, float>();

        internal Cue(string name)
        {
            this.name = name;
        }

        public bool IsPlaying { get; private set; }
        public bool IsStopped { get; private set; }

        public bool IsStopping
        {
            get { return false; }
        }

        public void Play()
        {
            IsPlaying = true;
            FrameLog.Write("sound " + name + " play");
        }

        public void Stop(AudioStopOptions options)
        {
            IsPlaying = false;
            IsStopped = true;
            FrameLog.Write("sound " + name + " stop");
        }

        public void SetVariable(string name, float value)
        {
            variables[name] = value;
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
        }
    }
}
