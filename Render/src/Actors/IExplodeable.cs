/*
 * Contract for actors that can be destroyed with one Explode call.
 */
namespace Render.Actors
{
  public interface IExplodeable
  {
    void Explode();
  }
}
