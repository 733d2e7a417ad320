/*
 * Disposable level that exposes its painted tiles as a read-only collection.
 */
using System;
using System.Collections.ObjectModel;
using VisualCore.Painting;

namespace Render.Scenes
{
  public interface IPaintableLevel : IDisposable
  {
    System.Collections.ObjectModel.ReadOnlyCollection<PaintableTile> Tiles { get; }
  }
}
