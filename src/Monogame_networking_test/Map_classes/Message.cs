/*
 * Shows a boxed text message centred on the camera's draw area and word-wraps it at draw time.
 * loadContent must run before draw, because it loads the background and font and derives the row
 * length and the position from them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace Monogame_networking_test.Map_classes
{
    public class Message
    {
        private string _message;
        private string _textureName;
        [XmlIgnore] private Texture2D _bkg;
        private int _maxRowLength;

        private SpriteFont _spriteFont;
        private string _spriteFontName;
        private Point _pos;

        public Message() { }

        public Message(string message, string bkgTextureName, string spriteFontName)
        {
            _message = message;
            _textureName = bkgTextureName;
            _spriteFontName = spriteFontName; 
        }

        public void loadContent(ContentManager content, MapCamera camera)
        {
            _bkg = content.Load<Texture2D>(_textureName);
            _spriteFont = content.Load<SpriteFont>(_spriteFontName);

            // Characters per row are the background width divided by the width of "w", minus 3;
            // for example, 600 px with a 12 px "w" gives 50 - 3 = 47.
            _maxRowLength = (int)(_bkg.Width / _spriteFont.MeasureString("w").X - 3);

            _pos.X = (camera.drawArea.Width - _bkg.Width) / 2;
            _pos.Y = (camera.drawArea.Height - _bkg.Height) / 2;
        }

        public void draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(_bkg, new Vector2(_pos.X, _pos.Y), Color.White);

            string message = _message;
            int rowCount = 0;
            // Each pass cuts at most _maxRowLength - 1 characters, backing up to the last space
            // when one exists past index 0, and that space stays at the start of the next row.
            // With a maximum of 10, "hello big world" draws "hello" and then " big world". The
            // do-while draws one row even when the message is empty.
            do
            {
                string row;
                if (message.Length > _maxRowLength)
                {
                    row = message.Substring(0, _maxRowLength-1);
                    int wPos = row.LastIndexOf(" ");
                    if (wPos > 0)
                    {
                        row = message.Substring(0, wPos);
                        message = message.Remove(0, wPos);
                    }
                    else
                        message = message.Remove(0, _maxRowLength-1);
                }
                else
                {
                    row = message;
                    message = "";
                }

                spriteBatch.DrawString(_spriteFont, row, new Vector2(_pos.X + 30, _pos.Y + (75 + rowCount * 20)), Color.LawnGreen);

                rowCount++;
            } while (message != "");
        }
    }
}
