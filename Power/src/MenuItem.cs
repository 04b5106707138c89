/*
 * A clickable, highlightable menu entry. Mouse input sets the highlight from whether the pointer
 * is inside HitArea, and a release over the item calls Selected, which plays an optional sound cue
 * and then invokes the callback. Highlight changes act only when the state flips, setting the
 * HighlightTransition value that Update advances. HitArea is computed on request from the text
 * box's rectangle offset by Position, so it has to be recomputed after either one moves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using System;
using System.Collections.Generic;
namespace Power
{
    public class MenuItem
    {
        public TextBox TextBox;
        public EasedFloat HighlightTransition = new EasedFloat(1.0f, Ease.quadEaseInOut);

        public Vector2 Position = Vector2.Zero;
        public Rectangle HitArea          = new Rectangle();

        public string Description = null;

        protected bool isHighlighted = false;
        private MenuItemSelected callback = null;

        private AudioManager audioManager = null;
        private string onHighlightedCue = null;
        private string onSelectedCue = null;

        public MenuItem(MenuItemSelected callback)
        {
            this.callback = callback;
            // Starts the transition at 0, matching isHighlighted being false.
            HighlightTransition.AbsoluteValue = 0.0f;
        }

        public void SetAudio(AudioManager audioManager, string onHighlightedCue, string onSelectedCue)
        {
            this.audioManager      = audioManager;
            this.onHighlightedCue   = onHighlightedCue;
            this.onSelectedCue      = onSelectedCue;
        }

        public virtual void MouseInput(Vector2 mousePosition, bool mouseClickedUp, bool mouseClickedDown, bool mouseDown)
        {
            bool mouseOver = MouseOver(mousePosition);
            SetHighlighted(mouseOver);

            // Selection fires on the release over the item, not on the press.
            if (mouseOver && mouseClickedUp)
            {
                Selected();
            }
        }

        public bool MouseOver(Vector2 mousePosition)
        {
            return HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
        }

        public bool MouseClicked(Vector2 mousePosition, bool mouseClicked)
        {
            if (MouseOver(mousePosition) && mouseClicked)
            {
                Selected();
                return true;
            }
            return false;
        }

        public void Selected()
        {
            PlaySelectedCue();

            if (callback != null)
                callback();
        }

        public void PlayHighlightedCue()
        {
            // A cue plays only when an audio manager was set, the cue name is not null and the
            // manager contains that cue. Otherwise nothing happens.
            if (audioManager != null && onHighlightedCue != null && audioManager.ContainsCue(onHighlightedCue))
                audioManager.PlayBasicCue(onHighlightedCue);
        }

        public void PlaySelectedCue()
        {
            if (audioManager != null && onSelectedCue != null && audioManager.ContainsCue(onSelectedCue))
                audioManager.PlayBasicCue(onSelectedCue);
        }

        public Vector2 TextSize()
        {
            // Without a text box, the hit area's size stands in for the text size.
            if (TextBox == null)
            {
                return new Vector2(HitArea.Width, HitArea.Height);
            }
            return TextBox.TextSize();
        }

        public void HitAreaOnTextBox(int buffer)
        {
            HitAreaOnTextBox(buffer, buffer, buffer, buffer);
        }

        public void HitAreaOnTextBox(int bufferLeft, int bufferRight, int bufferUp, int bufferDown)
        {
            // Needs TextBox to be set. Example: text rectangle (0, 0, 100, 20), Position (50, 200)
            // and buffer 5 give HitArea (45, 195, 110, 30).
            HitArea               = TextBox.DerivedTextRectangle();
            HitArea.X            += (int)Position.X;
            HitArea.Y            += (int)Position.Y;

            HitArea.X            -= bufferLeft;
            HitArea.Y            -= bufferUp;
            HitArea.Width        += bufferLeft + bufferRight;
            HitArea.Height       += bufferUp   + bufferDown;
        }

        public void HitAreaOnSet(int xAdd, int yAdd, int width, int height)
        {
            // Unlike HitAreaOnTextBox, only the origin comes from the text rectangle, or from zero
            // when there is no text box. The size is replaced by width and height.
            HitArea = TextBox == null ? Rectangle.Empty : TextBox.DerivedTextRectangle();
            HitArea.X            += (int)Position.X;
            HitArea.Y            += (int)Position.Y;

            HitArea.X            += xAdd;
            HitArea.Y            += yAdd;
            HitArea.Width        = width;
            HitArea.Height       = height;
        }

        public virtual void SetHighlighted(bool newIsHighlighted)
        {
            // Acts only on transitions, so the highlight cue plays once when the item becomes
            // highlighted, not on every frame it stays highlighted.
            if (newIsHighlighted && !isHighlighted)
            {
                HighlightTransition.Value = 1.0f;
                isHighlighted = newIsHighlighted;
                PlayHighlightedCue();
            }
            else if(!newIsHighlighted && isHighlighted)
            {
                HighlightTransition.Value = 0.0f;
                isHighlighted = newIsHighlighted;
            }
        }
    
        public virtual void Update(float elapsed)
        {
            HighlightTransition.Update(elapsed);
        }

        public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float alpha)
        {
            // Needs TextBox to be set.
            TextBox.Draw(spriteBatch, alpha, Position);
        }

        public static int WidestWidth<T>(List<T> menuItems) where T : MenuItem
        {
            // Returns 0 for an empty list. The float maximum is truncated toward zero by the cast.
            float largestWidth = 0;
            for (int i = 0; i < menuItems.Count; i++)
            {
                float width = menuItems[i].TextSize().X;
                if (width > largestWidth)
                    largestWidth = width;
            }

            return (int)largestWidth;
        }

        public static int HighestHeight<T>(List<T> menuItems) where T : MenuItem
        {
            float largestHeight = 0;
            for (int i = 0; i < menuItems.Count; i++)
            {
                float height = menuItems[i].TextSize().Y;
                if (height > largestHeight)
                    largestHeight = height;
            }

            return (int)largestHeight;
        }
    }
}
