/*
 * Holds element commanders, advances each one on every Update and disposes them all on Clear or
 * Dispose; commanders are added but never removed singly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace World.Scripting
{
    public class Director : IDisposable
    {
        private List<ElementCommander> _elementCommanders = new List<ElementCommander>();

        public Director()
        {}

        public void AddCommander(ElementCommander elementCommander)
        {
            _elementCommanders.Add(elementCommander);
        }

        public ElementCommander FindCommander(Elements.Element element)
        {
            // Returns the first commander whose Element matches with ==, or null when none does.
            return (from t in _elementCommanders where t.Element == element select t).FirstOrDefault();
        }

        public void Clear()
        {
            for (int i = 0; i < _elementCommanders.Count; i++)
            {
                // Each commander is disposed before the list is emptied so it unhooks from its
                // element's MovingFinished event.
                _elementCommanders[i].Dispose();
            }
            _elementCommanders.Clear();
        }

        public void Update(TimeSpan elapsedTime)
        {
            for (int i = 0; i < _elementCommanders.Count; i++)
            {
                _elementCommanders[i].Update(elapsedTime);
            }
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose does nothing, and since the list is then null no other member may
            // be called afterwards.
            if (disposing && _elementCommanders != null)
            {
                Clear();
                _elementCommanders = null;
            }
        }

        #endregion
    }
}
