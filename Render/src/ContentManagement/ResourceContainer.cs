/*
 * Holds one typed resource with its name and owning dictionary, and exposes it untyped through
 * GetResource so one dictionary can store mixed types. Dispose disposes the resource if it
 * implements IDisposable, unless the resource was cleared first.
 */
using System;

namespace Render.ContentManagement
{
	public class ResourceContainer<T> : IDisposable, IResourceContainer
	{
		public T Resource { get; private set; }
		public string Name { get; private set; }
		public ContentDictionary ContentDictionary { get; private set; }

		/// <summary>
		/// Internal, so containers are created by ContentDictionary.Add rather than by outside
		/// callers.
		/// </summary>
		internal ResourceContainer(T resource, string name, ContentDictionary contentDictionary)
		{
			this.Resource = resource;
			this.Name = name;
			this.ContentDictionary = contentDictionary;
		}

		public object GetResource()
		{
			return this.Resource;
		}

		public void ClearResourceWithoutDisposingResource()
		{
			// Only the reference is dropped, so a later Dispose has nothing to dispose.
			this.Resource = default(T);
		}

		#region IDisposable implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (Resource != null)
				{
					(Resource as IDisposable)?.Dispose();
					Resource = default(T);
				}
				// Only the back-reference is cleared, and the container is not removed from the
				// dictionary.
				if (ContentDictionary != null)
				{
					ContentDictionary = null;
				}
			}
		}
		#endregion
	}
}
