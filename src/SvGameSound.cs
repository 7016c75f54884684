/*
 * Wraps one sound asset and a single playback instance made from it; all controls act on that one
 * instance. The parameterless constructor leaves both null, so LoadContent must run before any
 * playback call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;


namespace DiggGame
{
    public class SvGameSound
    {
        SoundEffect soundEffect;
        SoundEffectInstance instanceSound;
        AudioEmitter emitter;
        AudioListener listener;

        public SvGameSound()
        {
        }

        public SvGameSound(SoundEffect soundEffectBase)
        {
            soundEffect = soundEffectBase;
            instanceSound = soundEffect.CreateInstance();
        }

        public void LoadContent(ContentManager content, string soundContent)
        {
            // Loading holds the screen manager's shared lock; the instance is created after the
            // lock is released.
            lock (SvScreenManager.instance.lockGDILoadContent)
            {
                soundEffect = content.Load<SoundEffect>(soundContent);
            }
            instanceSound = soundEffect.CreateInstance();
        }

        public void PlaySoundBkg()
        {
            instanceSound.IsLooped = true;
            instanceSound.Play();
        }

        public void PlaySoundBkgNotLooped()
        {
            instanceSound.IsLooped = false;
            instanceSound.Play();
        }

        public void StopSound()
        {
            try
            {
                // Stops immediately; a disposed instance is skipped and any exception is
                // swallowed.
                if (!instanceSound.IsDisposed)
                {
                    instanceSound.Stop(true);
                }
            }
            catch (Exception)
            {
            }
        }

        public void PlaySoundEffect()
        {
            instanceSound.Play();
        }

        public void PlaySoundEffect3D(Vector3 object3DPos)
        {
            // The listener stays at its default origin, so the position acts as an offset from it;
            // Apply3D runs before Play.
            emitter = new AudioEmitter();
            listener = new AudioListener();
            emitter.Position = object3DPos;
            instanceSound.Apply3D(listener, emitter);
            instanceSound.Play();
        }

        public void SetVolume(float fVolume)
        {
            // Clamps to 0..1, e.g. 1.4 becomes 1.
            instanceSound.Volume = fVolume < 0f ? 0f : (fVolume > 1f ? 1f : fVolume);
        }

        public void PauseSound()
        {
            instanceSound.Pause();
        }

        public void ResumeSound()
        {
            instanceSound.Resume();
        }

        public bool SoundPlaying()
        {
            // Paused and stopped both count as not playing.
            if (instanceSound.State == SoundState.Playing)
            {
                return true;
            }
            return false;
        }
    }
}
