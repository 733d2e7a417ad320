/*
 * Builds one resource pack's content from a project XML tree. It first reads sprite sheets and
 * their frame rectangles into a table of frame sources keyed by ID. It then turns each game object
 * category into sounds, flows, particle definitions or visual definitions, which reference those
 * frames by ID. Next it reads world settings (colors, tile publishers, events), and a second pass
 * over the game objects attaches event responses to definitions already stored by name. Everything
 * goes into a fresh ContentDictionary named after the pack, which is handed to the library only at
 * the end, so the frame table must exist before game objects are read and definitions before the
 * event pass.
 */
using GalraLin;
using GalraLin.Kinds;
using GalraLin.XML;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalteroAudio.FmodEngine;
using Render.ContentManagement;
using Render.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using VisualCore.Animation;
using VisualCore.Definitions;
using VisualCore.Events;
using VisualCore.Particles;
using VisualCore.Random;

namespace Render.Read
{
    /// <summary>
    /// Keeps no fields; each load builds its own dictionary and frame table, so separate calls
    /// share only the ContentLibrary passed in.
    /// </summary>
    public class VeltatiaXMLReader
    {
        #region Methods

        /// <summary>
        /// The document must have Frames and GameObjects children: if either is missing, the first
        /// two loaders throw NullReferenceException, although the later event pass itself tolerates
        /// a missing GameObjects.
        /// </summary>
        public void LoadVisualLibraryFromProjectXElement(
            string resourecePackName,
            string path,
            XElement document,
            ContentLibrary library)
        {
            // The pack name becomes the dictionary name, which LoadMusic matches substrings
            // against.
            var contentDictionary = new ContentDictionary(resourecePackName);

            LoadMusic(contentDictionary);

            // path is the folder prefix for texture asset names; the returned ID-to-frame table is
            // used only during this load and is not stored.
            var animationFrameSources = LoadContentLibraryFromProjectXElement(contentDictionary, path, document, library);

            LoadVisualLibraryWithGameStuff(contentDictionary, document, animationFrameSources, library);

            library.TryGetReource("WorldSettings", out WorldDefinition _);
            LoadWorldDefinition(contentDictionary, document);

            LoadVisualLibraryWithEvents(contentDictionary, document);

            // Runs last, so an exception in any earlier step means AddDictionary is never called
            // for this pack.
            library.AddDictionary(contentDictionary);
        }

        /// <summary>
        /// Picks tunes by substrings of the pack name. Menu, UI and Intro are exclusive, and the
        /// first match wins. For example, a name containing both "Menu" and "UI" gets only the Menu
        /// tune. A Level tune is always tried as well, so a pack can hold two tunes.
        /// </summary>
        private void LoadMusic(ContentDictionary contentDictionary)
        {
            FmodTune fmodTune = null;
            // string.Contains(string) is ordinal and case-sensitive, so a pack named "mainmenu"
            // would not match "Menu".
            if (contentDictionary.Name.Contains("Menu"))
            {
                // Menu and Level tunes are keyed by the pack name. UI and Intro tunes are keyed
                // by the kind name, so they are shared across packs.
                fmodTune = ContentLibrary.GetFModTune(MusicKind.Menu, contentDictionary.Name);
                if (fmodTune != null)
                {
                    contentDictionary.Add(fmodTune, MusicKind.Menu.ToString());
                }
            }
            else if (contentDictionary.Name.Contains("UI"))
            {
                fmodTune = ContentLibrary.GetFModTune(MusicKind.Menu, MusicKind.Menu.ToString());
                if (fmodTune != null)
                {
                    contentDictionary.Add(fmodTune, MusicKind.Menu.ToString());
                }
            }
            else if (contentDictionary.Name.Contains("Intro"))
            {
                fmodTune = ContentLibrary.GetFModTune(MusicKind.Intro, MusicKind.Intro.ToString());
                if (fmodTune != null)
                {
                    contentDictionary.Add(fmodTune, MusicKind.Intro.ToString());
                }
            }

            // fmodTune is reused here; any tune found above is already in the dictionary, so
            // overwriting the variable loses nothing.
            fmodTune = ContentLibrary.GetFModTune(MusicKind.Level, contentDictionary.Name);
            if (fmodTune != null)
            {
                contentDictionary.Add(fmodTune, MusicKind.Level.ToString());
            }
        }

