/*
 * Tracks game-layer paintables in two lists that hold the same objects. One list keeps insertion
 * order and drives update, tint and sound suppression. The other is re-sorted by Y position and
 * exposed read-only as Paintables. Objects arrive through Add or, while listening, through
 * object-created events that pass the filters in PaintableAdded. Adding an object or changing any
 * object's sort position only sets a dirty flag, so the caller must call CheckForSort or Sort
 * before Paintables reflects the new order. Recycle expires everything and then reactivates the
 * objects registered for recycling.
 */
using GalraLin;
using GalraLin.Events;
using Microsoft.Xna.Framework;
using Render.Actors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VisualCore;
using VisualCore.Events;
using VisualCore.Painting;

namespace Render.Scenes
{
    public class PaintableCollection : IDisposable
    {
        /// <summary>
        /// Subset of added objects that Recycle brings back; objects added with willRecycle false
        /// stay expired after a recycle.
        /// </summary>
        private List<PaintableObject> _willRecyclePaintables = new List<PaintableObject>();

        private List<PaintableObject> _unsortedPaintables = new List<PaintableObject>();

        private List<PaintableObject> _sortedPaintables = new List<PaintableObject>();

        /// <summary>
        /// Set by Add and by SortPositionChanged and cleared only by Sort, so several changes
        /// within one frame cost a single sort.
        /// </summary>
        private bool _isUnsorted;

        private bool _suppressSoundsForAll;

        public bool SuppressSoundsForAll
        {
            get
            {
                return _suppressSoundsForAll;
            }
            set
            {
                // Only a real change touches the objects, so setting the same value again does not
                // overwrite a SuppressSounds value set on an individual object.
                if (_suppressSoundsForAll != value)
                {
                    _suppressSoundsForAll = value;

                    for (int i = 0; i < _unsortedPaintables.Count; i++)
                    {
                        _unsortedPaintables[i].SuppressSounds = value;
                    }
                }
            }
        }

        /// <summary>
        /// The property has no getter; the guard keeps the handler from being subscribed twice or
        /// unsubscribed when it was never subscribed.
        /// </summary>
        private bool _isListeningForCreatedPaintables;

        public bool IsListeningForCreatedPaintables
        {
            set
            {
                if (_isListeningForCreatedPaintables != value)
                {
                    _isListeningForCreatedPaintables = value;
                    if (value)
                    {
                        EventAggregator.Subscribe<PaintableCollectionObjectCreatedEventArgs>(PaintableAdded);
                    }
                    else
                    {
                        EventAggregator.Unsubscribe<PaintableCollectionObjectCreatedEventArgs>(PaintableAdded);
                    }
                }
            }
        }

        public ReadOnlyCollection<PaintableObject> Paintables { get; private set; }

