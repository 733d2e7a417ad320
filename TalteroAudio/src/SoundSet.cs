/*
 * Plays a group of sound effect instances according to a SoundSetBehavior. Each instance's volume
 * is the system volume times a fixed multiplier. Singleton and SingletonRestart reuse one current
 * instance. MultipleUnique and Multiple hand out idle instances from an available list, move them
 * to an unavailable list while they play, and move them back once they stop. Dispose disposes the
 * instances in the owned list and unsubscribes from the volume settings.
 */
using GalraLin;
using Microsoft.Xna.Framework.Audio;
using System;
using System.Collections.Generic;

namespace TalteroAudio
{
    public class SoundSet : IDisposable, ISoundSet
    {
        /// <summary>
        /// Settings containing a reference to the current system-wide sound volume.
        /// </summary>
        private VolumeSettings _volumeSettings;
        /// <summary>
        /// Source effects, kept so Multiple can create new instances on demand.
        /// </summary>
        private RandomCollection<SoundEffect> _originalSounds;
        /// <summary>
        /// Every instance this set owns, including ones Play adds later; volume changes and Dispose
        /// walk this list.
        /// </summary>
        private RandomCollection<SoundEffectInstance> _soundEffectList;

        #region SoundSetBehavior-specific

        #region Singleton, SingletonRestart
        private SoundEffectInstance _singletonInstance;
        #endregion

        #region MultipleUnique, Multiple
        /// <summary>
        /// Instances not known to be playing; Play takes from here and RecycleInstances refills it.
        /// </summary>
        private RandomCollection<SoundEffectInstance> _multipleAvailableList;
        /// <summary>
        /// Instances handed out by Play, kept here until RecycleInstances sees they are no longer
        /// playing.
        /// </summary>
        private List<SoundEffectInstance> _multipleUnavailableList;
        #endregion

        #endregion

        public SoundSetBehavior Behavior { get; private set; }

        public float VolumeMultiplier { get; private set; }

        public SoundSet(IEnumerable<SoundEffect> soundEffects,
            SoundSetBehavior behavior, float volumeMultiplier, VolumeSettings volumeSettings)
        {
            _volumeSettings = volumeSettings;
            _volumeSettings.VolumeChanged += VolumeSettings_VolumeChanged;

            _originalSounds = new RandomCollection<SoundEffect>(soundEffects);
            _soundEffectList = new RandomCollection<SoundEffectInstance>();

            foreach (SoundEffect sound in soundEffects)
                _soundEffectList.Add(sound.CreateInstance());

            Behavior = behavior;
            VolumeMultiplier = volumeMultiplier;

            if (Behavior == SoundSetBehavior.Singleton
                || Behavior == SoundSetBehavior.SingletonRestart)
                _singletonInstance = _soundEffectList[0];
            else if (Behavior == SoundSetBehavior.MultipleUnique
                || Behavior == SoundSetBehavior.Multiple)
            {
                // All instances start idle, so the available list begins with every instance.
                _multipleAvailableList = new RandomCollection<SoundEffectInstance>(_soundEffectList);
                _multipleUnavailableList = new List<SoundEffectInstance>();
            }

            // Applies the current system volume now, since the event only reports later changes.
            ChangeVolume(_volumeSettings.Volume);
        }

        public void Play()
        {
            if (Behavior == SoundSetBehavior.Multiple)
            {
                // Returns finished instances to the available list before checking whether one is
                // free.
                RecycleInstances();

                if (_multipleAvailableList.Count == 0)
                {
                    // Every instance is busy, so a new one is made from a random source effect. It
                    // joins the owned list, which lets later volume changes and Dispose reach it,
                    // and it goes straight to the unavailable list because it is playing.
                    SoundEffectInstance newInstance = _originalSounds.GetRandom().CreateInstance();
                    newInstance.Volume = _volumeSettings.Volume * VolumeMultiplier;
                    _soundEffectList.Add(newInstance);
                    _multipleUnavailableList.Add(newInstance);
                    newInstance.Play();
                }
                else
                {
                    SoundEffectInstance instance = _multipleAvailableList.RemoveRandom();
                    _multipleUnavailableList.Add(instance);
                    instance.Play();
                }
            }
            else if (Behavior == SoundSetBehavior.Singleton)
            {
                // Singleton ignores requests while its current instance plays; otherwise a random
                // instance is chosen and played.
                if (_singletonInstance.State == SoundState.Playing)
                    return;

                _singletonInstance = _soundEffectList.GetRandom();
                _singletonInstance.Play();
            }
            else if (Behavior == SoundSetBehavior.SingletonRestart)
            {
                // SingletonRestart cuts off the current sound and starts a random one, which may
                // be the same instance.
                if (_singletonInstance.State == SoundState.Playing)
                    _singletonInstance.Stop();

                _singletonInstance = _soundEffectList.GetRandom();
                _singletonInstance.Play();
            }
            else if (Behavior == SoundSetBehavior.MultipleUnique)
            {
                RecycleInstances();

                // MultipleUnique never creates instances, so when all of them are playing the
                // request is dropped.
                if (_multipleAvailableList.Count > 0)
                {
                    SoundEffectInstance instance = _multipleAvailableList.RemoveRandom();
                    _multipleUnavailableList.Add(instance);
                    instance.Play();
                }
            }
        }

        private void VolumeSettings_VolumeChanged(object sender, float e)
        {
            ChangeVolume(e);
        }

        private void ChangeVolume(float masterVolume)
        {
            // A master volume of 0.8 and a multiplier of 0.5 give each instance 0.4.
            foreach (SoundEffectInstance sei in _soundEffectList)
                sei.Volume = masterVolume * VolumeMultiplier;
        }

        private void RecycleInstances()
        {
            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for (int i = _multipleUnavailableList.Count - 1; i >= 0; i--)
            {
                if (_multipleUnavailableList[i].State != SoundState.Playing)
                {
                    _multipleAvailableList.Add(_multipleUnavailableList[i]);
                    _multipleUnavailableList.RemoveAt(i);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_soundEffectList != null)
                {
                    for (int i = 0; i < _soundEffectList.Count; i++)
                        _soundEffectList[i].Dispose();

                    _soundEffectList.Clear();
                    _soundEffectList = null;
                }
                
                if (_volumeSettings != null)
                {
                    _volumeSettings.VolumeChanged -= VolumeSettings_VolumeChanged;
                    _volumeSettings = null;
                }
            }
        }
    }
}
