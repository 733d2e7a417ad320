using FenraTro;
using GalraLin;
using Microsoft.Xna.Framework;
using System;

namespace Layout
{
    /// <summary>
    /// The v2 GUI navigator: keeps the focused <see cref="ButtonNavigationNode"/>, moves the focus
    /// along the nodes' links with arrows, d-pad or stick and presses the focused item with the
    /// confirm key or button. The focus is only shown while a keyboard or gamepad navigates; touch
    /// hides it until they are used again.
    /// </summary>
    public class ButtonNavigator
    {
        public static ButtonNavigator Instance { get; } = new ButtonNavigator();

        private ButtonNavigatorInputListener _inputListener = new ButtonNavigatorInputListener();

        /// <summary>
        /// The node that has, or would have, the focus; null when nothing is focused.
        /// </summary>
        private ButtonNavigationNode _currentNode;

        /// <summary>
        /// Whether the current node has been told it is focused.
        /// </summary>
        private bool _isShown;

        private ButtonNavigator()
        {
            _inputListener.MoveFocus += InputListener_MoveFocus;
            _inputListener.Pressed += InputListener_Pressed;
            _inputListener.Released += InputListener_Released;
            ButtonNavigationState.ButtonNavigationDetected += ButtonNavigationState_ButtonNavigationDetected;
        }

        /// <summary>
        /// Sets up the focus of a new scene once its layout is arranged: the node the scene
        /// focused while it was built is shown. Scenes drop their focus before they are left.
        /// </summary>
        public void Initialize()
        {
            TryRefocus();
        }

        /// <summary>
        /// Moves the focus to the node; a null node leaves nothing focused.
        /// </summary>
        public void Focus(INavigationNode navigationNode)
        {
            UnFocus(false);
            _currentNode = navigationNode?.GetNode();
            TryRefocus();
        }

        /// <summary>
        /// Takes the focus off the current node.
        /// </summary>
        /// <param name="keepNode">true keeps the node so <see cref="TryRefocus"/> can focus it again.</param>
        public void UnFocus(bool keepNode)
        {
            if (_currentNode != null && _isShown)
            {
                _currentNode.Unfocus();
            }
            _isShown = false;

            if (!keepNode)
            {
                _currentNode = null;
            }
        }

        /// <summary>
        /// Focuses the current node again if a keyboard or gamepad is navigating.
        /// </summary>
        public void TryRefocus()
        {
            if (_currentNode == null || ButtonNavigationState.LastButtonNavigationKind == ButtonNavigationKind.None)
            {
                return;
            }

            _isShown = true;
            _currentNode.Focus();

            // A confirm held while the focus arrives presses the newly focused item, where the
            // item allows it.
            if (_inputListener.IsPressed && _currentNode.Item.AllowPressOnFocus)
            {
                _currentNode.Item.Press();
            }
        }

        /// <summary>
        /// Reads the navigation input; call once per frame after the input state holders are updated.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            _inputListener.Update(gameTime);
        }

        private void InputListener_MoveFocus(object sender, Direction direction)
        {
            if (_currentNode == null)
            {
                return;
            }

            // The first move after touch only shows the hidden focus again.
            if (!_isShown)
            {
                TryRefocus();
                return;
            }

            // With no link that way the item handles the move itself (a slider changes its value).
            var nextNode = _currentNode.Travel(direction);
            if (nextNode == null)
            {
                _currentNode.Item.Move(direction);
            }
            else
            {
                Focus(nextNode);
            }
        }

        private void InputListener_Pressed(object sender, EventArgs e)
        {
            if (_currentNode != null && _isShown)
            {
                _currentNode.Item.Press();
            }
        }

        private void InputListener_Released(object sender, EventArgs e)
        {
            if (_currentNode != null && _isShown)
            {
                _currentNode.Item.Release();
            }
        }

        private void ButtonNavigationState_ButtonNavigationDetected(object sender, EventArgs e)
        {
            // Touch hides the focus; the node is kept for the next keyboard or gamepad move.
            if (ButtonNavigationState.LastButtonNavigationKind == ButtonNavigationKind.None)
            {
                UnFocus(true);
            }
        }
    }
}