        public PaintableCollection()
        {
            Paintables = new ReadOnlyCollection<PaintableObject>(_sortedPaintables);

            // Listening starts at construction, so created events reach this collection until the
            // property is set false or the collection is disposed.
            IsListeningForCreatedPaintables = true;
        }

        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < _unsortedPaintables.Count; i++)
            {
                // Expired objects stay in the lists and are skipped here rather than removed.
                if (!_unsortedPaintables[i].IsExpired)
                {
                    _unsortedPaintables[i].Update(gameTime);
                }
            }
        }

        public void CheckForSort()
        {
            if (_isUnsorted)
            {
                Sort();
            }
        }

        public void Add(PaintableObject paintableObject, bool willRecycle = true)
        {
            // This only forces suppression on; when the flag is off, the object's own setting is
            // left as it is.
            if (SuppressSoundsForAll)
            {
                paintableObject.SuppressSounds = true;
            }

            // Position changes mark the list dirty through this handler, and Dispose removes it.
            paintableObject.SortPositionChanged += PaintableObject_SortPositionChanged;

            _sortedPaintables.Add(paintableObject);
            _unsortedPaintables.Add(paintableObject);

            if (willRecycle)
            {
                _willRecyclePaintables.Add(paintableObject);
            }

            _isUnsorted = true;
        }

        public void Recycle()
        {
            // Every object is expired first, including objects not registered for recycling, which
            // stay expired.
            for (int i = 0; i < Paintables.Count; i++)
            {
                Paintables[i].Expire();
            }

            for (int i = 0; i < _willRecyclePaintables.Count; i++)
            {
                _willRecyclePaintables[i].Recycle();
                // After the expire pass, each recyclable object goes through Recycle, Initialize
                // and Activate in that order.
                _willRecyclePaintables[i].Initialize();
                _willRecyclePaintables[i].Activate();
            }

            Sort();
        }

        public void Sort()
        {
            _sortedPaintables.Sort(PaintableYPositionComparer.Instance);
            _isUnsorted = false;
        }

        public void ExpireAll(IList<string> namesToPreserve, IList<GameObjectKind> kindsToPreserve)
        {
            for (int i = 0; i < _sortedPaintables.Count; i++)
            {
                bool preserve = false;

                // Look for match on given name
                for (int j = 0; j < namesToPreserve.Count; j++)
                {
                    // This is a substring match, so an entry "Tree" also keeps "PineTree"; an
                    // empty names list preserves nothing by name.
                    if (_sortedPaintables[i].Name.Contains(namesToPreserve[j]))
                    {
                        preserve = true;
                        break;
                    }
                }

                // Kind matching applies only to Actor instances and uses the category of the
                // actor's Element.
                if (!preserve && _sortedPaintables[i] is Actor)
                {
                    Actor actor = _sortedPaintables[i] as Actor;
                    if (kindsToPreserve.Contains(actor.Element.Category))
                    {
                        preserve = true;
                    }
                }

                if (!preserve)
                {
                    _sortedPaintables[i].Expire();
                }
            }
        }

        public T Find<T>()
        {
            // Returns the first match in sorted order, or default(T), which is null for reference
            // types, when there is none.
            return Paintables.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<T> FindAll<T>()
        {
            return Paintables.OfType<T>();
        }

        public void TintAll(Color color)
        {
            for (int i = 0; i < _unsortedPaintables.Count; i++)
            {
                _unsortedPaintables[i].Tint = color;
            }
        }

        private void PaintableAdded(PaintableCollectionObjectCreatedEventArgs paintableObjectAddedEventArgs)
        {
            // Only newly created, game-layer, non-tile PaintableObject instances are added, and
            // the event's RecycleOnLevelRestart becomes willRecycle.
            if (paintableObjectAddedEventArgs.AlreadyCreated)
            {
                return;
            }

            if (paintableObjectAddedEventArgs.Paintable.VisualLayer != VisualLayer.Game)
            {
                return;
            }

            if (paintableObjectAddedEventArgs.Paintable is PaintableTile ||
                !(paintableObjectAddedEventArgs.Paintable is PaintableObject))
            {
                return;
            }

            Add(paintableObjectAddedEventArgs.Paintable as PaintableObject, paintableObjectAddedEventArgs.RecycleOnLevelRestart);
        }

        private void PaintableObject_SortPositionChanged(object sender, EventArgs e)
        {
            _isUnsorted = true;
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Listening is turned off only when the sorted list is still present, and both list fields
        /// are set to null, so a second Dispose does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_sortedPaintables != null)
                {
                    foreach (var paintable in _sortedPaintables)
                    {
                        paintable.SortPositionChanged -= PaintableObject_SortPositionChanged;
                        paintable.Dispose();
                    }

                    _unsortedPaintables.Clear();
                    _sortedPaintables.Clear();
                    _sortedPaintables = null;

                    IsListeningForCreatedPaintables = false;
                }

                if (_willRecyclePaintables != null)
                {
                    _willRecyclePaintables.Clear();
                    _willRecyclePaintables = null;
                }
            }
        }
        #endregion
    }
}
