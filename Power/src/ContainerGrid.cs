/*
 * Lays out items of type T in a fixed grid of slots, each slot ItemWidth by ItemHeight with
 * buffers between slots. The whole block of slots is aligned inside the grid's own Width and
 * Height by ItemsAlign. Each added item is centred in its slot, given an absolute position there
 * and made a child. The Items array and Children are kept in step, and count is recounted after
 * every add or remove. Positions are computed only when an item is added, so resizing the grid or
 * changing ItemsAlign afterwards does not move items already placed.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace Power {
    public class ContainerGrid<T> : Container where T : Container {
        /// <summary>
        /// Indexed [column, row], and null marks an empty slot. The sizing constructors and SetGrid
        /// allocate a new, empty array.
        /// </summary>
        protected T[,] Items;
        public int Capacity { get { return GridXLength * GridYLength; } }
        public int Count { get { return count; } }
        private int count = 0;
        /// <summary>
        /// True once every slot holds an item, for example six items in a 3 by 2 grid.
        /// </summary>
        public bool Full { get { return count >= Capacity; } }

        public Align ItemsAlign = Align.Center;
        public int GridXLength = 0;
        public int GridYLength = 0;
        public int ItemWidth = 0;
        public int ItemHeight = 0;
        public int HorizontalBuffer = 0;
        public int VerticalBuffer = 0;

        public ContainerGrid() { }
        public ContainerGrid(int gridXCount, int gridYCount) {
            GridXLength = gridXCount;
            GridYLength = gridYCount;
            Items = new T[gridXCount, gridYCount];
        }

        public ContainerGrid(int gridXCount, int gridYCount, int itemWidth, int itemHeight, int hBuffer, int vBuffer) {
            SetGrid(gridXCount, gridYCount, itemWidth, itemHeight, hBuffer, vBuffer);
        }

        /// <summary>
        /// Only the array and count are reset here; items added earlier remain in Children.
        /// </summary>
        public void SetGrid(int gridXCount, int gridYCount, int itemWidth, int itemHeight, int hBuffer, int vBuffer) {
            this.GridXLength = gridXCount;
            this.GridYLength = gridYCount;
            Items = new T[gridXCount, gridYCount];
            this.ItemWidth = itemWidth;
            this.ItemHeight = itemHeight;
            this.HorizontalBuffer = hBuffer;
            this.VerticalBuffer = vBuffer;
            count = 0;
        }

        /// <summary>
        /// Sets the width and height of itself to the width and height given by the current item information.
        /// Useful for making the grid as snug as possible when using ItemsAlign.
        /// </summary>
        public void SetDimensionsOnItems() {
            // For 3 columns of width 40 with a buffer of 5, Width is 3*40 + 2*5 = 130, so there is
            // no buffer after the last column.
            Width = GridXLength * ItemWidth + (GridXLength - 1) * HorizontalBuffer;
            Height = GridYLength * ItemHeight + (GridYLength - 1) * VerticalBuffer;
        }

        public void AddItem(T item) {
            // Scans row by row from the top-left, so the first row fills before the second; if the
            // grid is full, the item is not added.
            for (int y = 0; y < Items.GetLength(1); y++) {
                for (int x = 0; x < Items.GetLength(0); x++) {
                    if (Items[x,y] == null) {
                        AddItemAt(item, x, y);
                        return;
                    }
                }
            }
        }
        /// <param name="index">The (first row) index of this item.</param>
        public void AddItemAt(T item, int index) {
            // Indices are row-major: with GridXLength 3, index 7 gives x = 1 and y = 2.
            if (index >= Capacity) return;
            int x = index % GridXLength;
            int y = (int)Math.Floor((float)index / (float)GridXLength);
            AddItemAt(item, x, y);
        }

        public void AddItemAt(T item, int gridX, int gridY) {
            // Out-of-range coordinates are ignored silently; negative ones would throw on the
            // array. An occupied slot is overwritten and its old item is removed as a child.
            if (gridX >= GridXLength || gridY >= GridYLength) return;
            // Centres the item in its slot using integer halves, so its size must be final before
            // it is added. A slot 40 wide holding an item 30 wide gives an x offset of 20 - 15 =
            // 5.
            Vector2 itemSlotPosition = GetTopLeftGridPositionAt(gridX, gridY);
            itemSlotPosition += new Vector2(ItemWidth / 2, ItemHeight / 2);
            itemSlotPosition -= new Vector2(item.Width / 2, item.Height / 2);
            item.SetAbsolutePosition(itemSlotPosition);
            // With TopLeft, the X and Y getters add no alignment shift, so the computed slot
            // offset is used as is.
            item.AlignInParent = Align.TopLeft;
            // A replaced item is detached from Children before the new one is added.
            if (Items[gridX, gridY] != null) RemoveChild(Items[gridX, gridY]);
            AddChild(item);
            Items[gridX, gridY] = item;
            RefreshCount();
        }

        protected override void DefaultAddChild(Container container) {
            // Reached through the SetParent setter: a non-T container throws, and a T lands in the
            // first free slot.
            if (!(container is T)) throw new Exception();
            AddItem(container as T);
        }

        /// <param name="index">The (first row) index of this item.</param>
        public  T GetItemAt(int index) {
            int x = index % GridXLength;
            int y = (int)Math.Floor((float)index / (float)GridXLength);
            return Items[x, y];
        }
        public T GetItemAt(int gridX, int gridY) {
            return Items[gridX, gridY];
        }

        /// <summary>
        /// Removes the given container from the grid, if found.
        /// </summary>
        public void RemoveItem(T container) {
            // Matches the same reference and removes only the first match; if nothing matches,
            // nothing happens.
            for (int x = 0; x < Items.GetLength(0); x++) {
                for (int y = 0; y < Items.GetLength(1); y++) {
                    if (Items[x,y] == container) {
                        RemoveItemAt(x, y);
                        return;
                    }
                }
            }
        }

        /// <param name="index">The (first row) index of this item.</param>
        public void RemoveItemAt(int index) {
            int x = index % GridXLength;
            int y = (int)Math.Floor((float)index / (float)GridXLength);
            RemoveItemAt(x, y);
        }

        public void RemoveItemAt(int gridX, int gridY) {
            RemoveChild(Items[gridX, gridY]);
            Items[gridX, gridY] = null;
            RefreshCount();
        }

        public void RemoveAll() {
            for (int x = 0; x < Items.GetLength(0); x++) {
                for (int y = 0; y < Items.GetLength(1); y++) {
                    // Only occupied slots are passed on, so empty slots are never removed.
                    if (Items[x, y] != null) RemoveItemAt(x, y);
                }
            }
        }

        private Vector2 GetTopLeftGridPositionAt(int gridX, int gridY) {
            int totalWidthOfItems = GridXLength * ItemWidth + (GridXLength - 1) * HorizontalBuffer;
            int totalHeightOfItems = GridYLength * ItemHeight + (GridYLength - 1) * VerticalBuffer;
            // With Width 200, 130 pixels of slots and Center alignment, the first column starts at
            // (200-130)*0.5 = 35, and column 2 starts at 35 + 45*2 = 125.
            Vector2 start = GenericAlignment(ItemsAlign, Width, Height, totalWidthOfItems, totalHeightOfItems);
            start += new Vector2((ItemWidth + HorizontalBuffer) * gridX, 
                                  (ItemHeight + VerticalBuffer) * gridY);
            return start;
        }

        private void RefreshCount() {
            count = 0;
            for (int x = 0; x < Items.GetLength(0); x++) {
                for (int y = 0; y < Items.GetLength(1); y++) {
                    if (Items[x, y] != null) count++;
                }
            }
        }
    }
}
