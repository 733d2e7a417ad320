/*
 * Loads content packs from XML definitions into a ContentLibrary it creates and owns, and serves
 * visual definitions to painted objects. Load builds a pack's definition path, loads any linked
 * packs the definition names, then hands the XML to the reader that fills the library.
 * Subscriptions set up in the constructor let paintables request their visuals by name. Dispose
 * removes those subscriptions and disposes the library.
 */
using GalraLin;
using GalraLin.Events;
using GalraLin.Flows;
using GalraLin.XML;
using TalteroAudio.FmodEngine;
using Render.Read;
using Render.Scenes;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using VisualCore;
using VisualCore.Definitions;
using VisualCore.Events;

namespace Render
{
    public class ContentLoader : IDisposable
    {
        private IXMLLoader _loader;

        public ContentLibrary ContentLibrary { get; private set; }

        private VeltatiaXMLReader _reader = new VeltatiaXMLReader();

        /// <summary>
        /// Packs whose Load is still running; stops recursion when linked projects refer back to a
        /// pack that is mid-load, for example A links B and B links A.
        /// </summary>
        private readonly HashSet<string> _loading = new HashSet<string>();

        public ContentLoader(IXMLLoader xmlLoader)
        {
            _loader = xmlLoader;
            ContentLibrary = new ContentLibrary(xmlLoader);
            EventAggregator.Subscribe<PaintableObjectRequestsLoadEventArgs>(PaintableObjectRequestsLoad);
            EventAggregator.Subscribe<VisualDefinitionRequestedEventArgs>(VisualDefinitionRequested);
        }

        private void VisualDefinitionRequested(VisualDefinitionRequestedEventArgs e)
        {
            // Throws for a name the library does not hold.
            e.VisualDefinition = ContentLibrary.GetResource<VisualDefinition>(e.Name);
        }

        public void Load(string resourcePackName, bool loadMusic = true)
        {
            // HashSet.Add returns false when the name is already present, so this one call both
            // checks the pack and marks it as loading.
            if(ContentLibrary.IsLoaded(resourcePackName) || !_loading.Add(resourcePackName))
            {
                return;
            }

            try
            {
                if(loadMusic)
                {
                    FmodEngine.LoadBank(resourcePackName, _loader);
                }
                // For pack "Forest" in an environment named "PC" the path is
                // "Forest/Exports/PC/Forest".
                LoadResources(resourcePackName, resourcePackName + "/Exports/" + RenderUtilities.CurrentEnvironment.Name + "/" + resourcePackName);
            }
            finally
            {
                // Runs even when loading throws, so a failed pack can be requested again.
                _loading.Remove(resourcePackName);
            }
        }

        public void Unload(string resourcePackName)
        {
            FmodEngine.UnloadBank(resourcePackName);
            // Disposes the pack's dictionary; Recompile rebuilds the flat lookup without its
            // names.
            ContentLibrary.RemoveDictionary(resourcePackName);
        }

        public void Recompile()
        {
            ContentLibrary.RecompileDictionaries();
        }

        public void LoadVisualManager(PaintableBase paintableBase, string visualName)
        {
            paintableBase.LoadFromDefinition(ContentLibrary.GetResource<VisualDefinition>(visualName));
        }

        public void LoadLevelFlowEventMap(PaintableLevel level)
        {
            // Each FlowType member's name is used as a resource key, and members with no matching
            // resource are skipped.
            FlowType[] flowTypes = (FlowType[])Enum.GetValues(typeof(FlowType));
            for(int i = 0; i < flowTypes.Length; i++)
            {
                if(ContentLibrary.TryGetReource(flowTypes[i].ToString(), out FlowDefinition flowDefinition))
                {
                    level.AddFlowEvent(flowTypes[i], flowDefinition.Events);
                }
            }
        }

        #region Load Resource Base on XML Content

        private void LoadResources(string resourcePackName, string path)
        {
            string xmlPath = "Content/" + path + "/Definition.xml";
            XElement definitionElement = _loader.GetXMLAsset(xmlPath);
            // Linked packs are loaded, each with its music, before this pack's own definitions are
            // read.
            LoadDependencies(definitionElement);
            _reader.LoadVisualLibraryFromProjectXElement(resourcePackName, path, definitionElement, ContentLibrary);
        }

        private void LoadDependencies(XElement definitionElement)
        {
            XElement linkedProjects = definitionElement.Element("LinkedProjects");
            if(linkedProjects != null)
            {
                foreach(XElement project in linkedProjects.Elements())
                {
                    // Re-enters Load, where IsLoaded and the loading set keep any pack from
                    // loading twice.
                    Load(project.Value, true);
                }
            }
        }
        #endregion

        #region Event Responses

        private void PaintableObjectRequestsLoad(PaintableObjectRequestsLoadEventArgs paintableObjectRequestsLoadEventArgs)
        {
            string resourceName = paintableObjectRequestsLoadEventArgs.NameOverride;
            // A null or empty override falls back to the paintable's own name.
            if(string.IsNullOrEmpty(resourceName))
            {
                resourceName = paintableObjectRequestsLoadEventArgs.Paintable.Name;
            }
            LoadVisualManager(paintableObjectRequestsLoadEventArgs.Paintable, resourceName);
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
            // Setting ContentLibrary to null below makes a second Dispose do nothing.
            if (disposing && ContentLibrary != null)
            {
                EventAggregator.Unsubscribe<PaintableObjectRequestsLoadEventArgs>(PaintableObjectRequestsLoad);
                EventAggregator.Unsubscribe<VisualDefinitionRequestedEventArgs>(VisualDefinitionRequested);
                ContentLibrary.Dispose();
                ContentLibrary = null;
            }
        }
        #endregion
    }
}
