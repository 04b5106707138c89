using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Power;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    /// <summary>
    /// Delegate for button callbacks
    /// </summary>
    /// <param name="button"></param>
    public delegate void ButtonCallback(Button button);

}
