// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Audio: the XACT engine, banks, cues, categories, 3D emitter
// and listener): not the real framework, written for this game's calls. No sound is made: a cue is playing from Play until Stop.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored, Immediate }

    public class AudioEmitter
    {
        public Vector3 Position;
    }

    public class AudioListener
    {
        public Vector3 Position;
    }

    public struct AudioCategory
    {
        public string Name;
        public float Volume;

        public void SetVolume(float volume) { Volume = volume; }
    }

    public class AudioEngine
    {
        public string SettingsFile;

        public AudioEngine(string settingsFile) { SettingsFile = settingsFile; }

        public AudioCategory GetCategory(string name) { return new AudioCategory { Name = name, Volume = 1.0f }; }
        public void Dispose() { }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { }
        public void Dispose() { }
    }

    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename) { }

        public Cue GetCue(string name) { return new Cue(name); }
        public void Dispose() { }
    }

    public class Cue
    {
        public string Name;
        public bool IsPlaying;
        public Dictionary<string, float> Variables = new Dictionary<string, float>();

        public Cue(string name) { Name = name; }

        public bool IsStopped { get { return !IsPlaying; } }

        public void Play() { IsPlaying = true; }
        public void Stop(AudioStopOptions options) { IsPlaying = false; }
        public void SetVariable(string name, float value) { Variables[name] = value; }
        public void Apply3D(AudioListener listener, AudioEmitter emitter) { }
        public void Dispose() { }
    }
}
