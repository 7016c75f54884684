/*
 * Keeps a static registry of named sounds, each a loaded SoundEffect paired with a base volume,
 * and plays them by name. LoadContent must run first because it creates the registry. Each
 * one-shot effect gets a new SvGameSound, tracked in soundPlayList so that Update can drop
 * finished ones and ClearAllSounds can stop them. Background music is held separately in
 * soundBackground and stays out of that list. The effective volume is the caller's factor times
 * the registered base volume.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
#endregion

namespace DiggGame
{
    public class SvSoundPlayList
    {
        /// <summary>
        /// Pairs a loaded effect with the base volume applied on every play.
        /// </summary>
        private struct SoundListData
        {
            public SoundEffect soundEffect;
            public float fVolume;

            public SoundListData(SoundEffect soundeffect, float fvolume)
            {
                soundEffect = soundeffect;
                fVolume = fvolume;
            }
        }

        private static Dictionary<string, SoundListData> soundList;
        private static List<SvGameSound> soundPlayList = new List<SvGameSound>();
        public static SvGameSound soundBackground;

        private static void AddSoundToList(ContentManager content, string soundName, string strContentName)
        {
            AddSoundToList(content, soundName, strContentName, 1.0f);
        }

        private static void AddSoundToList(ContentManager content, string soundName, string strContentName, float fVolume)
        {
            lock (SvScreenManager.instance.lockGDILoadContent)
            {
                SoundListData soundListData = new SoundListData(
                    content.Load<SoundEffect>(strContentName), fVolume);

                // Indexer assignment, so registering a name twice replaces the earlier entry.
                soundList[soundName] = soundListData;
                soundList[soundName].soundEffect.Name = soundName;
            }
        }

        public static void LoadContent(ContentManager content)
        {
            soundList = new Dictionary<string, SoundListData>();

            // Several names share one asset with different base volumes, e.g. Sound/button as
            // menu_select at 0.7 and button_select at 0.3.
            AddSoundToList(content, "title_bkg", @"Sound/fenrabex_intro_sound", 1.0f);
            AddSoundToList(content, "menu_bkg", @"Sound/bg", 1.0f);
            AddSoundToList(content, "menu_focus", @"Sound/button", 1.0f);
            AddSoundToList(content, "menu_select", @"Sound/button", 0.7f);
            AddSoundToList(content, "button_select", @"Sound/button", 0.3f);
            AddSoundToList(content, "music", @"Sound/bird", 1.0f);
            AddSoundToList(content, "Axe_Hit_Sound", @"Sound/hit", 1.0f);
            AddSoundToList(content, "laserSound", @"Sound/laser", 1.0f);
            AddSoundToList(content, "cash", @"Sound/cash", 1.0f);
            AddSoundToList(content, "click", @"Sound/button", 1.0f);
            AddSoundToList(content, "newStoneSound", @"Sound/special2", 1.0f);
        }

        public static void ClearAllSounds()
        {
            // Stops and forgets tracked effects only; soundBackground keeps playing.
            foreach (SvGameSound sound in soundPlayList)
                sound.StopSound();
            soundPlayList.Clear();
        }

        public static void PlaySoundEffektPlayList(string soundName)
        {
            PlaySoundEffektPlayList(soundName, 1.0f, 0.0f);
        }

        public static void PlaySoundEffektPlayList(string soundName, float fVolume)
        {
            PlaySoundEffektPlayList(soundName, fVolume, 0.0f);
        }

        public static void PlaySoundEffektPlayList(string soundName, float fVolume, float Xpos)
        {
            // This check sits outside the try, so it throws if LoadContent has not run; unknown
            // names are silently ignored.
            if (soundList.ContainsKey(soundName))
            {
                try
                {
                    SvGameSound svGameSound = new SvGameSound(soundList[soundName].soundEffect);
                    // An Xpos of exactly 0 means plain playback; any other value places the sound
                    // on the X axis relative to a listener at the origin.
                    if (Xpos != 0.0f)
                    {
                        Vector3 emitter = new Vector3(Xpos, 0.0f, 0.0f);
                        svGameSound.PlaySoundEffect3D(emitter);
                    }
                    else
                    {
                        svGameSound.PlaySoundEffect();
                    }
                    // Volume is set after Play starts. For example, menu_select (0.7) at fVolume
                    // 0.5 plays at 0.35, and products above 1 are clamped by SetVolume.
                    svGameSound.SetVolume(fVolume * soundList[soundName].fVolume);
                    soundPlayList.Add(svGameSound);
                }
                catch (Exception)
                {
                }
            }
        }
        public static void PlaySoundBackground(string soundName)
        {
            PlaySoundBackground(soundName, 1.0f);
        }

        public static void PlaySoundBackground(string soundName, float fVolume)
        {
            if (soundList.ContainsKey(soundName))
            {
                try
                {
                    // Assigning a new instance drops the reference to any earlier background sound
                    // without stopping it.
                    soundBackground = new SvGameSound(soundList[soundName].soundEffect);
                    soundBackground.PlaySoundBkg();
                    soundBackground.SetVolume(fVolume * soundList[soundName].fVolume);
                }
                catch (Exception)
                {
                }
            }
        }

        public static void PlaySoundBackgroundNotLooped(string soundName)
        {
            PlaySoundBackgroundNotLooped(soundName, 1.0f);
        }

        public static void PlaySoundBackgroundNotLooped(string soundName, float fVolume)
        {
            if (soundList.ContainsKey(soundName))
            {
                try
                {
                    soundBackground = new SvGameSound(soundList[soundName].soundEffect);
                    soundBackground.PlaySoundBkgNotLooped();
                    soundBackground.SetVolume(fVolume * soundList[soundName].fVolume);
                }
                catch (Exception)
                {
                }
            }
        }
        public static void Update(GameTime gameTime)
        {
            // Finished sounds are gathered first and removed afterwards, because removing from a
            // List during its foreach throws.
            List<SvGameSound> removeSoundList = new List<SvGameSound>();

            foreach (SvGameSound sound in soundPlayList)
            {
                // Paused sounds also count as not playing, so they are removed from tracking too.
                if (!sound.SoundPlaying())
                {
                    removeSoundList.Add(sound);
                }
            }

            foreach (SvGameSound sound in removeSoundList)
            {
                soundPlayList.Remove(sound);
            }
        }
    }
}
