/*
 * Stores named resources of mixed types, each wrapped in a ResourceContainer that points back to
 * this dictionary. Add rejects duplicate names. TryGet reports failure for a missing name or a
 * type mismatch, while Get throws in those cases. RemoveResource detaches a resource without
 * disposing it. Dispose disposes every remaining container, and with it each disposable resource.
 */
using System;
using System.Collections.Generic;

namespace Render.ContentManagement
{
	public class ContentDictionary : IDisposable
	{
		public string Name { get; private set; }
		private Dictionary<string, IResourceContainer> _resources = new Dictionary<string, IResourceContainer>();

		public ContentDictionary(string name)
		{
			this.Name = name;
		}

		public void Add<T>(T resource, string name)
		{
			// Duplicates throw instead of overwriting, so an existing container is never orphaned
			// undisposed.
			if (_resources.ContainsKey(name))
			{
				throw new ArgumentException("This already exists");
			}
			var resourceContainer = new ResourceContainer<T>(resource, name, this);
			_resources.Add(name, resourceContainer);
		}

		public void RemoveResource(string name)
		{
			IResourceContainer resourceContainer;
			if (_resources.TryGetValue(name, out resourceContainer))
			{
				// Clearing first means the container's Dispose finds no resource, so the caller
				// keeps ownership of the removed resource.
				resourceContainer.ClearResourceWithoutDisposingResource();
				resourceContainer.Dispose();
				_resources.Remove(name);
			}
		}

		public bool TryGet<T>(string name, out T resource)
		{
			IResourceContainer resourceContainer = null;
			_resources.TryGetValue(name, out resourceContainer);
			if (resourceContainer == null)
			{
				resource = default(T);
				return false;
			}
			var obj = resourceContainer.GetResource();
			// A stored null also fails this test, so it reads the same as a missing name.
			if (!(obj is T))
			{
				resource = default(T);
				return false;
			}
			resource = (T)obj;
			return true;
		}

		public T Get<T>(string name)
		{
			// A missing name throws KeyNotFoundException, and a wrong type throws
			// InvalidCastException.
			return (T)_resources[name].GetResource();
		}

		public IEnumerable<IResourceContainer> GetAll()
		{
			// Values is a live view of the dictionary, so adding or removing while enumerating it
			// throws.
			return _resources.Values;
		}

		#region IDisposable implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && _resources != null)
			{
				foreach (var container in _resources.Values)
				{
					container.Dispose();
				}
				_resources.Clear();
				_resources = null;
			}
		}

		#endregion

	}
}
