using GalraLin;
using System;
using System.Collections.Generic;

namespace Layout
{
    public class ButtonNavigationNode : INavigationNode
    {
        /// <summary>
        /// All navigation links use the same base node.
        /// </summary>
        private static ButtonNavigationNode _baseNavigationNode = new ButtonNavigationNode();

        private Dictionary<Direction, INavigationNode> _links = new Dictionary<Direction, INavigationNode>();

        /// <summary>
        /// The content being navigated.
        /// </summary>
        public IButtonNavigable Item { get; private set; }

        /// <summary>
        /// Empty constructor; not for external use.
        /// </summary>
        private ButtonNavigationNode()
        {
        }

        /// <summary>
        /// Creates a new navigation node for the specified button.
        /// </summary>
        /// <param name="item"></param>
        public ButtonNavigationNode(IButtonNavigable item)
        {
            Item = item;
        }

        /// <summary>
        /// Returns this navigation node.
        /// </summary>
        /// <returns></returns>
        public ButtonNavigationNode GetNode() => this;

        /// <summary>
        /// Attaches a button navigation node to this node at the specified direction.
        /// </summary>
        /// <param name="buttonNavigationNode"></param>
        public void Attach(INavigationNode buttonNavigationNode, Direction direction)
        {
            // Attaching again in the same direction replaces the earlier link.
            _links[direction] = buttonNavigationNode;
        }

        /// <summary>
        /// Travels in the specified direction or returns null.
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public ButtonNavigationNode Travel(Direction direction)
        {
            // Returns null when no link exists in that direction, so callers must handle a dead
            // end.
            if(_links.TryGetValue(direction, out var node))
                return node.GetNode();

            return null;
        }

        /// <summary>
        /// Focuses this item.
        /// </summary>
        public void Focus()
        {
            Item.IsFocused = true;

            // The event fires after the item is marked focused.
            Focused?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unfocuses this item.
        /// </summary>
        public void Unfocus()
        {
            Item.IsFocused = false;
            // Releasing here ends any press that came from focus, so a press cannot outlast the
            // focus.
            Item.Release();

        }

        public event EventHandler Focused;
    }
}
