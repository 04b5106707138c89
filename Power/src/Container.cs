using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Power {
    /// <summary>
    /// A container holding positional and hierarchy information. Very basic class with not much inherent functionality.
    /// </summary>
    /// <remarks>Containers are positioned as relatively or absolutely. Relative means that the position is relative to the parent's size.
    /// Absolute positioning is usefull for setting a the relative root container.</remarks>
    public class Container {
        /// <summary>
        /// When true, DrawDebugOutlines is expected to be invoked by the caller; nothing in
        /// Container reads this flag itself.
        /// </summary>
        public static bool DebugDraw = false;
        /// <summary>
        /// The size in pixels of the outlines drawn in debug mode around each container. 
        /// </summary>
        const int outlineSize = 1;

        /// <summary>
        /// Convenience setter for container hierarchy setup.
        /// </summary>
        public virtual Container SetParent { set { value.DefaultAddChild(this); } }

        /// <summary>
        /// Reading returns the computed X and Y, which include alignment and relative placement,
        /// but writing stores raw absolute values and switches both axes to absolute. Reading a
        /// value and writing it back can therefore shift a container that was aligned or relatively
        /// placed.
        /// </summary>
        public Vector2 Position { get { return new Vector2(X, Y); } 
            set { AbsoluteX = (int)value.X; AbsoluteY = (int)value.Y; }
        }

        /// <summary>
        /// If the X position is set to absolute, the X position is the absoluteX.
        /// If the position is set to relative, the actual X is calculated as such:
        /// Parent's Width times the RelativeX.
        /// </summary>
        public int X {
            get {
                if (Parent == null) {
                    // With no parent the align pulls the container back by its own size. For
                    // example, a width of 200 with Align.Right gives x - 200, so x marks the right
                    // edge.
                    return x + (int)(-Width * OnAlignRelativeX(AlignInParent));
                }
                if (useAbsoluteX) {
                    // Absolute X counts as an offset from the aligned slot. For example, parent
                    // 800, width 200 and Align.Center give x + 300.
                    return x + (int)((Parent.Width - Width) * OnAlignRelativeX(AlignInParent));
                }
                else {
                    if (UseRelativeRemaining) {
                        // Relative-remaining maps 0..1 across the free space, so relativeX of 1
                        // puts the right edge flush with the parent's right edge. Example: (800 -
                        // 200) * 0.5 = 300.
                        return (int)Math.Floor((Parent.Width - Width) * relativeX);
                    }
                    else {
                        // Plain relative placement ignores its own width and AlignInParent, so a
                        // relativeX of 1 starts the container at the parent's right edge, outside
                        // the parent.
                        return (int)Math.Floor(Parent.Width * relativeX);
                    }
                }
            } 
            // Setting X always switches the axis to absolute; any relativeX stays stored but is
            // unused until RelativeX is set again.
            set { useAbsoluteX = true; x = value; }
        }

        /// <summary>
        /// If the Y position is set to absolute, the Y position is the absoluteY.
        /// If the position is set to relative, the actual Y is calculated as such:
        /// Parent's Height times the RelativeY.
        /// </summary>
        public int Y {
            get {
                if(Parent == null) {
                    // Same rule as X: with no parent, the vertical align offsets the container by
                    // its own height.
                    return y + (int)(-Height * OnAlignRelativeY(AlignInParent));
                }
                if (useAbsoluteY) {
                    // Example: parent 600, height 100 and Align.Bottom give y + 500.
                    return y + (int)((Parent.Height - Height) * OnAlignRelativeY(AlignInParent));
                }
                else {
                    if (UseRelativeRemaining) {
                        return (int)Math.Floor((Parent.Height - Height) * relativeY);
                    }
                    else {
                        return (int)Math.Floor(Parent.Height * relativeY);
                    }
                }
            } 
            // Setting Y always switches the axis to absolute, like X.
            set { useAbsoluteY = true; y = value; }
        }

        public int AbsoluteX {
            get { return x; } set { useAbsoluteX = true; x = value; } 
        }
        public int AbsoluteY {
            get { return y; } set { useAbsoluteY = true; y = value; }
        }
        public float RelativeX {
            get { return relativeX; } set { useAbsoluteX = false; relativeX = value; } 
        }
        public float RelativeY {
            get { return relativeY; } set { useAbsoluteY = false; relativeY = value; }
        }
        private bool useAbsoluteX = true, useAbsoluteY = true;

        private int x = 0, y = 0;
        private float relativeX = 0, relativeY = 0;

        /// <summary>
        /// Extra width set when the absolute and relative stuff doesn't align just right.
        /// Useful for things like a lined border on a bent square.
        /// </summary>
        /// <remarks>Must always be double of actual desired adjustment, as this value will be split half when aligning the center.</remarks>
        public int AdjustWidth = 0;
        /// <summary>
        /// Extra height set when the absolute and relative stuff doesn't align just right.
        /// Useful for things like a lined border on a bent square.
        /// </summary>
        /// <remarks>Must always be double of actual desired adjustment, as this value will be split half when aligning the center.</remarks>
        public int AdjustHeight = 0;

        /// <summary>
        /// If the width is set to absolute, the Width will be the absoluteWidth.
        /// If the width is set to relative, the actual Width will be the Parent's 
        /// width multipled by this value.
        /// </summary>
        /// <remarks>Setting this value will automatically toggle useAbsoluteWidth.
        /// While setting to relative, always make sure this value is between 0 and 1</remarks>
        public virtual int Width {
            get {
                // A root container has no parent to scale from, so it always falls back to the
                // absolute width.
                if (useAbsoluteWidth || Parent == null) {
                    return AbsoluteWidth + AdjustWidth;
                }
                else {
                    // Example: parent 800 and RelativeWidth 0.25 give 200, plus AdjustWidth. Deep
                    // nesting floors the value at every level.
                    return (int)Math.Floor(Parent.Width * RelativeWidth) + AdjustWidth;
                }
            } 
            // Writing Width stores an absolute size even if the container was relative, which
            // drops relative sizing.
            set { useAbsoluteWidth = true;  AbsoluteWidth = value; }
        }

        /// <summary>
        /// If the Height is set to absolute, the Height will be the absoluteHeight.
        /// If the Height is set to relative, the actual Height will be the Parent's 
        /// height multipled by this value (adjusted).
        /// </summary>
        /// <remarks>Setting this value will atuomatically toggle useAbsoluteHeight.
        /// While setting to relative, always make sure this value is between 0 and 1.</remarks>
        public virtual int Height {
            get {
                // A root container always uses the absolute height, as with Width.
                if(useAbsoluteHeight || Parent == null) {
                    return AbsoluteHeight + AdjustHeight;
                }
                else {
                    return (int)Math.Floor(Parent.Height * RelativeHeight) + AdjustHeight;
                }
            } 
            set { useAbsoluteHeight = true;  AbsoluteHeight = value; }
        }

        public virtual int AbsoluteWidth {
            get { return absoluteWidth; } 
            set { useAbsoluteWidth = true;  absoluteWidth = value; }
        }
        public virtual int AbsoluteHeight {
            get { return absoluteHeight; } 
            set { useAbsoluteHeight = true;  absoluteHeight = value; }
        }
        public virtual float RelativeWidth {
            get { return relativeWidth; } 
            set { useAbsoluteWidth = false;  relativeWidth = value; }
        }
        public virtual float RelativeHeight {
            get { return relativeHeight; } 
            set { useAbsoluteHeight = false;  relativeHeight = value; }
        }

        private bool useAbsoluteWidth = true;
        private bool useAbsoluteHeight = true;

        private int absoluteWidth = 0, absoluteHeight = 0;
        private float relativeWidth = 0, relativeHeight = 0;
        
        public string Name = null; 
        public Container Parent = null;
        public List<Container> Children = new List<Container>();
        /// <summary>
        /// Makes use of all remaining resources relative to parent. For example, if x is 1, everything to the right of this box will be accounted for.
        /// </summary>
        public bool UseRelativeRemaining = false;
        /// <summary>
        /// Sets the alignment of this container in relation with its parent. This is independent of AlignInList.
        /// This functionality is overriden in container list if the AlignSelfInList is toggled;
        /// </summary>
        public Align AlignInParent = Align.TopLeft;
        /// <summary>
        /// Additional "stroke" area when checking if the mouse is over a container. While this is meant to be used with buttons with no art,
        /// it isn't a bad practice to make the hit area a few pixels smaller or larger than the container sometimes.
        /// </summary>
        public int HitAreaBuffer = 0;
        /// <summary>
        /// Skips over drawing self and all children if set to true. Input, update, and layout remains unaffected.
        /// </summary>
        public bool IgnoreDraw = false;
        /// <summary>
        /// If true, this container is removed from all input and hit checking. 
        /// </summary>
        public bool IgnoreInput = false;
        /// <summary>
        /// If set true, stops involving children in the input search.
        /// </summary>
        public bool IgnoreInputChildren = false;
        /// <summary>
        /// If true, this container is removed from the update process. 
        /// </summary>
        /// <remarks>Build off of the update method to provide special ignore cases, like a screen that isn't focused so its buttons shouldn't animate on hover.</remarks>
        public bool IgnoreUpdate = false;
        /// <summary>
        /// If set true, stops involving children in the update process.
        /// </summary>
        public bool IgnoreUpdateChildren = false;
        /// <summary>
        /// A function invoked during the normal draw process, after any base functionality.
        /// </summary>
        public ContainerDraw ExtraDrawFunction = null;
        /// <summary>
        /// A function invoked during the normal input left click process, after any base functionality.
        /// </summary>
        public ContainerInput ExtraLeftMouseClickFunction = null;
        /// <summary>
        /// A function invoked during the normal update process, after any base functionality.
        /// </summary>
        public ContainerUpdate ExtraUpdateFunction = null;

        public Color BackgroundColor = Color.Transparent; 
        public float Alpha = 1;
        private Color outlineColor = Color.Yellow * 0.8f;

        public Container() { }
        /// <summary>
        /// Returns a copy using all of the positional information of the given container. Does not copy children or any added functionality, just the positional part of a container.
        /// </summary>
        public Container(Container copyFrom) {
            // Copies the private mode flags as well as the values, so the copy resolves the same
            // way under a new parent. Children, callbacks, Name and ignore flags are not copied.
            this.useAbsoluteWidth = copyFrom.useAbsoluteWidth;
            this.useAbsoluteHeight = copyFrom.useAbsoluteHeight;
            this.useAbsoluteX = copyFrom.useAbsoluteX;
            this.useAbsoluteY = copyFrom.useAbsoluteY;
            this.absoluteWidth = copyFrom.absoluteWidth;
            this.absoluteHeight = copyFrom.absoluteHeight;
            this.x = copyFrom.x;
            this.y = copyFrom.y;
            this.relativeX = copyFrom.relativeX;
            this.relativeY = copyFrom.relativeY;
            this.relativeWidth = copyFrom.relativeWidth;
            this.relativeHeight = copyFrom.relativeHeight;
            this.BackgroundColor = copyFrom.BackgroundColor;
            this.UseRelativeRemaining = copyFrom.UseRelativeRemaining;
            this.AlignInParent = copyFrom.AlignInParent;
        }

        public Container(string name) { Name = name; }

        /// <summary>
        /// Sets all absolute scaling and position values.
        /// </summary>
        /// <param name="position">The position of the container relative to its parent.</param>
        /// <param name="width">The absolute width.</param>
        /// <param name="height">The absolute height.</param>
        public virtual void SetAbsoluteDimensions(Vector2 position, int width, int height) {
            SetAbsolutePosition(position);
            SetAbsoluteScaling(width, height);
        }
        /// <summary>
        /// Sets the absolute positioning using the given position and align. If none found, will only set the position.
        /// </summary>
        /// <param name="position">The position of the container relative to its parent.</param>
        public virtual void SetAbsolutePosition(Vector2 position) {
            Position = position;
        }
        public virtual void SetAbsolutePosition(Vector2 position, Align align) {
            Position = position;
            AlignInParent = align;
        }
        /// <summary>
        /// Sets the absolute scaling field. Useful if this container has a different mechanic for changing the size.
        /// </summary>
        /// <param name="width">The absolute width.</param>
        /// <param name="height">The absolute height.</param>
        public virtual void SetAbsoluteScaling(int width, int height) {
            // These flags are also set by the AbsoluteWidth and AbsoluteHeight setters; the
            // explicit assignments only restate it.
            this.useAbsoluteWidth = true;
            AbsoluteWidth = width;
            this.useAbsoluteHeight = true;
            AbsoluteHeight = height;
        }
        /// <summary>
        /// Sets the relative positioning fields.
        /// </summary>
        /// <param name="relativeX">The ratio of the parent's width this container is placed. Between 0 and 1.</param>
        /// <param name="relativeY">The ratio of the parent's height this container is placed. Between 0 and 1.</param>
        /// <param name="useRemaining">True if the relative X and Y calculations only take into account area remaining in the container.</param>
        public virtual void SetRelativePositioning(float relativeX, float relativeY, bool useRemaining) {
            // Only values above 1 are clamped; negative ratios pass through unchanged.
            if (relativeX > 1) relativeX = 1;
            if (relativeY > 1) relativeY = 1;
            RelativeX = relativeX;
            RelativeY = relativeY;
            UseRelativeRemaining = useRemaining;
        }
        /// <summary>
        /// Sets the relative scaling fields.
        /// </summary>
        /// <param name="relativeWidth">The ratio of the parent's width this container takes up. Between 0 and 1.</param>
        /// <param name="relativeHeight">The ratio of the parent's height this container takes up. Between 0 and 1.</param>
        public virtual void SetRelativeScaling(float relativeWidth, float relativeHeight) {
            // Values above 1 are clamped to 1; negative ratios pass through unchanged.
            if (relativeWidth > 1) relativeWidth = 1;
            if (relativeHeight > 1) relativeHeight = 1;
            // The RelativeWidth and RelativeHeight setters also clear these flags; virtual
            // overrides may skip that.
            this.useAbsoluteWidth = false;
            this.useAbsoluteHeight = false;
            RelativeWidth = relativeWidth;
            RelativeHeight = relativeHeight;
        }

        /// <summary>
        /// Normal way to add a child container.
        /// </summary>
        public void AddChild(Container container) {
            // Parent must be set before RefreshOnParentChange so overrides can read the new
            // parent's size. A container already under another parent is not removed from that
            // parent's Children.
            container.Parent = this;
            Children.Add(container);
            container.RefreshOnParentChange();
        }
        /// <summary>
        /// Removed a child container and all associated items.
        /// </summary>
        public void RemoveChild(Container container) {
            // Removing a container that is not a child still nulls its Parent and refreshes it.
            container.Parent = null;
            Children.Remove(container);
            container.RefreshOnParentChange();
        }

        /// <summary>
        /// Default way to add a child container. Meant to be overwritten to implement custom add child methods.
        /// </summary>
        protected virtual void DefaultAddChild(Container container) {
            AddChild(container);
        }

        /// <summary>
        /// Hook for subclasses whose layout depends on the parent, run after Parent changes.
        /// </summary>
        protected virtual void RefreshOnParentChange() {
        }

        /// <summary>
        /// Ignores input and draw. If being used in a screen, its better to completely remove this container from the list.
        /// </summary>
        public void Ignore(bool ignore) {
            IgnoreInput = ignore;
            IgnoreInputChildren = ignore;
            IgnoreDraw = ignore;
            IgnoreUpdate = ignore;
            IgnoreUpdateChildren = ignore;
        }

        /// <summary>
        /// Derived hit area inside of this container.
        /// </summary>
        public Rectangle DerivedHitArea(int inflate) {
            Rectangle rect = DerivedArea();
            rect.Inflate(inflate, inflate);
            return rect;
        }

        /// <summary>
        /// Area created by abosute X, absolute Y, and width and height.
        /// </summary>
        public Rectangle DerivedArea() {
            Vector2 absolutePosition = DerivedPosition();
            return new Rectangle((int)absolutePosition.X, (int)absolutePosition.Y, Width, Height);
        }

        /// <summary>
        /// Derived pixel place position of this container inside the root container.
        /// Given a container has the right absolute and relative settings inside its parent, this will return the top left corner of the container.
        /// </summary>
        public Vector2 DerivedPosition() {
            Container focus = this;
            Vector2 final = Vector2.Zero;
            while (focus != null) {
                // Sums the aligned Position of every ancestor to reach root space. Scale from a
                // ScreenAnchor is not applied here, so the result is in the anchor's unscaled
                // space.
                final += focus.Position;
                focus = focus.Parent;
            }
            return final;
        }

        /// <summary>
        /// The center of the container area.
        /// </summary>
        public Vector2 Center { get { return DerivedPositionInside(Align.Center); } }

        /// <summary>
        /// Gives a position inside the container starting at the given align position (e.g. if align left, returns the left-center of this container).
        /// </summary>
        public Vector2 DerivedPositionInside(Align align) {
            return DerivedPosition() + GenericAlignment(align, Width, Height, 0, 0);
        } 

        /// <summary>
        /// A generic gui input handler for containers. Updates all children then checks itself and returns if found a click or if over.
        /// </summary>
        public virtual void InterfaceInput(InputState inputState, Vector2 adjustedMousePosition, ref bool anyClicked, ref bool anyOver) {
            if (!IgnoreInputChildren) {
                // Iterates children in reverse, last drawn first, so the topmost child gets the
                // click before those beneath it and before this container.
                for (int i = Children.Count - 1; i >= 0; i--) {
                    if (!Children[i].IgnoreInput) {
                        Children[i].InterfaceInput(inputState, adjustedMousePosition, ref anyClicked, ref anyOver);
                    }
                }
            }
            // Over is accumulated across the whole tree, so any hit anywhere sets it.
            anyOver = anyOver || IsOver(adjustedMousePosition);
            if (inputState.IsLeftMouseClickDown() && IsOver(adjustedMousePosition)) {
                // Only the first container hit in traversal order fires its click handler; parents
                // under a clicked child are skipped.
                if (anyClicked == false) {
                    anyClicked = true;
                    ExtraLeftMouseClickFunction?.Invoke(this);     
                }         
            }
        }

        /// <summary>
        /// Does the X and Y position fall under the hit area.
        /// </summary>
        public bool IsOver(Vector2 position) {
            return DerivedHitArea(HitAreaBuffer).Contains((int)position.X, (int)position.Y);
        }

        /// <summary>
        /// Updates itself and all of its children.
        /// </summary>
        public void UpdateAll(float elapsed, bool updateSelf) {
            // updateSelf lets a caller update only the children; the root's Update is skipped
            // without affecting them.
            if (!IgnoreUpdate && updateSelf) {
                Update(elapsed);
            }
            if (!IgnoreUpdateChildren) {
                for (int i = 0; i < Children.Count; i++) {
                    Children[i].UpdateAll(elapsed, true);
                }
            }
        }

        /// <summary>
        /// When called via UpdateAll, this method updates itself. Unlike the InterfaceInput process, this method doesn't call its children's update.
        /// </summary>
        public virtual void Update(float elapsed) {
            ExtraUpdateFunction?.Invoke(elapsed, this);
        }

        /// <summary>
        /// Draws this container and all children in the order of containers list.
        /// </summary>
        /// <remarks>Calls Draw on itself.</remarks>
        public void DrawAll(SpriteBatch spriteBatch, bool drawSelf) {
            // drawSelf false draws only the children, as ScreenAnchor does inside its own
            // Begin/End.
            if (drawSelf) {
                Draw(spriteBatch);
            }
            for (int i = 0; i < Children.Count; i++) {
                // IgnoreDraw is checked on children, not on the container DrawAll is called on.
                if (Children[i].IgnoreDraw) {
                    continue;
                }
                Children[i].DrawAll(spriteBatch, true);
            }
            if (drawSelf) {
                DrawOver(spriteBatch);
            }
        }

        /// <summary>
        /// Called by DrawAll to draw this container.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch) {
            // Skips the draw call entirely for the transparent default.
            if(BackgroundColor != Color.Transparent) {
                spriteBatch.Draw(PowerMain.BlankTexture, DerivedArea(), BackgroundColor * Alpha);
            }
            ExtraDrawFunction?.Invoke(spriteBatch, this);
        }

        public virtual void DrawOver(SpriteBatch spriteBatch) {
        }

        /// <summary>
        /// Draws the area around the container as a yellow outline.
        /// </summary>
        public void DrawDebugOutlines(SpriteBatch spriteBatch, PowerMain main) {
            // Ignored containers hide their whole subtree from outlines, matching DrawAll.
            if (!IgnoreDraw) {
                main.DrawLineSquare(spriteBatch, DerivedArea(), outlineSize, outlineSize, outlineColor);
                for (int i = 0; i < Children.Count; i++) {
                    Children[i].DrawDebugOutlines(spriteBatch, main);
                }
            }
        }
        
        /// <summary>
        /// Given a translation matrix (as absolute). Translation serves as an additive vector offset from the origin.
        /// </summary>
        public static Matrix DrawingMatrix(Vector2 translate, float scale) {
            // Scale first, then translate, so translate is in screen pixels and is not scaled.
            return Matrix.CreateScale(scale, scale, 1) * Matrix.CreateTranslation(translate.X, translate.Y, 0);
        }
        /// <summary>
        /// Inverts the DrawingMatrix, which is useful when you have mouse positional data from a container and translate and scale - but not
        /// within that container's space.
        /// </summary>
        public static Vector2 UndoDrawingMatrix(Vector2 translate, float scale, Vector2 position) {
            Matrix matrix = Matrix.CreateScale(scale) * Matrix.CreateTranslation(translate.X, translate.Y, 0);
            // The inverse maps screen to local space: (p - translate) / scale. A scale of 0 has no
            // inverse.
            matrix = Matrix.Invert(matrix);
            return Vector2.Transform(position, matrix);
        }
        
        /// <summary>
        /// Aligned vector to a parent container size based off the given align, parent width and height, width and height.
        /// </summary>
        public static Vector2 GenericAlignment(Align align, int parentWidth, int parentHeight, int width, int height) {
            float xAlign = 0, yAlign = 0;
            switch (align) {
                case Align.TopLeft: xAlign = 0f; yAlign = 0f; break;
                case Align.TopCenter: xAlign = 0.5f; yAlign = 0f; break;
                case Align.TopRight: xAlign = 1f; yAlign = 0f; break;
                case Align.Left: xAlign = 0f; yAlign = 0.5f; break;
                case Align.Center: xAlign = 0.5f; yAlign = 0.5f; break;
                case Align.Right: xAlign = 1f; yAlign = 0.5f; break;
                case Align.BottomLeft: xAlign = 0f; yAlign = 1f; break;
                case Align.BottomCenter: xAlign = 0.5f; yAlign = 1f; break;
                case Align.BottomRight: xAlign = 1f; yAlign = 1f; break;
                // Any Align value outside these nine throws.
                default: throw new Exception();
            }
            return GenericAlignment(xAlign, yAlign, parentWidth, parentHeight, width, height);
        }

        /// <summary>
        /// Given the same width and height and an align, returns the buffer in the appropriate inward axis direction.
        /// For example, an align center would return a zero'd vector since there is no inward buffer. But an align left 
        /// would return a vector where x is positive and y is zero. This is useful for adding inward screen buffers to align settings.
        /// </summary>
        public static Vector2 GenericInwardBuffer(Align align, int xBuffer, int yBuffer) {
            switch (align) {
                case Align.TopLeft: return new Vector2(xBuffer, yBuffer);
                    
                case Align.TopCenter: return new Vector2(0, yBuffer);
                    
                case Align.TopRight: return new Vector2(-xBuffer, yBuffer);
                    
                case Align.Left: return new Vector2(xBuffer, 0);
                    
                case Align.Center: return new Vector2(0, 0);
                    
                case Align.Right: return new Vector2(-xBuffer, 0);
                    
                case Align.BottomLeft: return new Vector2(xBuffer, -yBuffer);
                    
                case Align.BottomCenter: return new Vector2(0, -yBuffer);
                    
                case Align.BottomRight: return new Vector2(-xBuffer, -yBuffer);
                // Any Align value outside these nine throws.
                default: throw new Exception();
            }
        }

        protected static float OnAlignRelativeX(Align align) {
            switch (align) {
                case Align.Left: case Align.TopLeft: case Align.BottomLeft: return 0;
                case Align.Center: case Align.TopCenter: case Align.BottomCenter: return 0.5f;
                case Align.Right: case Align.TopRight: case Align.BottomRight: return 1;
                default: throw new Exception();
            }
        }
        protected static float OnAlignRelativeY(Align align) {
            switch (align) {
                case Align.TopLeft: case Align.TopCenter: case Align.TopRight: return 0;
                case Align.Left: case Align.Center: case Align.Right: return 0.5f;
                case Align.BottomLeft: case Align.BottomCenter: case Align.BottomRight: return 1;
                default: throw new Exception();
            }
        }

        /// <summary>
        /// Offset of an item of the given size inside its parent, placed at the given ratios of the remaining parent space.
        /// </summary>
        protected static Vector2 GenericAlignment(float relativeX, float relativeY, int parentWidth, int parentHeight, int width, int height) {
            // The ratio is applied to the free space (parent minus item), and the result is
            // truncated to whole pixels. Example: (800 - 200) * 0.5 = 300.
            return new Vector2((int)((parentWidth - width) * relativeX), (int)((parentHeight - height) * relativeY));
        }
    }
}
