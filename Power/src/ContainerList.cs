/*
 * Stacks items of type T along one axis, horizontal or vertical, with Buffer pixels between
 * neighbours. The stack is aligned as a block inside the list's Width and Height by ItemsAlign,
 * and each item is aligned across the stack by the same setting. Every add, remove, and change of
 * the list's own parent recomputes all positions from the current sizes. Items should therefore
 * have their final size before they are added.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Power {
    /// <summary>
    /// Holds a list of containers. By calling refresh, the order of the children is queried and aligned according to the different settings given.
    /// </summary>
    public class ContainerList<T> : Container where T : Container {
        /// <summary>
        /// Holds the stacking order and matches the children added through AddItem.
        /// </summary>
        protected List<T> Items = new List<T>();
        public int Count { get { return Items.Count; } }

        public Align ItemsAlign = Align.Center;
        public int Buffer = 0;
        public bool IsHorizontal = false;

        public ContainerList() { }
        public ContainerList(int buffer, Align itemAlign, bool isHorizontal) {
            SetList(buffer, itemAlign, isHorizontal);
        }

        public void SetList(int buffer, Align itemAlign, bool isHorizontal) {
            Buffer = buffer;
            ItemsAlign = itemAlign;
            IsHorizontal = isHorizontal;
        }

        public void AddItem(T item) { 
            Items.Add(item);
            AddChild(item);
            // Each addition repositions every item, so later items shift the earlier ones when
            // alignment is not TopLeft.
            UpdateAllPositions();
        }

        public void RemoveItem(T item) {
            RemoveChild(item);
            Items.Remove(item);
            UpdateAllPositions();
        }

        public T GetItemAt(int index) {
            return Items[index];
        }

        protected override void DefaultAddChild(Container container) {
            // Reached through the SetParent setter; any container that is not a T throws.
            if (!(container is T)) throw new Exception();
            AddItem(container as T);
        }

        protected override  void RefreshOnParentChange() {
            base.RefreshOnParentChange();
            // Attaching the list to a parent or detaching it can change a relative Width or
            // Height, so the items are repositioned against the new size.
            UpdateAllPositions();
        }

        /// <summary>
        /// Sets the width and height of itself to the width and height given by the current item information.
        /// Useful for making the list as snug as possible when using ItemsAlign.
        /// </summary>
        public void SetDimensionsOnItems() {
            Width = TotalItemWidth();
            Height = TotalItemHeight();
        }

        /// <summary>
        /// Horizontal items with widths 30 and 50 and a buffer of 4 give 4 + 30 + 50 = 84; stacked
        /// vertically, the result is the widest item, 50.
        /// </summary>
        private int TotalItemWidth() {
            if (Items.Count == 0) return 0;
            int max = 0;
            if (IsHorizontal) {
                max = (Items.Count - 1) * Buffer;
            }
            for (int i = 0; i < Items.Count; i++) {
                if (IsHorizontal) {
                    max += Items[i].Width;
                } else {
                    if (Items[i].Width > max) {
                        max = Items[i].Width;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// The mirror of TotalItemWidth: it sums heights plus buffers when vertical and takes the
        /// tallest item when horizontal.
        /// </summary>
        private int TotalItemHeight() {
            if (Items.Count == 0) return 0;
            int max = 0;
            if (!IsHorizontal) {
                max = (Items.Count - 1) * Buffer;
            }
            for (int i = 0; i < Items.Count; i++) {
                if (IsHorizontal) {
                    if (Items[i].Height > max)  {
                        max = Items[i].Height;
                    }
                } else {
                    max += Items[i].Height;
                }
            }
            return max;
        }

        private void UpdateAllPositions() {
            if (Items.Count == 0) return;
            int totalItemWidth = TotalItemWidth();
            int totalItemHeight = TotalItemHeight();
            // The top-left corner of the whole stack within the list's current size.
            Vector2 start = GenericAlignment(ItemsAlign, Width, Height, totalItemWidth, totalItemHeight);
            for (int i = 0; i < Items.Count; i++) {
                T item = Items[i];
                if (IsHorizontal) {
                    // The width passed equals the item's own width, so only the cross axis is
                    // aligned; a 30-high item in a 50-high row under Center gets y offset 10.
                    Vector2 alignOffset = GenericAlignment(ItemsAlign, item.Width, totalItemHeight, item.Width, item.Height);
                    item.SetAbsolutePosition(start + alignOffset);
                    item.AlignInParent = Align.TopLeft;
                    start.X += item.Width + Buffer;
                } else {
                    Vector2 alignOffset = GenericAlignment(ItemsAlign, totalItemWidth, item.Height, item.Width, item.Height);
                    item.SetAbsolutePosition(start + alignOffset);
                    item.AlignInParent = Align.TopLeft;
                    // Moves down past this item and one buffer, ready for the next item.
                    start.Y += item.Height + Buffer;
                }
            }
        }
    }
}
