/*
 * Holds loaded content packs and resolves resources by name for the rest of the renderer. Each
 * pack is a ContentDictionary, kept both in load order and by its name. A flat name-to-container
 * map lets a single lookup search all packs at once, and a later pack overrides an earlier one
 * that uses the same name. Subscriptions made in the constructor answer resource requests and turn
 * raised event responses into particle cues and sound playback. Dispose removes those
 * subscriptions and disposes every pack.
 */
using GalraLin;
using GalraLin.Events;
using GalraLin.Flows;
using GalraLin.Kinds;
using GalraLin.XML;
using Microsoft.Xna.Framework.Graphics;
using TalteroAudio;
using TalteroAudio.FmodEngine;
using Render.ContentManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using VisualCore;
using VisualCore.Definitions;
using VisualCore.Events;
using VisualCore.Particles;

namespace Render
{
    public class ContentLibrary : IDisposable, IContentLibrary
    {
        private IXMLLoader _xmlLoader;
        /// <summary>
        /// Packs in the order they were added; RecompileDictionaries and RemoveResource walk it
        /// from first to last.
        /// </summary>
        private List<ContentDictionary> _orderedDictionaries = new List<ContentDictionary>();
        private Dictionary<string, ContentDictionary> _contentDictionaries = 
            new Dictionary<string, ContentDictionary>();
        /// <summary>
        /// Flat lookup from resource name to container across all packs; when two packs share a
        /// name, the last write wins.
        /// </summary>
        private Dictionary<string, IResourceContainer> _resourceMap = 
            new Dictionary<string, IResourceContainer>();

        public ContentLibrary(IXMLLoader xmlLoader)
        {
            _xmlLoader = xmlLoader;
            EventAggregator.Subscribe<EventResponsesRaisedEventArgs>(EventResponseRaised);
            EventAggregator.Subscribe<ResourceRequestedEventArgs>(ResourceRequested);
        }

        private void ResourceRequested(ResourceRequestedEventArgs e)
        {
            // A name missing from the flat map yields a null Resource rather than an exception, so
            // requesters have to check it.
            if(TryGetReource(e.Name, out object resource))
            {
                e.Resource = resource;
            }
            else
            {                
                e.Resource = null;
            }
        }

        public bool IsLoaded(string dictionaryName)
        {
            return _contentDictionaries.ContainsKey(dictionaryName);
        }

        public void RecompileDictionaries()
        {
            // Rebuilt from scratch in load order, so for a name held by packs A then B the map
            // ends with B's container; RemoveDictionary and RemoveResource leave the map as it is
            // until this runs.
            _resourceMap.Clear();
            for(int i = 0; i < _orderedDictionaries.Count; i++)
            {
                foreach(IResourceContainer container in _orderedDictionaries[i].GetAll())
                {
                    _resourceMap[container.Name] = container;
                }
            }
        }

        public void AddDictionary(ContentDictionary contentDictionary)
        {
            _orderedDictionaries.Add(contentDictionary);
            // A pack name that is already present throws ArgumentException from Dictionary.Add.
            _contentDictionaries.Add(contentDictionary.Name, contentDictionary);
            // Merges straight into the flat map, overriding any earlier pack's entry of the same
            // name without a full rebuild.
            foreach(IResourceContainer container in contentDictionary.GetAll())
            {
                _resourceMap[container.Name] = container;
            }
        }

        public IEnumerable<string> GetDictionaryNames()
        {
            return _contentDictionaries.Select(n => n.Key);
        }

        public void RemoveDictionary(string name)
        {
            if(_contentDictionaries.TryGetValue(name, out ContentDictionary contentDictionary))
            {
                _orderedDictionaries.Remove(contentDictionary);
                _contentDictionaries.Remove(name);
                // The flat map still holds this pack's containers until RecompileDictionaries
                // runs.
                contentDictionary.Dispose();
            }
        }

        public IList<T> GetAll<T>(string name)
        {
            List<T> resourcesToReturn = new List<T>();
            // Collects the match from every pack, not just the overriding one, so two packs
            // holding the name give two results; the order follows the name dictionary, not load
            // order.
            foreach(var dictionary in _contentDictionaries.Values)
            {
                if(dictionary.TryGet(name, out T resource))
                {
                    resourcesToReturn.Add(resource);
                }
            }
            return resourcesToReturn;
        }

