/*
 * Gathers typed keys into a text buffer across frames and hands the buffer back once Enter is
 * held. It also draws an input bar just above the bottom menu, with a colour-cycling prompt for
 * saving a level or naming the next one. The caller passes this frame's and last frame's keyboard
 * states so each key counts once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Map_classes;
using System.Collections.Generic;
using The_Mining_Colony_21;


namespace The_Mining_Colony_21.Edit_classes
{
    public class TextBox
    {
        /// <summary>
        /// Frame counter from 1 to 50, reset inside draw, that sets the prompt's colour.
        /// </summary>
        int blink = 0;
        string textBuffer = "";
        /// <summary>
        /// Returns "" every frame until Enter is down, then the whole buffer. The buffer is never
        /// cleared here, so the same text comes back on each frame that Enter stays held.
        /// </summary>
        public string inputText(KeyboardState keyState, KeyboardState lastKeyState)
        {
            if (!keyState.IsKeyDown(Keys.Enter))
            {
                foreach (Keys key in keyState.GetPressedKeys())
                {
                    // Only keys that were up in the last state are added, so holding a key types
                    // it once.
                    if (!lastKeyState.IsKeyDown(key))
                    {
                        if(key == Keys.Back)
                        {
                            if(textBuffer.Length > 0)
                            {
                                textBuffer = textBuffer.Remove(textBuffer.Length - 1);
                            }
                        }
                        else if (key == Keys.Space)
                        {
                            textBuffer += " ";
                        }
                        else if (key.ToString().Length == 2 && key.ToString()[0] == 'D')
                        {
                            textBuffer += key.ToString()[key.ToString().Length - 1].ToString();
                        }
                        else
                        {
                            textBuffer += key.ToString();
                        }
                    }
                }
                return "";
            }
            else
            {
                return textBuffer;
            }
        }
        Texture2D whitePixel;
        public void draw(SpriteBatch spriteBatch,GraphicsDevice graphicsDevice, SpriteFont spriteFont, Level level, MapCamera camera, int menuHeight, bool isSaving, bool isEnteringNextLevel)
        {
            // The opaque white pixel is made on the first draw and kept.
            if (whitePixel == null)
            {
                whitePixel = new Texture2D(graphicsDevice, 1, 1);
                whitePixel.SetData(new[] { Color.White });
            }

            // The bar's top is (tilesHigh - menuHeight) * tileHeight - 20. For example, with 30, 4
            // and 32 that gives 812. The bar is a 200 by 20 brown box with a red top and right
            // edge.
            spriteBatch.Draw(whitePixel, new Rectangle(0, (camera.tilesHigh - menuHeight) * level.map.tileHeight - 20, 200, 20), Color.Brown);
            spriteBatch.Draw(whitePixel, new Rectangle(0, (camera.tilesHigh - menuHeight) * level.map.tileHeight - 20, 200, 1), Color.Red);
            spriteBatch.Draw(whitePixel, new Rectangle(200, (camera.tilesHigh - menuHeight) * level.map.tileHeight - 20, 1, 20), Color.Red);
            spriteBatch.DrawString(spriteFont, textBuffer, new Vector2(5, (camera.tilesHigh - menuHeight) * level.map.tileHeight - 15), Color.White);
            Color color = new Color();
            // After the first pass, blink runs from 1 to 50. Values 1 to 24 show wheat and 25 to
            // 50 show aqua.
            if(blink < 25)
            {
                color = Color.Wheat;
            }
            else
            {
                color = Color.Aqua;
            }
            if (blink >= 50)
            {
                blink = 0;
            }
            blink++;
            // The prompt sits 15 pixels above the bar. isSaving wins if both flags are set.
            if (isSaving)
            {
                spriteBatch.DrawString(spriteFont, "Enter level name in textbox:", new Vector2(20,(camera.tilesHigh - menuHeight) * level.map.tileHeight - 35), color);
            }
            else if (isEnteringNextLevel)
            {
                spriteBatch.DrawString(spriteFont, "Enter name of next level in textbox:", new Vector2(20, (camera.tilesHigh - menuHeight) * level.map.tileHeight - 35), color);
            }
        }
    }
}
