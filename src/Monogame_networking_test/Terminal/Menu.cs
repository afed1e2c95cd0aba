/*
 * Vertical text menu with a red square marker beside the selected row. update moves the selection
 * with edge-detected Up and Down over the string items, clamps it to the list and returns the
 * selected text; updateFileMenu and drawFileMenu do the same over fileItems. The caller keeps the
 * previous keyboard state and sets the screen position through pos.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Main_menu;

namespace Monogame_networking_test.Terminal {
    public class Menu {
        public string title;
        public List<string> items = new List<string>();
        public List<FileName> fileItems = new List<FileName>();
        public List<string> tags = new List<string>();
        public int selectedItem;
        SpriteFont titleFont, menuFont;
        public Point pos = new Point(50, 50);
        public Color textColor;

        public Menu(Point screenPos, SpriteFont spriteFontTitle, SpriteFont spriteFontMenu) {
            pos = screenPos;
            titleFont = spriteFontTitle;
            menuFont = spriteFontMenu;
            textColor = Color.LawnGreen;
        }
        /// <summary>
        /// An empty string entry acts as a separator that a move steps over once more: with items
        /// A, "", B and B selected, Up goes to 1, finds "" and lands on 0. An empty entry at the
        /// first or last index is not skipped. The clamp keeps the index in 0 to Count - 1, so
        /// items must hold at least one entry.
        /// </summary>
        public string update(KeyboardState keyState, KeyboardState lastKeyState) {
            if (keyState.IsKeyDown(Keys.Up) && !lastKeyState.IsKeyDown(Keys.Up)) {
                selectedItem--;
                if (selectedItem > 0) {
                    if (items[selectedItem] == "") {
                        selectedItem--;
                    }
                }
            }
            else if (keyState.IsKeyDown(Keys.Down) && !lastKeyState.IsKeyDown(Keys.Down)) {
                selectedItem++;
                if (selectedItem < items.Count - 1) {
                    if (items[selectedItem] == "") {
                        selectedItem++;
                    }
                }
            }
            if (selectedItem < 0) {
                selectedItem = 0;
            }
            if (selectedItem > items.Count - 1) {
                selectedItem = items.Count - 1;
            }
            return items[selectedItem];
        }
        /// <summary>
        /// Shared by both draw methods and created on whichever draw call comes first.
        /// </summary>
        Texture2D rect;
        public void draw(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice) {
            spriteBatch.DrawString(titleFont, title, new Vector2(pos.X, pos.Y), textColor);
            for (int i = 0; i <= items.Count - 1; i++) {
                spriteBatch.DrawString(menuFont, items[i], new Vector2(pos.X + 10, pos.Y + 50 + i * 30), textColor);
            }
            // An opaque white 1x1 texture, made on the first draw call, is tinted red through the
            // color argument to draw the selection marker.
            if (rect == null) {
                rect = new Texture2D(graphicsDevice, 1, 1, false, SurfaceFormat.Color);
                rect.SetData(new[] { Color.White });
            }
            // Rows sit at pos.Y + 50 + i * 30, and the 10-pixel marker at pos.Y + 55 + i * 30, 15
            // pixels left of pos.X, so it lines up 5 pixels below each row's top.
            spriteBatch.Draw(rect, new Rectangle(pos.X - 15, pos.Y + 55 + (selectedItem * 30), 10, 10), new Rectangle(0, 0, 1, 1), Color.Red);
        }
        /// <summary>
        /// Same movement and clamping as update, over fileItems and without separator skipping.
        /// </summary>
        public FileName updateFileMenu(KeyboardState keyState, KeyboardState lastKeyState) {
            if (keyState.IsKeyDown(Keys.Up) && !lastKeyState.IsKeyDown(Keys.Up)) {
                selectedItem--;
            }
            else if (keyState.IsKeyDown(Keys.Down) && !lastKeyState.IsKeyDown(Keys.Down)) {
                selectedItem++;
            }
            if (selectedItem < 0) {
                selectedItem = 0;
            }
            if (selectedItem > fileItems.Count - 1) {
                selectedItem = fileItems.Count - 1;
            }
            return fileItems[selectedItem];
        }
        public void drawFileMenu(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice) {
            spriteBatch.DrawString(titleFont, title, new Vector2(pos.X, pos.Y), textColor);
            for (int i = 0; i <= fileItems.Count - 1; i++) {
                // Levels that are not built in show a "My Documents\" prefix before their name.
                if (fileItems[i].lvlType == FileName.LevelTypes.builtIn) {
                    spriteBatch.DrawString(menuFont, fileItems[i].level, new Vector2(pos.X + 10, pos.Y + 50 + i * 30), textColor);
                }
                else {
                    spriteBatch.DrawString(menuFont, "My Documents\\" + fileItems[i].level, new Vector2(pos.X + 10, pos.Y + 50 + i * 30), textColor);
                }
            }
            if (rect == null) {
                rect = new Texture2D(graphicsDevice, 1, 1, false, SurfaceFormat.Color);
                rect.SetData(new[] { Color.White });
            }
            spriteBatch.Draw(rect, new Rectangle(pos.X - 15, pos.Y + 55 + (selectedItem * 30), 10, 10), new Rectangle(0, 0, 1, 1), Color.Red);
        }
    }
}
