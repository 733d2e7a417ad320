/*
 * Holds a start coordinate and a length along one layout axis.
 */
namespace Layout
{
    public struct Span
    {
        public int Position { get; set; }
        public int Length { get; set; }
        public Span(int position, int length)
        {
            this.Position = position;
            this.Length = length;
        }
    }
}
