/*
 * Runs the in-game terminal: a main menu that opens a weapon store, a supplies store or a floor
 * map, and the purchase logic that spends the backpack's credits. update is called each frame with
 * the shared game mode by reference. It resets the terminal when entered from another mode, feeds
 * edge-detected keys to the active menu and applies any StoreItem that StoreMenu.update returns.
 * draw follows menuState to show the matching screen. loadContent must run first, since it creates
 * the menus and loads the fonts, sounds and background they use.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Monogame_networking_test.Map_classes;
using Microsoft.Xna.Framework;
using Monogame_networking_test.Sprite_classes;
using static Monogame_networking_test.Framework.GameFramework;

namespace Monogame_networking_test.Terminal {
    public class InGameTerminal {
        string backGroundName = "terminal_HUD_bkg800x600_1-02";
        string spriteFontName = "spriteFontTerminal";
        string spriteFontTitleName = "spriteFontTitle";
        string sndCheckoutName = "sndStoreCheckout";
        string sndDeniedName = "sndMenuDenied";

        Texture2D backGround;
        SpriteFont spriteFont, spriteFontTitle;
        SoundEffect sndCheckout, sndDenied;

        /// <summary>
        /// Game mode seen at the end of the previous update; comparing against it tells the next
        /// update whether the terminal has just been opened.
        /// </summary>
        mode lastGameMode;

        /// <summary>
        /// Selects which screen update and draw handle; weapons and supplies share the one
        /// StoreMenu, refilled with different items when chosen.
        /// </summary>
        public enum TerminalMenuState { main, login, supplies, floorMap, weapons }
        TerminalMenuState menuState = TerminalMenuState.main;

        /// <summary>
        /// Counter for the blinking player marker, advanced once per floor-map draw.
        /// </summary>
        int blink = 0;

        /// <summary>
        /// Keys from the previous update, so Enter and arrow presses act once per press rather than
        /// on every frame they are held.
        /// </summary>
        KeyboardState lastKeyState;
        Menu mainMenu;
        StoreMenu storeMenu;
        /// <summary>
        /// The main menu entries' indexes 0 to 4 are the cases handled in update, so reordering
        /// them changes which action each entry triggers. The store collection is still empty when
        /// its loadContent runs, so that call loads the arrow texture.
        /// </summary>
        public void loadContent(ContentManager content) {
            backGround = content.Load<Texture2D>(backGroundName);
            spriteFont = content.Load<SpriteFont>(spriteFontName);
            spriteFontTitle = content.Load<SpriteFont>(spriteFontTitleName);
            sndCheckout = content.Load<SoundEffect>(sndCheckoutName);
            sndDenied = content.Load<SoundEffect>(sndDeniedName);
            mainMenu = new Menu(new Point(200, 200), spriteFontTitle, spriteFont);
            mainMenu.title = "Main menu";
            mainMenu.items.Add("Weapon supplies");
            mainMenu.items.Add("Utility supplies");
            mainMenu.items.Add("Floor map");
            mainMenu.items.Add("View Backpack");
            mainMenu.items.Add("Exit");

            storeMenu = new StoreMenu(new Point(180, 175), spriteFontTitle, spriteFont);
            storeMenu.items.loadContent(content);
        }
        public void update(KeyboardState keyState, ref mode gameMode, Level level, PlayerCharacter player) {
            // Entering from any other mode returns to the main screen with the first entries
            // selected, so the position from a previous visit is not kept.
            switch (lastGameMode) {
                case mode.inGameTerminal:
                    break;
                default:
                    mainMenu.selectedItem = 0;
                    storeMenu.selectedItem = 0;
                    menuState = TerminalMenuState.main;
                    break;
            }
            switch (menuState) {
                case TerminalMenuState.main:
                    mainMenu.update(keyState, lastKeyState);
                    // The Enter that picks a store also switches menuState in this frame, but the
                    // store's update first runs next frame, when lastKeyState still has Enter
                    // down, so the same press is not taken as Buy.
                    if (keyState.IsKeyDown(Keys.Enter) && !lastKeyState.IsKeyDown(Keys.Enter)) {
                        switch (mainMenu.selectedItem) {
                            case 0:
                                storeMenu.reset();
                                storeMenu.title = "Weapons";
                                // The list is rebuilt on each visit from the level's gun
                                // definitions, skipping guns without storeInfo. Each storeInfo
                                // records its index in guns, which later picks the definition to
                                // build from and matches owned guns; the definitions' own
                                // StoreItem objects are added, so the index is written onto them.
                                storeMenu.items.items.Clear();
                                for (int i = 0; i <= level.gunDefinitions.guns.Count - 1; i++) {
                                    if (level.gunDefinitions.guns[i].storeInfo != null) {
                                        level.gunDefinitions.guns[i].storeInfo.typeIndex = i;
                                        storeMenu.items.items.Add(level.gunDefinitions.guns[i].storeInfo);
                                    }
                                }
                                menuState = TerminalMenuState.weapons;
                                break;
                            case 1:
                                storeMenu.reset();
                                storeMenu.title = "Supplies";
                                storeMenu.items.items.Clear();
                                // Same rebuild for supplies, also leaving out items whose
                                // storeInfo has canBuy false.
                                for (int i = 0; i <= level.itemDefinitions.itemDefinitions.Count - 1; i++) {
                                    if(level.itemDefinitions.itemDefinitions[i].storeInfo != null && level.itemDefinitions.itemDefinitions[i].storeInfo.canBuy) {
                                        level.itemDefinitions.itemDefinitions[i].storeInfo.typeIndex = i;
                                        storeMenu.items.items.Add(level.itemDefinitions.itemDefinitions[i].storeInfo);
                                    }
                                }
                                menuState = TerminalMenuState.supplies;
                                break;
                            case 2:
                                menuState = TerminalMenuState.floorMap;
                                break;
                            case 3:
                                break;
                            // Exit hands control back to the game; lastGameMode then becomes game,
                            // so the next entry resets the terminal.
                            case 4:
                                gameMode = mode.game;
                                break;
                        }
                    }
                    break;
                case TerminalMenuState.floorMap:
                    if (keyState.IsKeyDown(Keys.Enter) && !lastKeyState.IsKeyDown(Keys.Enter)) {
                        menuState = TerminalMenuState.main;
                    }
                    break;
                case TerminalMenuState.weapons:
                    // A non-null result means Buy was confirmed on that item; Exit is handled
                    // inside StoreMenu.update by setting menuState back to main.
                    StoreItem gunToBuy = storeMenu.update(keyState, lastKeyState, ref menuState);
                    if (gunToBuy != null) {
                        bool alreadyOwned = false;
                        // A gun already in the backpack, matched by typeIndex, is refused with the
                        // denied sound and nothing is charged.
                        if (gunToBuy.itemType == StoreItem.ItemTypes.gun) {
                            foreach (Gun ownedGun in player.backPack.guns) {
                                if (ownedGun.storeInfo.typeIndex == gunToBuy.typeIndex) {
                                    sndDenied.Play();
                                    alreadyOwned = true;
                                    break;
                                }
                            }
                        }
                        if (!alreadyOwned) {
                            // A price equal to the credits is allowed and leaves 0. The new Gun is
                            // built from the level's definition at typeIndex, appended and made
                            // the current gun.
                            if (gunToBuy.price <= player.backPack.credits) {
                                player.backPack.credits -= gunToBuy.price;
                                Gun newGun = new Gun(level.gunDefinitions.guns[gunToBuy.typeIndex]);
                                player.backPack.guns.Add(newGun);
                                player.hasGun = true;
                                player.gun = player.backPack.guns[player.backPack.guns.Count - 1];
                                sndCheckout.Play();
                            }
                            else {
                                sndDenied.Play();
                            }
                        }
                    }
                    break;
                case TerminalMenuState.supplies:
                    StoreItem itemToBuy = storeMenu.update(keyState, lastKeyState, ref menuState);
                    if (itemToBuy != null) {
                        // Supplies are charged only if at least one effect changes something;
                        // otherwise the denied sound plays and credits stay as they were.
                        if (itemToBuy.price <= player.backPack.credits) {
                            MapItem mapItemDefinition = level.itemDefinitions.itemDefinitions[itemToBuy.typeIndex];
                            bool changedSomething = false;
                            // Bullets top up the current clip, capped at clipSize: with ammoLevel
                            // 8, clipSize 10 and 5 bullets, ammoLevel ends at 10.
                            if (mapItemDefinition.bullets > 0) {
                                if (player.gun.ammoLevel < player.gun.clipSize) {
                                    player.gun.ammoLevel = MathHelper.Clamp(player.gun.ammoLevel += mapItemDefinition.bullets, 0, player.gun.clipSize);
                                    changedSomething = true;
                                }
                            }
                            // Clips are all or nothing: with clipsLevel 2, maxClips 4 and 3 clips,
                            // 2 + 3 exceeds 4, so nothing is added and this effect does not count.
                            if (mapItemDefinition.clips > 0) {
                                if ((player.gun.clipsLevel + mapItemDefinition.clips) <= player.gun.maxClips) {
                                    player.gun.clipsLevel = MathHelper.Clamp(player.gun.clipsLevel += mapItemDefinition.clips, 0, player.gun.maxClips);
                                    changedSomething = true;
                                }
                            }
                            if (mapItemDefinition.health > 0.0f) {
                                if (player.life < player.startLife) {
                                    player.life = MathHelper.Clamp(player.life + mapItemDefinition.health, 0.0f, player.startLife);
                                    changedSomething = true;
                                }
                            }
                            // Keys are added with no cap, so a key item always counts as a change.
                            if (mapItemDefinition.keys>0) {
                                switch (mapItemDefinition.keyType) {
                                    case MapItem.KeyTypes.yellow:
                                        player.backPack.keysYellow += mapItemDefinition.keys;
                                        break;
                                    case MapItem.KeyTypes.blue:
                                        player.backPack.keysBlue += mapItemDefinition.keys;
                                        break;
                                    case MapItem.KeyTypes.red:
                                        player.backPack.keysRed += mapItemDefinition.keys;
                                        break;
                                }
                                changedSomething = true;
                            }
                            if (changedSomething == true) {
                                player.backPack.credits -= itemToBuy.price;
                                sndCheckout.Play();
                            }
                            else {
                                sndDenied.Play();
                            }
                        }
                        else {
                            sndDenied.Play();
                        }
                    }
                    break;
            }
            // Stored after every check so each edge test in this frame compared against the
            // previous frame's keys.
            lastKeyState = keyState;
            lastGameMode = gameMode;
        }
        /// <summary>
        /// The background is centred in the camera draw area, and both menu positions are
        /// recomputed from it on every draw, replacing the constructor values; with a draw area 800
        /// wide, mainMenu.pos.X is 400 - 280 = 120.
        /// </summary>
        public void draw(SpriteBatch spriteBatch, Map2D map, MapCamera camera, GraphicsDevice graphicsDevice, PlayerCharacter player) {
            spriteBatch.Draw(backGround, new Rectangle((camera.drawArea.Width - backGround.Width) / 2, (camera.drawArea.Height - backGround.Height) / 2, backGround.Width, backGround.Height), Color.White);
            spriteBatch.DrawString(spriteFontTitle, "Welcome to ExploreTech Mining", new Vector2((camera.drawArea.Width / 2) - 280, (camera.drawArea.Height / 2) - 280), Color.LawnGreen);
            mainMenu.pos = new Point((camera.drawArea.Width / 2) - 280, (camera.drawArea.Height / 2) - 200);
            storeMenu.pos = new Point((camera.drawArea.Width / 2) - 330, (camera.drawArea.Height / 2) - 200);
            switch (menuState) {
                case TerminalMenuState.main:
                    mainMenu.draw(spriteBatch, graphicsDevice);
                    break;
                case TerminalMenuState.weapons:
                    storeMenu.draw(spriteBatch, graphicsDevice, player.backPack);
                    break;
                case TerminalMenuState.supplies:
                    storeMenu.draw(spriteBatch, graphicsDevice, player.backPack);
                    break;
                case TerminalMenuState.floorMap:
                    drawFloorMap(spriteBatch, map, camera, graphicsDevice, player.sprite.location);
                    break;
            }
        }
        /// <summary>
        /// blink runs 1 to 20 with the real location, then 21 to 41 with Vector2.Zero passed
        /// instead, resetting to 0 after 41, so one cycle spans 41 draw calls. The map is centred
        /// on the draw area's midpoint.
        /// </summary>
        void drawFloorMap(SpriteBatch spriteBatch, Map2D map, MapCamera camera, GraphicsDevice graphicsDevice, Vector2 playerPos) {
            blink++;
            if (blink > 20) {
                playerPos = Vector2.Zero;
            }
            if (blink > 40) {
                blink = 0;
            }
            map.drawFloorMap(spriteBatch, camera, graphicsDevice, new Point(camera.drawArea.Width/2,camera.drawArea.Height/2), playerPos);
        }
    }
}
