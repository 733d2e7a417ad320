using GalraLin;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VisualCore;

namespace Layout
{
    public abstract class ItemsPanel : LayoutElement
    {
        private List<LayoutElement> _children;

        /// <summary>
        /// A shared list of items contained in this panel.
        /// </summary>
        public ReadOnlyCollection<LayoutElement> Children { get; private set; }

        /// <summary>
        /// Gets or sets the translation of this element.
        /// Setting child elements to the same translation as this element.
        /// </summary>
        public override Point Translation
        {
            get => base.Translation;
            set
            {
                base.Translation = value;

                for (int i=0; i < Children.Count; i++)
                {
                    Children[i].Translation = value;
                }
                
            }
        }

        public ItemsPanel()
        {
            _children = new List<LayoutElement>();
            // The read-only wrapper shares the live list, so it always shows the current children.
            Children = new ReadOnlyCollection<LayoutElement>(_children);
            
            HandlesMouseWithMouseOver = false;
        }

        /// <summary>
        /// Inserts an element into the specified index.
        /// </summary>
        /// <param name="element">The element to insert.</param>
        /// <param name="index">The index in which to insert it.</param>
        public void InsertChild(LayoutElement element, int index = 0)
        {
            // The subclass hook runs before the insert and can reject the element by throwing.
            // Unlike AddChild, null is not refused here.
            OnChildAdding(element);

            _children.Insert(index, element);
            Invalidate();
        }

        /// <summary>
        /// Invokes the OnChildAdding event before adding a child element to the list.
        /// </summary>
        /// <param name="element">The child being added.</param>
        public void AddChild(LayoutElement element)
        {
            if (element == null)
                throw new ArgumentNullException();

            OnChildAdding(element);
            _children.Add(element);
            Invalidate();
        }

        /// <summary>
        /// Invoked whenever a child element will be inserted.
        /// Useful for subclasses to make last minute adjustments or check for validity.
        /// </summary>
        /// <param name="child"></param>
        protected virtual void OnChildAdding(LayoutElement child)
        {
        }

        /// <summary>
        /// Removes all of the elements in this panel.
        /// </summary>
        public virtual void ClearChildren()
        {
            _children.Clear();
            Invalidate();
        }

        /// <summary>
        /// Removes the specified element from this panel.
        /// </summary>
        /// <param name="element">The element to remove.</param>
        public void RemoveChild(LayoutElement element)
        {
            // Removing an element that is not present changes nothing but still asks for a new
            // layout.
            _children.Remove(element);
            Invalidate();
        }

        /// <summary>
        /// Draws all visible child elements.
        /// </summary>
        public override void Draw()
        {
            if (!IsVisible) return;

            base.Draw();

            for (int i=0; i < Children.Count; i++)
            {
                Children[i].Draw();
            }
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].Update(gameTime);
            }
        }

        /// <summary>
        /// Checks for child elements handling mouse input, then checks this element.
        /// </summary>
        /// <param name="isHandled"></param>
        /// <param name="position"></param>
        public override void CheckMouse(ref bool isHandled, ref Point position)
        {
            if (!IsClickable || !IsVisible) return;

            // Runs from last to first, so children drawn later, which sit on top, get the mouse
            // first. The index check guards against a handler removing children during the loop.
            for(int i=Children.Count -1; i >= 0; i--)
            {
                if (i < Children.Count)
                    Children[i].CheckMouse(ref isHandled, ref position);
            }

            // The panel checks itself only after its children.
            base.CheckMouse(ref isHandled, ref position);
        }

        /// <summary>
        /// Invokes Cue on each child contained by this panel.
        /// </summary>
        /// <param name="cue"></param>
        public override void Cue(Cue cue)
        {
            for(int i=0; i < Children.Count; i++)
            {
                Children[i].Cue(cue);
            }
        }

        internal override void OnDisabled()
        {
            base.OnDisabled();

            // Disabling the panel disables every child, which replaces any state the children had
            // on their own.
            for(int i=0; i < Children.Count; i++)
            {
                Children[i].IsEnabled = false;
            }
        }

        internal override void OnEnabled()
        {
            base.OnEnabled();

            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].IsEnabled = true;
            }
        }
    }
}
