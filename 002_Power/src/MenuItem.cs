/*
 * Models one clickable menu entry: a text box drawn at Position, a screen-space HitArea for mouse
 * tests, an eased highlight value and a selection callback. Menu code places the item and builds
 * HitArea with one of the HitArea methods. Each frame it feeds mouse state to MouseInput or
 * MouseClicked, advances Update and calls Draw. Highlight changes and selection play optional cues
 * set through SetAudio, and selection ends in the callback. The static helpers measure a list of
 * items so a menu can size itself to its largest entry.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SpriteSheetRuntime;

namespace Power
{
    public class MenuItem
    {
        private AudioManager audioManager;
        private string onHighlightedCue;
        private string onSelectedCue;

        public TextBox TextBox;
        /// <summary>
        /// Eases over one second with quadratic in-out; SetHighlighted assigns Value 1 or 0 and
        /// Update advances it by elapsed time.
        /// </summary>
        public EasedFloat HighlightTransition;
        public Vector2 Position;
        /// <summary>
        /// Hover and click tests use this rectangle in whole pixels; while it is empty nothing hits
        /// it, so a HitArea method must fill it in first.
        /// </summary>
        public Rectangle HitArea;
        public String Description;

        protected bool isHighlighted;
        private MenuItemSelected callback;

        public MenuItem(MenuItemSelected callback)
        {
            const float highlightTime = 1.0f;
            EaseFunction ease = Ease.quadEaseInOut;

            this.HighlightTransition = new EasedFloat(highlightTime, ease);

            this.Position = Vector2.Zero;
            this.HitArea = Rectangle.Empty;
            
            this.callback = callback;
            this.HighlightTransition.AbsoluteValue = 0.0f;
        }

        public void SetAudio(AudioManager audioManager, string onHighlightedCue, string onSelectedCue)
        {
            this.audioManager = audioManager;
            this.onHighlightedCue = onHighlightedCue;
            this.onSelectedCue = onSelectedCue;
        }

        public void PlayHighlightedCue()
        {
            // A missing manager or cue skips the sound, so items work without SetAudio.
            if (audioManager != null && onHighlightedCue != null)
                audioManager.PlayBasicCue(onHighlightedCue);
        }

        public void PlaySelectedCue()
        {
            if (audioManager != null && onSelectedCue != null)
                audioManager.PlayBasicCue(onSelectedCue);
        }
        
        

        //the function will automatically call selected and behave as a delegate.
        public virtual void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            // Highlight follows the pointer on every call, so moving off the item clears it; a
            // click only selects when it lands inside HitArea.
            bool mouseOver = MouseOver(mousePosition);

            SetHighlighted(mouseOver);

            if (mouseOver)
            {
                if (mouseClicked)
                {
                    Selected();
                }
            }
        }

        public bool MouseOver(Vector2 mousePosition)
        {
            return HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
        }

        /// <summary>
        /// Selects on a click inside HitArea without touching the highlight, returning true only in
        /// that case.
        /// </summary>
        public bool MouseClicked(Vector2 mousePosition, bool mouseClicked)
        {
            if (MouseOver(mousePosition))
            {
                if (mouseClicked)
                {
                    Selected();
                    return true;
                }
            }
            return false;
        }

        public void Selected()
        {
            // The cue starts before the callback runs.
            PlaySelectedCue();
            
            if (callback != null)
            {
                callback();
            }
        }

        public Vector2 TextSize()
        {
            // Without a text box the hit area size stands in for the text size.
            if (this.TextBox == null) return new Vector2(HitArea.Width, HitArea.Height);

            Vector2 textSize;
            if (!String.IsNullOrEmpty(this.TextBox.Text))
            {
                textSize = this.TextBox.Font.MeasureString(this.TextBox.Text);
            }
            else
            {
                // An empty Text falls back to measuring TextBuilder.
                textSize = this.TextBox.Font.MeasureString(this.TextBox.TextBuilder);
            }

            //account for the transform set on the textbox
            textSize.X *= this.TextBox.Scale.X;
            // Example: text measuring 80 by 20 with Scale (1.5, 1.5) reports 120 by 30.
            textSize.Y *= this.TextBox.Scale.Y;

            return textSize;
        }

        public void HitAreaOnTextBox(int buffer)
        {
            HitAreaOnTextBox(buffer,buffer,buffer,buffer);
        }

        /// <summary>
        /// Requires TextBox to be set. Example: a bounding rectangle (0, 0, 100, 20) at Position
        /// (50, 30) with all buffers 5 becomes (45, 25, 110, 30).
        /// </summary>
        public void HitAreaOnTextBox(int bufferLeft, int bufferRight, int bufferUp, int bufferDown)
        {
            this.HitArea = this.TextBox.BoundingRectangle();
            this.HitArea.X += (int)this.Position.X;
            this.HitArea.Y += (int)this.Position.Y;
            this.HitArea.X -= bufferLeft;
            this.HitArea.Y -= bufferUp;
            this.HitArea.Width += (bufferLeft + bufferRight);
            this.HitArea.Height += (bufferUp + bufferDown);
        }

        public void HitAreaOnSet(int xAdd, int yAdd, int width, int height)
        {
            // Only the corner comes from the text box; width and height replace the size outright,
            // and with no text box the corner is Position plus the offsets.
            this.HitArea = this.TextBox == null ? Rectangle.Empty : this.TextBox.BoundingRectangle();
            this.HitArea.X += (int)this.Position.X;
            this.HitArea.Y += (int)this.Position.Y;
            this.HitArea.X += xAdd;
            this.HitArea.Y += yAdd;
            this.HitArea.Width = width;
            this.HitArea.Height = height;
        }

        public virtual void SetHighlighted(bool newIsHighlighted)
        {
            // Only the rising edge plays the highlight cue, so hovering across many frames plays
            // it once.
            if (newIsHighlighted && !isHighlighted)
            {
                this.HighlightTransition.Value = 1;
                this.isHighlighted = newIsHighlighted;
                PlayHighlightedCue();
            }
            else if (!newIsHighlighted && isHighlighted)
            {
                this.HighlightTransition.Value = 0;
                this.isHighlighted = newIsHighlighted;
            }
        }

        public virtual void Update(float elapsed)
        {
            HighlightTransition.Update(elapsed);
        }
        
        public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float alpha)
        {             
            TextBox.Draw(spriteBatch, Position, alpha);
        }

        /// <summary>
        /// Returns the largest scaled text width truncated to int; an empty list gives 0.
        /// </summary>
        public static int WidestWidth<T>(List<T> menuItems) where T : MenuItem
        {
            float widestX = 0.0f;
            for (int i = 0; i < menuItems.Count; i++)
            {
                T item = menuItems[i];

                float width = item.TextSize().X;
                if (width > widestX) widestX = width;
            }

            return (int)widestX;
        }

        /// <summary>
        /// Same as WidestWidth, over heights.
        /// </summary>
        public static int HighestHeight<T>(List<T> menuItems) where T : MenuItem
        {
            float highestY = 0;
            for (int i = 0; i < menuItems.Count; i++)
            {
                T item = menuItems[i];

                float height = item.TextSize().Y;
                if (height > highestY) highestY = height;
            }

            return (int)highestY;
        }
    }
}
