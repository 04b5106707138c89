using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using Microsoft.Xna.Framework.Input;

namespace Power
{
    /// <summary>
    /// Delegate for slider box callbacks
    /// </summary>
    /// <param name="sliderBox"></param>
    public delegate void SliderDefaultCallback(SliderBox sliderBox);
}
