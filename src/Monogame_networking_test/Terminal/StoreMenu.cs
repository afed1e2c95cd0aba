/*
 * Store browser that shows one StoreItem at a time: Left and Right page through the collection,
 * while an embedded Buy/Exit Menu takes Up and Down. update returns the shown item when Enter is
 * pressed on Buy, sets the caller's menuState back to main on Exit, and returns null otherwise.
 * draw renders the picture, paging arrows, price, backpack credits, a word-wrapped description and
 * the action menu, and marks guns already in the backpack as bought. The item list must be
 * non-empty, with pictures loaded, before update or draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Sprite_classes;
using System;
using System.Collections.Generic;

namespace Monogame_networking_test.Terminal {
    public class StoreMenu {
        public enum itemPosition { first, middle, last }

        public string title;
        public StoreItemCollection items = new StoreItemCollection();

        public int selectedItem = 0;
        SpriteFont titleFont, menuFont;
        string printRow;
        /// <summary>
        /// Longer description text is cut into rows of at most 29 characters; a remainder of up to
        /// 30 prints whole.
        /// </summary>
        int maxRowLength = 30;
        public Point pos = new Point(50, 30);
        /// <summary>
        /// Where selectedItem sits in the list, set by update and read by draw to choose which
        /// paging arrows appear.
        /// </summary>
        itemPosition itemPos = itemPosition.first;
        Menu actionMenu;
        public StoreMenu(Point screenPos, SpriteFont spriteFontTitle, SpriteFont spriteFontMenu) {
            pos = screenPos;
            titleFont = spriteFontTitle;
            menuFont = spriteFontMenu;
            // Starts on Exit, index 1. reset leaves it alone, so the Buy/Exit choice carries over
            // between visits.
            actionMenu = new Menu(new Point(440, 450), spriteFontTitle, spriteFontMenu);
            actionMenu.title = "";
            actionMenu.items.Add("Buy");
            actionMenu.items.Add("Exit");
            actionMenu.selectedItem = 1;
        }
        public void reset() {
            selectedItem = 0;
        }
        public StoreItem update(KeyboardState keyState, KeyboardState lastKeyState, ref InGameTerminal.TerminalMenuState menuState) {
            if (keyState.IsKeyDown(Keys.Left) && !lastKeyState.IsKeyDown(Keys.Left)) {
                selectedItem--;
            }
            else if (keyState.IsKeyDown(Keys.Right) && !lastKeyState.IsKeyDown(Keys.Right)) {
                selectedItem++;
            }
            // The clamp also sets the arrow state; a single-item list counts as first, and draw
            // shows no arrow for it.
            if (selectedItem <= 0) {
                selectedItem = 0;
                itemPos = itemPosition.first;
            }
            else if(selectedItem >= items.items.Count - 1) {
                selectedItem = items.items.Count - 1;
                itemPos = itemPosition.last;
            }
            else {
                itemPos = itemPosition.middle;
            }
            // Both menus read the same keys each frame; Enter is checked after actionMenu.update,
            // so it acts on the choice made in this frame.
            actionMenu.update(keyState,lastKeyState);
            if(keyState.IsKeyDown(Keys.Enter) && !lastKeyState.IsKeyDown(Keys.Enter)) {
                switch (actionMenu.selectedItem) {
                    case 0:
                        return items.items[selectedItem];
                    case 1:
                        menuState = InGameTerminal.TerminalMenuState.main;
                        break;
                }
            }
            return null;
        }
        public void draw(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice,PlayerBackpack backpack) {
            spriteBatch.DrawString(titleFont, title, new Vector2(pos.X, pos.Y), Color.LawnGreen);
            Color weaponShopColor = Color.LawnGreen;
            // Only gun items are checked: the picture turns DarkOliveGreen when a backpack gun has
            // the same typeIndex, and that colour also brings up the Bought label.
            if (items.items[selectedItem].itemType == StoreItem.ItemTypes.gun) {
                foreach (Gun ownedGun in backpack.guns) {
                    if (ownedGun.storeInfo.typeIndex == items.items[selectedItem].typeIndex) {
                        weaponShopColor = Color.DarkOliveGreen;
                    }
                }
            }
            spriteBatch.Draw(items.items[selectedItem].picture, new Rectangle(pos.X + 10,pos.Y - 50,items.items[selectedItem].picture.Width,items.items[selectedItem].picture.Height),weaponShopColor);
            // The unflipped arrow at pos.X + 683 shows that later items follow, the flipped one at
            // pos.X - 21 that earlier ones exist; with the origin at half the arrow's size, these
            // positions are the arrow's centre.
            switch (itemPos) {
                case itemPosition.first:
                    if (items.items.Count > 1) {
                        spriteBatch.Draw(items.arrow, new Rectangle(pos.X + 683, pos.Y + 190, items.arrow.Width, items.arrow.Height), new Rectangle(0, 0, items.arrow.Width, items.arrow.Height), weaponShopColor, 0.0f, new Vector2(items.arrow.Width / 2, items.arrow.Height / 2), SpriteEffects.None, 0.0f);
                    }
                    break;
                case itemPosition.middle:
                    spriteBatch.Draw(items.arrow, new Rectangle(pos.X - 21, pos.Y + 190, items.arrow.Width, items.arrow.Height), new Rectangle(0, 0, items.arrow.Width, items.arrow.Height), weaponShopColor, 0.0f, new Vector2(items.arrow.Width / 2, items.arrow.Height / 2), SpriteEffects.FlipHorizontally, 0.0f);
                    spriteBatch.Draw(items.arrow, new Rectangle(pos.X + 683, pos.Y + 190, items.arrow.Width, items.arrow.Height), new Rectangle(0, 0, items.arrow.Width, items.arrow.Height), weaponShopColor, 0.0f, new Vector2(items.arrow.Width / 2, items.arrow.Height / 2), SpriteEffects.None, 0.0f);
                    break;
                case itemPosition.last:
                    spriteBatch.Draw(items.arrow, new Rectangle(pos.X - 21, pos.Y + 190, items.arrow.Width, items.arrow.Height), new Rectangle(0, 0, items.arrow.Width, items.arrow.Height), weaponShopColor, 0.0f, new Vector2(items.arrow.Width / 2, items.arrow.Height / 2), SpriteEffects.FlipHorizontally, 0.0f);
                    break;
            }
            if (weaponShopColor == Color.DarkOliveGreen) {
                spriteBatch.DrawString(titleFont, "Bought", new Vector2(pos.X + 250, pos.Y + 160), Color.LawnGreen);
            }
            spriteBatch.DrawString(menuFont, "Price: " + items.items[selectedItem].price.ToString() + " cr", new Vector2(pos.X + 330, pos.Y + 320), Color.LawnGreen);
            spriteBatch.DrawString(menuFont, "Your credit limit is: " + backpack.credits.ToString() + " cr", new Vector2(pos.X + 330, pos.Y + 350), Color.LawnGreen);
            // Rows break at the last space within the first maxRowLength - 1 characters. For
            // "Heavy rifle with long range and high damage", the first 29 characters end in "range
            // a" and the last space is at 27, so the row is "Heavy rifle with long range" and "
            // and high damage" follows with its leading space. Text with no such space is cut at
            // 29 characters. Rows step down 20 pixels, and an empty description still draws one
            // empty row.
            string descriptionText = items.items[selectedItem].description;
            //split description into several rows
            int j = 0;
            do {
                if (descriptionText.Length > maxRowLength) {
                    printRow = descriptionText.Substring(0, maxRowLength - 1);
                    int spacePos = printRow.LastIndexOf(" ");
                    if (spacePos > 0) {
                        printRow = descriptionText.Substring(0, spacePos);
                        descriptionText = descriptionText.Remove(0,spacePos);
                    }
                    else {
                        descriptionText = descriptionText.Remove(0,maxRowLength - 1);
                    }
                }
                else {
                    printRow = descriptionText;
                    descriptionText = "";
                }
                spriteBatch.DrawString(menuFont, printRow, new Vector2(pos.X + 30, pos.Y + 320 + j * 20), Color.LawnGreen);
                j++;
            }
            while (descriptionText != "");
            // The action menu is placed relative to pos on every draw, replacing the position
            // given in the constructor.
            actionMenu.pos = new Point(pos.X + 605, pos.Y + 270);
            actionMenu.draw(spriteBatch, graphicsDevice);
        }
    }
}
