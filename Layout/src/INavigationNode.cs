namespace Layout
{
  /// <summary>
  /// Interface for exposing a <see cref="ButtonNavigationNode"/>.
  /// </summary>
  public interface INavigationNode
  {
    /// <summary>
    /// Gets a <see cref="ButtonNavigationNode"/>.
    /// </summary>
    /// <returns>A navigation node.</returns>
    ButtonNavigationNode GetNode();
  }
}
