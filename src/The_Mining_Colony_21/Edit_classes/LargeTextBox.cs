/*
 * Keeps a string and a screen position, and draws that string in wheat at that position with the
 * font passed to each draw call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace The_Mining_Colony_21.Edit_classes
{
    public class LargeTextBox
    {
        public string text;
        public Vector2 location;

        public LargeTextBox(string _text, Vector2 _location)
        {
            text = _text;
            location = _location;
        }
        public void draw(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, SpriteFont spriteFont)
        {
            spriteBatch.DrawString(spriteFont, text,location, Color.Wheat);
        }
    }
}
