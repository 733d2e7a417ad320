/*
 * Contract for fetching a named resource of type T through a lookup that returns a bool and an out
 * value.
 */
namespace GalraLin
{
    public interface IContentLibrary
    {
        bool TryGetReource<T>(string name, out T resource);
    }
}