        private void LoadWorldDefinition(
            ContentDictionary contentDictionary,
            XElement definitions)
        {
            // Without a WorldSettings element no WorldDefinition is added and no world events are
            // read.
            var worldElement = definitions.Element("WorldSettings");
            if (worldElement != null)
            {
                var background = Color.Black;
                var backgroundElement = worldElement.Element("BackgroundColor");
                if (backgroundElement != null)
                {
                    var colorString = backgroundElement.Value;
                    if (!string.IsNullOrEmpty(colorString))
                    {
                        // The text is read as RRGGBB hex pairs with alpha left at 255, e.g.
                        // "FF8000" gives (255, 128, 0). Characters past six are ignored, fewer
                        // than six throw ArgumentOutOfRangeException, and non-hex characters throw
                        // FormatException.
                        background = new Color(
                            int.Parse(colorString.Substring(0, 2), NumberStyles.HexNumber),
                            int.Parse(colorString.Substring(2, 2), NumberStyles.HexNumber),
                            int.Parse(colorString.Substring(4, 2), NumberStyles.HexNumber));
                    }
                }

                // Parsed the same way as the background, defaulting to white when the element or
                // its text is missing.
                var light = Color.White;
                var lightElement = worldElement.Element("LightingColor");
                if (lightElement != null)
                {
                    var colorString = lightElement.Value;
                    if (!string.IsNullOrEmpty(colorString))
                    {
                        light = new Color(
                            int.Parse(colorString.Substring(0, 2), NumberStyles.HexNumber),
                            int.Parse(colorString.Substring(2, 2), NumberStyles.HexNumber),
                            int.Parse(colorString.Substring(4, 2), NumberStyles.HexNumber));
                    }
                }

                // May be null, in which case GetTilePublishers returns an empty list.
                var publishersElement = worldElement.Element("Publishers");

                var worldDefinition = new WorldDefinition(
                    background,
                    light,
                    GetTilePublishers(publishersElement));

                // Stored under the fixed key "WorldSettings"; world events are read into
                // worldDefinition.Events only after this Add.
                contentDictionary.Add(worldDefinition, "WorldSettings");

                var eventsElement = worldElement.Element("Events");

                AddEvents(worldDefinition.Events, eventsElement);
            }
        }

        private Dictionary<int, AnimationFrameSource> LoadContentLibraryFromProjectXElement(
            ContentDictionary contentDictionary,
            string path,
            XElement definitions,
            ContentLibrary library)
        {
            var animationFrameSources = new Dictionary<int, AnimationFrameSource>();

            // Each child of Frames names a sprite sheet, and that element name is appended to
            // path, e.g. path "Packs/Forest" and element "Trees" give "Packs/Forest/Trees".
            foreach (var spriteSheetElement in definitions.Element("Frames").Elements())
            {
                var spriteSheet = spriteSheetElement.Name.ToString();
                var imagePath = path + "/" + spriteSheet;
                var texture = library.LoadTexture(imagePath);
                contentDictionary.Add(texture, imagePath);

                // Each child of a sheet is one frame region given by X, Y, Width and Height, plus
                // an ID.
                foreach (var frameSourceElement in spriteSheetElement.Elements())
                {
                    var sourceRectangle = new Rectangle
                    {
                        X = frameSourceElement.ReadAttribute<int>("X"),
                        Y = frameSourceElement.ReadAttribute<int>("Y"),
                        Width = frameSourceElement.ReadAttribute<int>("Width"),
                        Height = frameSourceElement.ReadAttribute<int>("Height"),
                    };

                    var animationFrameSource = new AnimationFrameSource(texture, sourceRectangle);
                    // IDs share one table across all sheets, so Dictionary.Add throws
                    // ArgumentException on a repeated ID; a missing ID attribute throws
                    // NullReferenceException.
                    animationFrameSources.Add(int.Parse(frameSourceElement.Attribute("ID").Value, CultureInfo.InvariantCulture), animationFrameSource);
                }
            }

            return animationFrameSources;
        }

