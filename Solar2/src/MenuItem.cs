/*
 * A menu entry that reacts to the pointer and can be selected. Pointer positions are tested
 * against a rectangular hit area. The result drives a highlight state and selection, which play
 * optional audio cues and run a callback. The hit area is either sized from the text box plus
 * buffers or set explicitly. In both cases it copies Position at build time, so it has to be
 * rebuilt after Position moves. Update advances the eased highlight value, and Draw renders the
 * text box at Position. Two static helpers find the widest and tallest items in a list for layout.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// Parameterless callback, run by Selected after the selection cue.
    /// </summary>
    public delegate void MenuItemSelected();

    public class MenuItem
    {
        private AudioManager audioManager;
        private string onHighlightedCue;
        private string onSelectedCue;

        public TextBox TextBox = null;
        public Vector2 Position = Vector2.Zero;
        public string Description = null;
        public EasedFloat HighlightTransition = new EasedFloat(1, Ease.quadEaseInOut);
        /// <summary>
        /// Compared against the raw mouse position, truncated to int. It holds Position as it was
        /// when HitAreaOnTextBox or HitAreaOnSet last ran.
        /// </summary>
        public Rectangle HitArea = Rectangle.Empty;

        /// <summary>
        /// Remembers the last state passed to SetHighlighted, so the transition and cue fire only
        /// when the state changes.
        /// </summary>
        protected bool isHighlighted = false;
        private MenuItemSelected callback = null;

        public MenuItem(MenuItemSelected callback)
        {
            this.callback = callback;
            // Starts the highlight value at 0, which matches isHighlighted starting false.
            HighlightTransition.AbsoluteValue = 0;
        }

        #region Sound

        /// <summary>
        /// Until this is called, both Play methods do nothing because audioManager is null.
        /// </summary>
        public void SetAudio(AudioManager audioManager, string onHighlightedCue, string onSelectedCue)
        {
            this.audioManager = audioManager;
            this.onHighlightedCue = onHighlightedCue;
            this.onSelectedCue = onSelectedCue;
        }

        public void PlayHighlightedCue()
        {
            // A missing manager, an unset cue name or a cue the manager does not contain all skip
            // playback without error.
            if (audioManager != null && onHighlightedCue != null && audioManager.ContainsCue(onHighlightedCue))
            {
                audioManager.PlayBasicCue(onHighlightedCue);
            }
        }

        public void PlaySelectedCue()
        {
            if (audioManager != null && onSelectedCue != null && audioManager.ContainsCue(onSelectedCue))
            {
                audioManager.PlayBasicCue(onSelectedCue);
            }
        }

        #endregion end Sound

        # region Update check stuff

        /// <summary>
        /// Virtual, so subclasses can change how the pointer state is handled. Highlight follows
        /// the pointer on every call.
        /// </summary>
        public virtual void MouseInput(Vector2 mousePosition, bool mouseClickedUp, bool mouseClickedDown, bool mouseDown)
        {
            bool isRollover = MouseOver(mousePosition);

            // SetHighlighted only reacts to a change, so calling this every frame plays the
            // highlight cue once, on entry.
            SetHighlighted(isRollover);

            // Selection fires on button release over the item, not on press.
            if (isRollover && mouseClickedUp) Selected();
        }

        public bool MouseOver(Vector2 mousePosition)
        {
            return HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
        }

        /// <summary>
        /// Returns true only when the item was selected, so a caller looping over items can stop at
        /// the first hit.
        /// </summary>
        public bool MouseClicked(Vector2 mousePosition, bool mouseClicked)
        {
            if (MouseOver(mousePosition) && mouseClicked)
            {
                Selected();
                return true;
            }
            return false;
        }

        #endregion

        public void Selected()
        {
            PlaySelectedCue();
            // The callback may be null; the cue still plays.
            if (callback != null) callback();
        }

        public Vector2 TextSize()
        {
            if (TextBox == null)
            {
                // Without a text box the hit area size stands in, so WidestWidth and HighestHeight
                // still work for such items.
                return new Vector2(HitArea.Width, HitArea.Height);
            }
            else
            {
                return TextBox.TextSize();
            }
        }

        public void HitAreaOnTextBox(int buffer)
        {
            HitAreaOnTextBox(buffer, buffer, buffer, buffer);
        }

        /// <summary>
        /// Requires TextBox to be set. Example: text 100x20, Position (50,30), all buffers 5 gives
        /// a rectangle at (45,25) sized 110x30.
        /// </summary>
        public void HitAreaOnTextBox(int bufferLeft, int bufferRight, int bufferUp, int bufferDown)
        {
            Vector2 textSize = TextBox.TextSize();
            HitArea = new Rectangle(0, 0, (int)textSize.X, (int)textSize.Y);
            HitArea.X += (int)Position.X;
            HitArea.Y += (int)Position.Y;
            HitArea.X -= bufferLeft;
            HitArea.Y -= bufferUp;
            HitArea.Width += bufferLeft + bufferRight;
            HitArea.Height += bufferUp + bufferDown;
        }

        /// <summary>
        /// Example: Position (50,30), xAdd -10, yAdd 0, width 80, height 40 gives a rectangle at
        /// (40,30) sized 80x40.
        /// </summary>
        public void HitAreaOnSet(int xAdd, int yAdd, int width, int height)
        {
            HitArea = Rectangle.Empty;
            HitArea.X += (int)Position.X;
            HitArea.Y += (int)Position.Y;
            HitArea.X += xAdd;
            HitArea.Y += yAdd;
            HitArea.Width = width;
            HitArea.Height = height;
        }

        public virtual void SetHighlighted(bool newIsHighlighted)
        {
            if (newIsHighlighted && !isHighlighted)
            {
                // Writes the target value 1 to the transition, and Update moves it on with elapsed
                // time. The cue plays only on this off-to-on change.
                HighlightTransition.Value = 1;
                isHighlighted = newIsHighlighted;
                PlayHighlightedCue();
            }
            else if (!newIsHighlighted && isHighlighted)
            {
                HighlightTransition.Value = 0;
                isHighlighted = newIsHighlighted;
            }
        }

        public virtual void Update(float elapsed)
        {
            HighlightTransition.Update(elapsed);
        }

        /// <summary>
        /// Re-anchors the text box to Position on every draw, so moving Position moves the text
        /// without a rebuild. TextBox must be set.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet sheets, float alpha)
        {
            TextBox.Adjust = Position;
            TextBox.Draw(spriteBatch, sheets, alpha);
        }

        /// <summary>
        /// Takes the largest TextSize().X and truncates it. Example: widths 120.7 and 98 give 120.
        /// An empty list gives 0.
        /// </summary>
        public static int WidestWidth<T>(List<T> menuItems)
            where T: MenuItem
        {
            float widthWidth = 0;
            for (int i = 0; i < menuItems.Count; i++)
            {
                float width = menuItems[i].TextSize().X;
                if (width > widthWidth) widthWidth = width;
            }
            return (int)widthWidth;
        }

        public static int HighestHeight<T>(List<T> menuItems)
            where T : MenuItem
        {
            // Same scan as WidestWidth but on the Y size; an empty list gives 0.
            float highestHeight = 0;
            for (int i = 0; i < menuItems.Count; i++)
            {
                float height = menuItems[i].TextSize().Y;
                if (height > highestHeight) highestHeight = height;
            }
            return (int)highestHeight;
        }
    }
}
