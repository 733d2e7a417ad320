/*
 * Remembers which button in a group most recently took focus, so that GetNode hands navigation
 * back to that button rather than always the first one. The constructor subscribes to every node's
 * Focused event, and the handler keeps LastFocusedNavigationNode current. Dispose removes those
 * subscriptions again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Layout
{
	public class ButtonNavigationRegion : INavigationNode, IDisposable
	{
		private List<ButtonNavigationNode> _navigationNodes;
		public ButtonNavigationNode LastFocusedNavigationNode { get; set; }

		public ButtonNavigationRegion(List<ButtonNavigationNode> buttonNavigationNodes)
		{
			_navigationNodes = buttonNavigationNodes;
			// First() throws on an empty list, so the region needs at least one node.
			LastFocusedNavigationNode = _navigationNodes.First();
			for(var i=0; i<_navigationNodes.Count; i++)
			{
				_navigationNodes[i].Focused += ButtonNavigationRegion_Focused;
			}
		}

		public ButtonNavigationNode GetNode()
		{
			return LastFocusedNavigationNode;
		}

		private void ButtonNavigationRegion_Focused(object sender, EventArgs e)
		{
			// The 'as' cast gives null if a sender is not a ButtonNavigationNode.
			LastFocusedNavigationNode = (sender as ButtonNavigationNode);
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_navigationNodes != null)
				{
					for (var i = 0; i < _navigationNodes.Count; i++)
					{
						_navigationNodes[i].Focused -= ButtonNavigationRegion_Focused;
					}
					// The list is the one passed to the constructor, so clearing it also empties
					// the caller's list.
					_navigationNodes.Clear();
					_navigationNodes = null;
				}
			}
		}
	}
}