        private void LoadVisualLibraryWithGameStuff(
            ContentDictionary contentDictionary,
            XElement definitions,
            Dictionary<int, AnimationFrameSource> animationFrameSources,
            ContentLibrary library)
        {
            var gameObjects = definitions.Element("GameObjects");

            // Categories are visited in enum order rather than document order; the element names
            // must match the enum names exactly, and absent categories are skipped.
            foreach (GameObjectCategory category in Enum.GetValues(typeof(GameObjectCategory)))
            {
                var categoryElement = gameObjects.Element(category.ToString());
                if (categoryElement == null)
                {
                    continue;
                }

                foreach (var element in categoryElement.Elements())
                {
                    // Read before the Music check, so Music children also need a Name attribute or
                    // this throws.
                    var name = element.Attribute("Name").Value;
                    if (category == GameObjectCategory.Music)
                    {
                        continue;
                    }

                    if (category == GameObjectCategory.Sounds)
                    {
                        // The FMOD event description is looked up by Name at load time and built
                        // with the global SFX volume settings.
                        var fmodSoundSet = new FmodSoundSet(FmodEngine.GetEventDescription(name), 1, GameSettings.Instance.SFXVolumeSettings);
                        contentDictionary.Add(fmodSoundSet, name);
                        continue;
                    }

                    if (category == GameObjectCategory.Flows)
                    {
                        var animationBehavior = element.ReadAttribute<AnimationBehavior>("AnimationBehavior");
                        // DurationPerFrame is in milliseconds, e.g. 120 gives a TimeSpan of 0.12
                        // seconds.
                        var duration = new TimeSpan(0, 0, 0, 0, element.ReadAttribute<int>("DurationPerFrame"));

                        // A flow wraps the single frame source picked by its ID; an ID not read
                        // from Frames throws KeyNotFoundException.
                        var flow = new FlowDefinition(
                            new FlowAnimationFrameSource(
                                animationFrameSources[int.Parse(element.Attribute("ID").Value, CultureInfo.InvariantCulture)],
                                animationBehavior,
                                duration));
                        contentDictionary.Add(flow, name);
                        continue;
                    }

                    // All remaining categories take this path: first collect animations, then
                    // build either a particle or a plain visual definition.
                    var animationDefinitions = new List<AnimationDefinition>();
                    var animationsElement = element.Element("Animations");
                    if (animationsElement != null)
                    {
                        foreach (var animationElement in animationsElement.Elements())
                        {
                            animationDefinitions.Add(
                                AnimationDefinitionFromXElement(animationElement, animationFrameSources));
                        }
                    }

                    var sortLayer = element.ReadAttribute<SortLayer>("SortLayer");

                    if (category == GameObjectCategory.Particles)
                    {
                        // Kind must match a ParticleKind member name exactly; this Enum.Parse
                        // overload is case-sensitive and throws on an unknown value.
                        var particalDefinition = new ParticleDefinition(
                            (ParticleKind)Enum.Parse(typeof(ParticleKind), element.Attribute("Kind").Value),
                            animationDefinitions,
                            sortLayer);

                        particalDefinition.Name = name;

                        // Properties may be absent, in which case ApplyProperties returns without
                        // changing the definition.
                        XMLToParticleDefinition.ApplyProperties(element.Element("Properties"), particalDefinition);

                        var gameEventToGameActionsElement = element.Element("GameEventToGameActions");

                        if (gameEventToGameActionsElement != null)
                        {
                            foreach (var gameEventToGameActionElement in gameEventToGameActionsElement.Elements())
                            {
                                // Each entry maps one event, qualified by its source, to one
                                // action.
                                particalDefinition.GameEventToGameActionMap.AddEvent(
                                    new SourcedGameEvent(
                                        gameEventToGameActionElement.ReadAttribute<GameEvent>("GameEvent"),
                                        gameEventToGameActionElement.ReadAttribute<GameEventSource>("GameEventSource")),
                                    gameEventToGameActionElement.ReadAttribute<GameAction>("GameAction"));
                            }
                        }

                        contentDictionary.Add(particalDefinition, name);
                    }
                    else
                    {
                        var visual = new VisualDefinition(
                            animationDefinitions,
                            sortLayer);

                        contentDictionary.Add(visual, name);
                    }
                }
            }
        }

