/*
 * List that can hand out or remove a uniformly chosen item; both operations throw
 * InvalidOperationException when the list is empty.
 */
namespace GalraLin
{
  using System;
  using System.Collections.Generic;

  public class RandomCollection<T> : List<T>
  {
    public RandomCollection()
      : base()
    { }

    public RandomCollection(IEnumerable<T> items)
      : base(items)
    { }

    public T GetRandom()
    {
      if (this.Count == 0)
      {
        throw new InvalidOperationException(
          "The RandomCollection was empty when GetRandom was called.");
      }

      // A single item is returned without consulting the random source.
      if (this.Count == 1)
      {
        return this[0];
      }

      // RandomUtilities.GetRandom(int, int) includes its upper bound, so Count - 1 is the largest
      // index picked; with 5 items the range is 0 to 4.
      return this[RandomUtilities.GetRandom(0, this.Count - 1)];
    }

    public T RemoveRandom()
    {
      if (this.Count == 0)
      {
        throw new InvalidOperationException(
          "The RandomCollection was empty when GetRandom was called.");
      }

      if (this.Count == 1)
      {
        T item = this[0];
        Clear();
        return item;
      }

      int index = RandomUtilities.GetRandom(0, this.Count - 1);
      T retval = this[index];
      // RemoveAt shifts the later items down one place.
      this.RemoveAt(index);

      return retval;
    }
  }
}
