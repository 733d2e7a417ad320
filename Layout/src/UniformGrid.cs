using System;
using GalraLin;
using Microsoft.Xna.Framework;

namespace Layout
{
  /// <summary>
  /// UniformGrid displays elements in a uniform grid where all cells have the same size;
  /// the number of columns is specified by <see cref="Layout.UniformGrid.Columns"/>.
  /// </summary>
  public class UniformGrid : ItemsPanel
  {
    private int _cellWidth;
    private int _cellHeight;
    private int _columns;

    /// <summary>
    /// Gets or sets the number of columns in a <see cref="Layout.UniformGrid"/>.
    /// </summary>
    public int Columns
    {
      get { return _columns; }
      set
      {
        if (_columns != value)
        {
          _columns = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Create a new instance of <see cref="UniformGrid"/>.
    /// </summary>
    public UniformGrid() : base()
    {
      // Starts at one column. Columns must not be zero, since Measure and Arrange divide by it.
      _columns = 1;
    }

    /// <summary>
    /// Measure layout for this <see cref="Layout.UniformGrid"/>
    /// </summary>
    public override void Measure()
    {
      int width = 0;
      int height = 0;
      _cellWidth = 0;
      _cellHeight = 0;

      if (Children.Count > 0)
      {
        height += Padding;
        width += Padding;
      }

      for (int i = 0; i < Children.Count; i++)
      {
        LayoutElement child = Children[i];

        if (child.IsVisible)
        {
          child.Measure();

          // Every cell takes the size of the largest visible child plus its margin on both sides
          // and the padding. A child 40 wide with margin 2 and padding 4 gives 48.
          _cellWidth = Math.Max(child.DestinationRectangle.Width + (child.Margin * 2) + Padding, _cellWidth);
          _cellHeight = Math.Max(child.DestinationRectangle.Height + (child.Margin * 2) + Padding, _cellHeight);
        }
      }

      // With fewer children than columns, the grid is only as wide as the children it holds.
      if (Children.Count < Columns)
      {
        width += _cellWidth * Children.Count;
      }
      else
      {
        width += _cellWidth * Columns;
      }

      // Rows are rounded up: 7 children in 3 columns give 2 full rows plus 1.
      height += _cellHeight * (Children.Count / Columns);

      if (Children.Count % Columns > 0)
      {
        height += _cellHeight;
      }

      DestinationRectangle = new Rectangle(0, 0, width, height);
    }

    /// <summary>
    /// Arrange layout for this <see cref="Layout.UniformGrid"/>.
    /// </summary>
    /// <param name="availableSpace">Available space for the uniform grid.</param>
    public override void Arrange(Rectangle availableSpace)
    {
      // The grid takes the whole space offered, whatever size Measure found.
      DestinationRectangle = availableSpace;

      for (int i = 0; i < Children.Count; i++)
      {
        LayoutElement child = Children[i];

        if (child.IsVisible)
        {
          // The cell comes from the index among all children, so hidden children still leave an
          // empty cell.
          int xIndex = i % Columns;
          int yIndex = i / Columns;

          Span xSpan = LayoutUtilities.Justify(
            (availableSpace.Left + (xIndex * _cellWidth)), _cellWidth, Padding,
            child.DestinationRectangle.Width, child.Margin, HorizontalJustification.Center);

          Span ySpan = LayoutUtilities.Justify(
            availableSpace.Top + (yIndex * _cellHeight), _cellHeight, Padding,
            child.DestinationRectangle.Height, child.Margin, VerticalJustification.Center);

          child.Arrange(LayoutUtilities.RectangleFromSpans(xSpan, ySpan));
        }
      }
    }
  }
}