        /// <summary>
        /// Second pass over the same GameObjects tree, run after every definition has been added,
        /// so lookups by Name can find them.
        /// </summary>
        private void LoadVisualLibraryWithEvents(
            ContentDictionary contentDictionary,
            XElement definitions)
        {
            var gameObjects = definitions.Element("GameObjects");
            if (gameObjects == null)
            {
                return;
            }

            foreach (GameObjectCategory category in Enum.GetValues(typeof(GameObjectCategory)))
            {
                var categoryElement = gameObjects.Element(category.ToString());
                if (categoryElement == null)
                {
                    continue;
                }

                foreach (var element in categoryElement.Elements())
                {
                    var name = element.Attribute("Name").Value;

                    // Only names that resolve to an EventfulDefinition receive events; any other
                    // name is skipped.
                    if (!contentDictionary.TryGet(name, out EventfulDefinition eventfulDefinition))
                    {
                        continue;
                    }

                    var eventsElement = element.Element("Events");
                    // A missing Events element is allowed; AddEvents returns at once for null.
                    AddEvents(eventfulDefinition.Events, eventsElement);
                }
            }
        }

        /// <summary>
        /// Turns each child of the Publishers element into one TileEventPublisher, in document
        /// order.
        /// </summary>
        private List<TileEventPublisher> GetTilePublishers(
            XElement publishersElement)
        {
            var tilePublishers = new List<TileEventPublisher>();
            if (publishersElement == null)
            {
                return tilePublishers;
            }

            foreach (var publisherElement in publishersElement.Elements())
            {
                var gameEvent = publisherElement.ReadAttribute<GameEvent>("GameEvent");
                var direction = publisherElement.ReadAttribute<Direction>("Direction");
                var oddity = publisherElement.ReadAttribute<Oddity>("Oddity");
                var areaOfEffect = publisherElement.ReadAttribute<AreaOfEffect>("AreaOfEffect");
                var flowType = publisherElement.ReadAttribute<GalraLin.Flows.FlowType>("FlowType");
                // A fresh RandomTimeSpan takes its bounds from the Frequency child of this
                // publisher.
                var frequency = new RandomTimeSpan();
                frequency.BoundsFromXElement(publisherElement.Element("Frequency"));
                var publisher = new TileEventPublisher(gameEvent, direction, oddity, areaOfEffect, frequency);

                tilePublishers.Add(publisher);
            }

            return tilePublishers;
        }

        /// <summary>
        /// Each child of eventsElement becomes one list: a cue built from its event and direction,
        /// followed by its responses in document order, and the list is then added to the map.
        /// </summary>
        private void AddEvents(EventResponseMap eventResponseMap, XElement eventsElement)
        {
            if (eventsElement == null)
            {
                return;
            }

            foreach (var eventResponseElement in eventsElement.Elements())
            {
                var eventName = eventResponseElement.ReadAttribute<GameEvent>("EventName");
                var direction = eventResponseElement.ReadAttribute<Direction>("Direction");

                var eventResponseList = new EventResponseList(
                    new Cue(
                        eventName,
                        direction)
                );
                // EventResponses is required for every event; if it is missing, the loop below
                // throws NullReferenceException.
                var responsesElement = eventResponseElement.Element("EventResponses");

                foreach (var responseElement in responsesElement.Elements())
                {
                    var displayName = responseElement.Attribute("Name").Value;
                    var responseKind = responseElement.ReadAttribute<EventResponseKind>("EventResponseKind");

                    eventResponseList.Add(
                        new EventResponse(
                            displayName,
                            responseKind));
                }

                eventResponseMap.Add(eventResponseList);
            }
        }