        public bool TryGetReource<T>(string name, out T resource)
        {
            _resourceMap.TryGetValue(name, out IResourceContainer container);

            // Only a missing name returns false; the cast below still throws if the stored
            // resource is not a T.
            if (container == null)
            {
                resource = default;
                return false;
            }

            resource = (T)container.GetResource();
            return true;
        }

        public T GetResource<T>(string name)
        {
            // Throws KeyNotFoundException for an unknown name; TryGetReource suits cases where
            // absence is expected.
            return (T)_resourceMap[name].GetResource();
        }

        public T GetResource<T>(string resourcePackName, string resourceName)
        {
            // Looks inside one named pack only, ignoring the override order; an unknown pack gives
            // default.
            if(_contentDictionaries.TryGetValue(resourcePackName, out ContentDictionary dictionary))
            {
                return dictionary.Get<T>(resourceName);
            }
            else
            {
                return default;
            }
        }

        public T RemoveResource<T>(string resourceName)
        {
            // Removes the resource only from the first pack in load order that holds the name as a
            // T; the flat map is not touched.
            for(int i = 0; i < _orderedDictionaries.Count; i++)
            {
                if (_orderedDictionaries[i].TryGet<T>(resourceName, out T resource))
                {
                    _orderedDictionaries[i].RemoveResource(resourceName);
                    return resource;
                }
            }
            return default;
        }

        #region Most Resources Stuff

        public Texture2D LoadTexture(string name)
        {
            // Reads Content/<name>.png through the XML loader's stream and needs
            // RenderUtilities.GraphicsDevice to be set.
            return Texture2D.FromStream(RenderUtilities.GraphicsDevice, 
                _xmlLoader.GetResourceStream("Content/" + name + ".png"));
        }

        public static FmodTune GetFModTune(MusicKind musicKind, string name)
        {
            // The tune key is the name with "Music" appended, so "Battle" becomes "BattleMusic".
            return FmodEngine.GetTune(name + "Music");
        }
        #endregion

        #region Responses Func
        public void EventResponseRaised(EventResponsesRaisedEventArgs e)
        {
            List<ParticleDefinition> particleDefinitions = new List<ParticleDefinition>();
            List<ISoundSet> soundSets = new List<ISoundSet>();
            // Every response that is not a particle is fetched as a sound set and is skipped when
            // SuppressSound is set; an unknown name throws from GetResource.
            for (int i = 0; i < e.EventResponses.Count; i++)
            {
                if (e.EventResponses[i].EventResponseKind == EventResponseKind.Particle)
                {
                    particleDefinitions.Add(GetResource<ParticleDefinition>(e.EventResponses[i].Name));
                }
                else if (!e.SuppressSound)
                {
                    soundSets.Add(GetResource<ISoundSet>(e.EventResponses[i].Name));
                }
            }
            // All particles go out in one cue, and only when at least one was found, before any
            // sound plays.
            if (particleDefinitions.Count > 0)
            {
                ParticleCuedEventArgs.Raise(e.Target, e.TargetCue, particleDefinitions, e.ParticleKiller);
            }
            for(int i = 0; i < soundSets.Count; i++)
            {
                soundSets[i].Play();
            }
        }
        #endregion

        #region Disposal

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventAggregator.Unsubscribe<EventResponsesRaisedEventArgs>(EventResponseRaised);
                EventAggregator.Unsubscribe<ResourceRequestedEventArgs>(ResourceRequested);

                // The null checks let a repeated call skip the dictionary cleanup.
                if (_contentDictionaries != null)
                {
                    foreach (ContentDictionary dictionary in _contentDictionaries.Values)
                    {
                        dictionary.Dispose();
                    }
                    _contentDictionaries.Clear();
                    _contentDictionaries = null;
                }
                if (_resourceMap != null)
                {
                    _resourceMap.Clear();
                    _resourceMap = null;
                }

            }
        }
        #endregion
    }
}
