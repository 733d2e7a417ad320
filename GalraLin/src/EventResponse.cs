/*
 * Holds a name and an EventResponseKind, both set only through the constructor.
 */
namespace GalraLin
{
  public class EventResponse
  {
    public EventResponse(string name, EventResponseKind kind)
    {
      this.Name = name;
      this.EventResponseKind = kind;
    }

    public string Name { get; private set; }
    public EventResponseKind EventResponseKind { get; private set; }
  }
}
