// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Audio: the XACT engine, banks, cues, categories, 3D emitter
// and listener): not the real framework, written for this game's calls. No sound is made: a cue is playing from Play until Stop.
namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { Immediate }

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
        public void SetVolume(float volume) { }
    }

    public class AudioEngine
    {
        public AudioEngine(string settingsFile) { }

        public AudioCategory GetCategory(string name) { return new AudioCategory(); }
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

        public Cue GetCue(string name) { return new Cue(); }
        public void Dispose() { }
    }

    public class Cue
    {
        public bool IsPlaying;

        public bool IsStopped { get { return !IsPlaying; } }

        public void Play() { IsPlaying = true; }
        public void Stop(AudioStopOptions options) { IsPlaying = false; }
        public void SetVariable(string name, float value) { }
        public void Apply3D(AudioListener listener, AudioEmitter emitter) { }
    }
}
