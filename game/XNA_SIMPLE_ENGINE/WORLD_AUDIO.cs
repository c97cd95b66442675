/*
 * Wraps the XACT audio engine, its wave and sound banks and one cue per game sound; Initialize
 * loads all of them and each sound has its own Play method. An XACT cue can be played only once,
 * so each Play method takes a fresh cue from the sound bank, after stopping the old one, skipping
 * while it still plays, or letting it overlap. All positional sounds share one AudioEmitter whose
 * position each call overwrites before Apply3D, against a listener this struct never moves.
 * Because WORLD_AUDIO is a struct, a copy holds its own cue fields, so calls must go to the stored
 * instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace XNA_SIMPLE_ENGINE
{
    public struct WORLD_AUDIO
    {
        // AUDIO OBJECTS
        private AudioEngine engine;
        public SoundBank soundBank;
        public WaveBank waveBank;

        public AudioEmitter emitter;
        public AudioListener listener;

        //categories
        private AudioCategory musicCategory;
        private float musicVolume;
        public bool musicEnabled;

        //SOUND CUES
        public Cue bgMusic;
        public Cue menuMusic;

        public Cue menuHover;
        public Cue menuAccept;
        public Cue ready;

        public Cue roll;
        public Cue ballHit;
        public Cue ballsCollision;
        public Cue bumperHit;
        public Cue burningBall;
        public Cue goal;
        public Cue combo;
        public Cue blow;
        public Cue timeBeep;

        public void Initialize(string audioDir)
        {
            // The engine is created first because both banks are built on it, and Dispose releases
            // them in the reverse order.
            engine = new AudioEngine(audioDir + @"\gameAudio.xgs");
            waveBank = new WaveBank(engine, audioDir + @"\Wave Bank.xwb");
            soundBank = new SoundBank(engine, audioDir + @"\Sound Bank.xsb");

            emitter = new AudioEmitter();
            listener = new AudioListener();

            musicCategory = engine.GetCategory("Music");
            musicVolume = 1.0f;
            musicEnabled = true;

            // A cue is fetched here for every field, so the first IsPlaying or IsStopped test in
            // the methods below always has an object to query.
            bgMusic = soundBank.GetCue("bgMusic");
            menuMusic = soundBank.GetCue("MenuMusic");

            menuHover = soundBank.GetCue("menuHover");
            menuAccept = soundBank.GetCue("menuAccept");
            ready = soundBank.GetCue("ready");

            roll = soundBank.GetCue("Roll");
            ballHit = soundBank.GetCue("BallHit");
            ballsCollision = soundBank.GetCue("BallsCollision");
            bumperHit = soundBank.GetCue("BumperHit");
            burningBall = soundBank.GetCue("BurningBall");
            goal = soundBank.GetCue("Goal");
            combo = soundBank.GetCue("Combo");
            blow = soundBank.GetCue("Blow");
            timeBeep = soundBank.GetCue("TimeBeep");
        }

        public void SetMusicVolume(float volume)
        {
            musicVolume = volume;
            // The category gets the value clamped to 0..1, so 1.4 becomes 1.0, and GetMusicVolume
            // returns that clamped value, while ENGINE_GLOBALS.musicVolume receives the argument
            // as it was passed.
            musicVolume = MathHelper.Clamp(musicVolume, 0, 1);
            ENGINE_GLOBALS.musicVolume = volume;
            musicCategory.SetVolume(musicVolume);
        }

        public float GetMusicVolume()
        {
            return musicVolume;
        }

        public void PlayBgMusic()
        {
            // Stops whichever music is playing, so the game and menu tracks do not overlap when
            // switching between them.
            if (bgMusic.IsPlaying)
            {
                bgMusic.Stop(AudioStopOptions.Immediate);
            }
            if (menuMusic.IsPlaying)
            {
                menuMusic.Stop(AudioStopOptions.Immediate);
            }
            bgMusic = soundBank.GetCue("bgMusic");
            bgMusic.Play();
        }

        public void PlayMenuMusic()
        {
            if (menuMusic.IsPlaying)
            {
                menuMusic.Stop(AudioStopOptions.Immediate);
            }
            if (bgMusic.IsPlaying)
            {
                bgMusic.Stop(AudioStopOptions.Immediate);
            }
            menuMusic = soundBank.GetCue("MenuMusic");
            menuMusic.Play();
        }

        public void PlayMenuHover()
        {
            if (menuHover.IsPlaying)
            {
                menuHover.Stop(AudioStopOptions.Immediate);
            }
            menuHover = soundBank.GetCue("menuHover");
            menuHover.Play();
        }

        public void PlayMenuAccept()
        {
            if (menuAccept.IsPlaying)
            {
                menuAccept.Stop(AudioStopOptions.Immediate);
            }
            menuAccept = soundBank.GetCue("menuAccept");
            menuAccept.Play();
        }

        public void PlayReady()
        {
            if (ready.IsPlaying)
            {
                ready.Stop(AudioStopOptions.Immediate);
            }
            ready = soundBank.GetCue("ready");
            ready.Play();
        }

        public void PlayBallHit(ref Vector3 emitterPosition, float hitPower)
        {
            // While an earlier hit is still sounding, new hits are ignored instead of restarting
            // it; hitPower is capped at 100 and drives both the Volume and the Pitch cue
            // variables, so a power of 250 sounds the same as 100.
            if (!ballHit.IsPlaying)
            {
                if (hitPower > 100.0f)
                {
                    hitPower = 100.0f;
                }
                ballHit = soundBank.GetCue("BallHit");
                ballHit.SetVariable("Volume", hitPower); //set sound volume
                ballHit.SetVariable("Pitch", hitPower); //set sound pitch
                emitter.Position = emitterPosition;
                // Apply3D runs before Play so the cue starts at the emitter position just set.
                ballHit.Apply3D(listener, emitter);
                ballHit.Play(); //play sound after all the setting
            }
        }

        public void PlayBallsCollision(ref Vector3 emitterPosition)
        {
            if (!ballsCollision.IsPlaying)
            {
                ballsCollision = soundBank.GetCue("BallsCollision");
                emitter.Position = emitterPosition;
                ballsCollision.Apply3D(listener, emitter);
                ballsCollision.Play();
            }
        }

        public void PlayRoll(ref Vector3 emitterPosition, float rollSpeed)
        {
            // The rolling sound carries on across calls: a new cue is taken only after the old one
            // has ended, while its position, volume and pitch are updated on every call from
            // rollSpeed, which, unlike the hit power, is not capped.
            emitter.Position = emitterPosition;
            if (!roll.IsPlaying)
            {
                roll = soundBank.GetCue("Roll");
            }
            roll.Apply3D(listener, emitter);
            if (!roll.IsPlaying)
            {
                roll.Play(); //play sound after all the settings
            }
            roll.SetVariable("Volume", rollSpeed);
            roll.SetVariable("Pitch", rollSpeed);
        }

        public void PlayBumperHit(ref Vector3 emitterPosition, float hitPower)
        {
            if (!bumperHit.IsPlaying)
            {
                if (hitPower > 100.0f)
                {
                    hitPower = 100.0f;
                }
                bumperHit = soundBank.GetCue("BumperHit");
                bumperHit.SetVariable("Volume", hitPower); //set sound volume
                bumperHit.SetVariable("Pitch", hitPower); //set sound pitch
                emitter.Position = emitterPosition;
                bumperHit.Apply3D(listener, emitter);
                bumperHit.Play(); //play sound after all the setting
            }
        }

        public void PlayBurningBall(ref Vector3 emitterPosition)
        {
            // Restarts instead of ignoring: a burning sound that is playing is cut off, and a new
            // one starts at the new position.
            if (burningBall.IsPlaying)
            {
                burningBall.Stop(AudioStopOptions.Immediate);
            }
            burningBall = soundBank.GetCue("BurningBall");
            emitter.Position = emitterPosition;
            burningBall.Apply3D(listener, emitter);
            burningBall.Play();
        }

        public void PlayGoal(ref Vector3 emitterPosition)
        {
            // Goal cues are not stopped first, so goals close together overlap, and the field
            // keeps only the newest cue, which is the only one StopAllSounds can reach.
            goal = soundBank.GetCue("Goal");
            emitter.Position = emitterPosition;
            goal.Apply3D(listener, emitter);
            goal.Play();
        }

        public void PlayCombo()
        {
            if (combo.IsPlaying)
            {
                combo.Stop(AudioStopOptions.Immediate);
            }
            combo = soundBank.GetCue("Combo");
            combo.Play();
        }

        public void PlayBlow(ref Vector3 emitterPosition)
        {
            if (blow.IsPlaying)
            {
                blow.Stop(AudioStopOptions.Immediate);
            }
            blow = soundBank.GetCue("Blow");
            emitter.Position = emitterPosition;
            blow.Apply3D(listener, emitter);
            blow.Play();
        }

        public void PlayTimeBeep()
        {
            if (timeBeep.IsPlaying)
            {
                timeBeep.Stop(AudioStopOptions.Immediate);
            }
            timeBeep = soundBank.GetCue("TimeBeep");
            timeBeep.Play();
        }

        public void StopAllSounds()
        {
            // Stops only the eight gameplay cues; the music, the menu sounds, ready and timeBeep
            // keep playing.
            if (!roll.IsStopped)
            {
                roll.Stop(AudioStopOptions.Immediate);
            }
            if (!ballHit.IsStopped)
            {
                ballHit.Stop(AudioStopOptions.Immediate);
            }
            if (!ballsCollision.IsStopped)
            {
                ballsCollision.Stop(AudioStopOptions.Immediate);
            }
            if (!bumperHit.IsStopped)
            {
                bumperHit.Stop(AudioStopOptions.Immediate);
            }
            if (!burningBall.IsStopped)
            {
                burningBall.Stop(AudioStopOptions.Immediate);
            }
            if (!goal.IsStopped)
            {
                goal.Stop(AudioStopOptions.Immediate);
            }
            if (!combo.IsStopped)
            {
                combo.Stop(AudioStopOptions.Immediate);
            }
            if (!blow.IsStopped)
            {
                blow.Stop(AudioStopOptions.Immediate);
            }
        }

        public void Dispose()
        {
            soundBank.Dispose();
            waveBank.Dispose();
            engine.Dispose();
        }
    }
}
