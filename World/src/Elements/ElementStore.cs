/*
 * Supplies elements configured from markers, reusing destroyed pooled elements before creating new
 * ones through the factory.
 */
namespace World.Elements
{
    using GalraLin.Maps;
    using System;
    using System.Collections.Generic;

    public class ElementStore<T> where T : Element , IDisposable {
        private List<T> _elements = new List<T>();
        private ElementFactory _elementFactory;
        public event EventHandler<T> ElementCreated;
        public ElementStore(ElementFactory elementFactory)
        {
            _elementFactory = elementFactory;
        }

        /// <summary>
        /// Takes the first destroyed element in list order and recycles it; otherwise creates,
        /// stores and announces a new one.
        /// </summary>
        public T GetFreshElement(ElementMarker elementmarker)
        {
            T subject = null;
            for (int i = 0; i < _elements.Count; i++) 
                if (_elements[i].IsDestroyed) { 
                    subject = _elements[i];
                    subject.Recycle();
                    break;
                }

            if (subject == null) {
                subject = _elementFactory.CreateElement(elementmarker) as T;
                _elements.Add(subject);

                // Fires only for newly created elements, never for recycled ones.
                if (ElementCreated != null)
                    ElementCreated(this, subject);
            }

            // Applied to reused and new elements alike, so either one reflects the given marker.
            subject.SetFromMarker(elementmarker);

            return subject;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Drops the pool's references only; the elements themselves are not disposed here.
            if (disposing) {
                if (_elements != null) {
                    _elements.Clear();
                    _elements = null;
                }
            }
        }
    }
}