        /// <summary>
        /// Reads one animation's cue, playback behavior and undo behavior from attributes, then
        /// reads each direct child as one frame, in order.
        /// </summary>
        private AnimationDefinition AnimationDefinitionFromXElement(
            XElement animationElement,
            Dictionary<int, AnimationFrameSource> animationFrameSources)
        {
            var eventName = animationElement.ReadAttribute<GameEvent>("GameEvent");
            var direction = animationElement.ReadAttribute<Direction>("Direction");
            var eventCue = new Cue(eventName, direction);
            var behavior = animationElement.ReadAttribute<AnimationBehavior>("Behavior");
            var animationUndoState = animationElement.ReadAttribute<AnimationUndoStateBehavior>("AnimationUndoStateBehavior");

            var animationFrames = new List<AnimationFrame>();
            // Every direct child is taken as a frame and must carry an ID that exists in the frame
            // table.
            foreach (var animationFrameSourceElement in animationElement.Elements())
            {
                var animationFrameSouce = animationFrameSources[int.Parse(
                    animationFrameSourceElement.Attribute("ID").Value,
                    CultureInfo.InvariantCulture)];
                // Duration is in milliseconds, e.g. 80 gives an 80 ms frame.
                var duration = animationFrameSourceElement.ReadAttribute<int>("Duration");
                var animationFrame = new AnimationFrame(animationFrameSouce, TimeSpan.FromMilliseconds(duration));
                animationFrame.XOffSet = animationFrameSourceElement.ReadAttribute<int>("XOffSet");
                animationFrame.YOffSet = animationFrameSourceElement.ReadAttribute<int>("YOffSet");
                animationFrame.ZOffSet = animationFrameSourceElement.ReadAttribute<int>("ZOffSet");

                var flipHorizontal = animationFrameSourceElement.ReadAttribute<bool>("IsFlippedHorizontally");
                var flipVertical = animationFrameSourceElement.ReadAttribute<bool>("IsFlippedVertically");
                // The flags combine, e.g. both attributes true give FlipHorizontally |
                // FlipVertically.
                var spriteEffects = SpriteEffects.None;

                if (flipHorizontal)
                {
                    spriteEffects |= SpriteEffects.FlipHorizontally;
                }

                if (flipVertical)
                {
                    spriteEffects |= SpriteEffects.FlipVertically;
                }

                animationFrame.SpriteEffects = spriteEffects;

                var evenResponsesElement = animationFrameSourceElement.Element("EventResponses");

                if (evenResponsesElement != null)
                {
                    foreach (var evenResponseElement in evenResponsesElement.Elements())
                    {
                        var displayNameAttribute = evenResponseElement.Attribute("Name");
                        var responseTypeAttribute = evenResponseElement.ReadAttribute<EventResponseKind>("EventResponseKind");
                        // A response without a Name is dropped, though its kind has already been
                        // read.
                        if (displayNameAttribute != null)
                        {
                            animationFrame.AddEventResponse(new EventResponse(
                                displayNameAttribute.Value,
                                responseTypeAttribute));
                        }
                    }
                }

                animationFrames.Add(animationFrame);
            }

            // direction is passed both inside the cue and as its own argument.
            return new AnimationDefinition(eventCue, direction, behavior, animationUndoState, animationFrames)
            {
                IsRandomStart = animationElement.ReadAttribute<bool>("IsRandomStart"),
            };
        }

        #endregion Methods
    }
}
