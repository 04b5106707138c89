using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Power.Graphics;
using Power;
using Microsoft.Xna.Framework.Graphics;
using Power.Graphics.Animations;

namespace Power
{
    /// <summary>
    /// Delegate for button callbacks
    /// </summary>
    /// <param name="button"></param>
    public delegate void ButtonCallback(Button button);

}
