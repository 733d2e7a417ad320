/*
 * Named, disposable holder of one resource that can be cleared without disposing it.
 */
using System;

namespace Render.ContentManagement
{
  public interface IResourceContainer : IDisposable
  {
    string Name { get; }

    object GetResource();

    void ClearResourceWithoutDisposingResource();
  }
}
