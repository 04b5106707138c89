using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Power
{
    /// <summary>
    /// The delegate for any input event in a container
    /// </summary>
    /// <param name="container"></param>
    public delegate void ContainerInput(Container container);
    /// <summary>
    /// The delegate for any update in a container
    /// </summary>
    /// <param name="elapsed"></param>
    /// <param name="container"></param>
    public delegate void ContainerUpdate(float elapsed, Container container);
    /// <summary>
    /// The delegate for any draw event in a container
    /// </summary>
    /// <param name="spriteBatch"></param>
    /// <param name="container"></param>
    public delegate void ContainerDraw(SpriteBatch spriteBatch, Container container);
}
