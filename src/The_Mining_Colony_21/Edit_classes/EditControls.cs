/*
 * Runs the in-game level editor. Each frame, update and navigate read the keyboard and mouse, pan
 * the camera and, depending on menuState, edit the Level in place: map cell tiles and walkability,
 * spawn locations and live bad guys, and map items. A palette strip menuHeight tiles tall along
 * the bottom of the screen is drawn by draw and hit-tested by navigate. Both use the same
 * row-major index offset by menuStartTile, which menuPlus and menuMinus scroll one row at a time.
 * Placing a switch item records its cell in mapCellForTarget and enters selectTarget, where clicks
 * add target ids and Space turns it into a level exit that then asks for a level name through the
 * TextBox. Press detection depends on lastKeyState, lastMouseState and lastMenuState, which
 * navigate overwrites only at its very end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Main_menu;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Sprite_classes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using The_Mining_Colony_21.Sprite_classes;

namespace The_Mining_Colony_21.Edit_classes
{
    public class EditControls
    {
        /// <summary>
        /// Keys from the previous navigate call, used to act on a key only on the frame it goes
        /// down. It starts as the default state with every key released.
        /// </summary>
        private KeyboardState lastKeyState;
        /// <summary>
        /// Mouse from the previous frame, used for click edges, middle-drag deltas and wheel steps.
        /// It is seeded in the constructor because ScrollWheelValue is a running total, so a zeroed
        /// state would read as a large scroll on the first frame.
        /// </summary>
        private MouseState lastMouseState;

        /// <summary>
        /// Active palette. Space cycles tiles, characters and mapItems. selectTarget is entered
        /// only by placing a switch item and is left by Space or a right-click.
        /// </summary>
        public enum menuStateEnum { tiles = 1, characters, mapItems, selectTarget };
        public menuStateEnum menuState = menuStateEnum.tiles;
        /// <summary>
        /// menuState as it stood at the end of the previous navigate call. The next-level name
        /// entry waits until this is no longer selectTarget.
        /// </summary>
        public menuStateEnum lastMenuState = menuStateEnum.tiles;
        /// <summary>
        /// Cell of the switch placed most recently. Target selection and the next-level name entry
        /// both write into its item's switchable.
        /// </summary>
        private MapCell mapCellForTarget;
        /// <summary>
        /// While either isSaving or isExporting is set, keystrokes go to the text box as a file
        /// name. Both flags are cleared once a name comes back.
        /// </summary>
        public bool isSaving = false;
        public bool isExporting = false;
        /// <summary>
        /// Set when a switch is made a level exit. It keeps the text box collecting the next
        /// level's name and blocks the S and E commands until a name is entered.
        /// </summary>
        public bool isEnteringNextLevel = false;
        /// <summary>
        /// Armed by Delete in the tiles palette. The level is wiped only if Enter follows, and draw
        /// shows the confirmation prompt in the meantime.
        /// </summary>
        public bool isClearingLevel = false;
        /// <summary>
        /// Palette index shown at the top-left of the strip. menuPlus and menuMinus move it by
        /// whole rows, and every palette pick adds it.
        /// </summary>
        public int menuStartTile = 0;
        /// <summary>
        /// Tile that left-click paints in the tiles palette. It is also the fill tile when the
        /// level is cleared.
        /// </summary>
        public int newTileId = 0;
        /// <summary>
        /// -1 selects the player, and 0 and up index level.badGuyTemplates. Any other value places
        /// nothing.
        /// </summary>
        public int newCharacterId = 0;
        public int newMapItemId = 0;
        /// <summary>
        /// Palette height in tile rows. Its top edge in pixels, (camera.tilesHigh - menuHeight) *
        /// tileHeight, separates map clicks from palette clicks.
        /// </summary>
        public int menuHeight = 5;
        private SpriteFont spriteFont;
        private SpriteFont spriteFontMedium;
        private Random _rand = new System.Random();
        private TextBox textBox = new TextBox();
        /// <summary>
        /// Update frames left to show the help overlay. It starts at 500, so the hints appear for
        /// that many frames after the editor opens.
        /// </summary>
        private int hintTime = 500;
        private bool tileSheetItem;
        /// <summary>
        /// Walkability value written while the right button is held. It is chosen on the frame the
        /// button goes down.
        /// </summary>
        private bool paintWalkable;

        /// <summary>
        /// Loads the two fonts draw needs and pans the camera to the origin. Like every pan call in
        /// this class, it passes the palette height in pixels.
        /// </summary>
        public void loadContent(ContentManager content, MapCamera camera, Level level)
        {
            this.spriteFont = content.Load<SpriteFont>("fonts/SpriteFontSmall");
            this.spriteFontMedium = content.Load<SpriteFont>("fonts/SpriteFontMedium");
            Vector2 beginPanPosition = new Vector2(0, 0);
            camera.pan(beginPanPosition, level, this.menuHeight * level.map.tileHeight);
        }

        //Contructor
        public EditControls()
        {
            // Captures the current wheel total and button states so the first navigate call sees
            // no change.
            lastMouseState = Mouse.GetState();
        }

        /// <summary>
        /// Per-frame entry for edit mode. It prepares the camera and collision timers on the first
        /// frame after another mode, runs navigate, then checks Escape and Tab to leave edit mode.
        /// </summary>
        public void update(GameFramework frameWork, EditControls editControls, Level level, MapCamera camera, BadGuys badGuys, PlayerCharacter localPlayer, Microsoft.Xna.Framework.Game game, CollisionDetections collision)
        {
            // menuHeight is set back to 5 on every update, so a change made elsewhere lasts only
            // until the next frame.
            menuHeight = 5;
            game.IsMouseVisible = true;
            // True on the first edit-mode frame after the main menu or play mode, because the
            // framework still reports the previous mode.
            if (frameWork.lastGameMode != GameFramework.mode.edit)
            {
                // Start in middle of grid
                Vector2 beginPanPosition = new Vector2(1, 1);
                camera.pan(beginPanPosition, level, editControls.menuHeight * level.map.tileHeight);
                collision.initCollisionTimers();
            }
            // navigate overwrites its own lastKeyState with this frame's keys, so the Escape and
            // Tab checks compare against the previous frame's keys that frameWork holds.
            editControls.navigate(Keyboard.GetState(), Mouse.GetState(), game.Window, level, camera, badGuys, localPlayer);

            if (frameWork.lastKeyState.IsKeyDown(Keys.Escape) == false && frameWork.keyState.IsKeyDown(Keys.Escape))
            {
                frameWork.gameMode = GameFramework.mode.mainMenu;
            }
            // Start playing
            if (frameWork.lastKeyState.IsKeyDown(Keys.Tab) == false && frameWork.keyState.IsKeyDown(Keys.Tab))
            {
                // Escape and Tab are tested independently. If both go down in one frame, Tab runs
                // last and play mode wins.
                frameWork.gameMode = GameFramework.mode.game;
            }

        }

        /// <summary>
        /// Handles one frame of editor input in a fixed order: keyboard pan, palette cycle,
        /// middle-drag pan, palette scroll, the mouse action for the active palette, name entry,
        /// the S and E commands, the hint timer, and finally the last-state snapshots. The
        /// snapshots must stay last because every edge check above compares against them.
        /// </summary>
        public void navigate(KeyboardState keyState, MouseState mouseState, GameWindow window, Level level, MapCamera camera, BadGuys badGuys, PlayerCharacter player1)
        {
            //shift+arrows make camera move faster
            float factor;
            // Left Shift raises the keyboard pan factor from 1.5 to 5, so the camera moves a
            // little over three times faster while it is held.
            if (keyState.IsKeyDown(Keys.LeftShift))
            {
                factor = 5;
            }
            else
            {
                factor = 1.5f;
            }

            // Move camera
            camera.pan(keyState, factor, level, this.menuHeight * level.map.tileHeight);

            // Change menu state
            if (keyState.IsKeyDown(Keys.Space) && !(lastKeyState.IsKeyDown(Keys.Space)))
            {
                // Each palette starts at its first row, since the sheets differ in size.
                if (menuState == menuStateEnum.tiles)
                {
                    menuState = menuStateEnum.characters;
                }
                else if (menuState == menuStateEnum.characters)
                {
                    menuState = menuStateEnum.mapItems;
                    menuStartTile = 0;
                }
                else if (menuState == menuStateEnum.mapItems)
                {
                    menuState = menuStateEnum.tiles;
                    menuStartTile = 0;
                }
            }

            // Cell under the pointer, looked up every frame even when the pointer is over the
            // palette. Only the map-side branches below use it.
            MapCell currentCell = camera.cellAtScreenXY(level.map, new Point(Mouse.GetState().X, Mouse.GetState().Y));

            //middle-drag also pans the level camera, panning to opposite direction of mouse move
            if (Mouse.GetState().MiddleButton == ButtonState.Pressed)
            {
                // Pans by the pointer's movement since the last frame, reversed. For example,
                // dragging from x=300 to x=310 pans by -10 in X.
                Vector2 dragPanPosition = new Vector2(lastMouseState.X - Mouse.GetState().X, lastMouseState.Y - Mouse.GetState().Y);
                camera.pan(dragPanPosition, level, this.menuHeight * level.map.tileHeight);
            }

            //+ and - can be used to navigate between menus
            if (Mouse.GetState().ScrollWheelValue - lastMouseState.ScrollWheelValue > 0 || (keyState.IsKeyDown(Keys.Subtract) && lastKeyState.IsKeyDown(Keys.Subtract) == false))
            {
                // A rising wheel total or a fresh Subtract press moves the palette back one row.
                // Only one step is taken per frame, however many notches the wheel moved.
                this.menuMinus(level);
            }
            else if (Mouse.GetState().ScrollWheelValue - lastMouseState.ScrollWheelValue < 0 || (keyState.IsKeyDown(Keys.Add) && lastKeyState.IsKeyDown(Keys.Add) == false))
            {
                // A falling wheel total or a fresh Add press moves the palette forward one row.
                // The else keeps a wheel move and a key press from cancelling out in the same
                // frame.
                this.menuPlus(level);
            }

            // Switch to a selection-state with left-click
            switch (menuState)
            {
                //user must select targets for in-game switches
                case menuStateEnum.selectTarget:
                    // Only the press frame counts, so holding the button adds a target once.
                    if (mouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released)
                    {
                        if (currentCell.hasItem == true)
                        {
                            // Appends the clicked item's targetId, the number placeMapItem gave it
                            // when it was placed. Clicks on cells without an item are ignored.
                            this.mapCellForTarget.item.switchable.targets.Add(currentCell.item.targetId);
                        }
                    }
                    //space makes the switch a level-ending switch
                    else if (keyState.IsKeyDown(Keys.Space) && !lastKeyState.IsKeyDown(Keys.Space))
                    {
                        // The palette-cycle block above has no selectTarget branch, so this Space
                        // press reaches here with menuState unchanged. An empty target list gets
                        // the marker value as its only entry. Otherwise the marker replaces the
                        // first entry and any later targets stay.
                        if (mapCellForTarget.item.switchable.targets.Count == 0)
                        {
                            mapCellForTarget.item.switchable.targets.Add(999999);
                        }
                        else
                        {
                            mapCellForTarget.item.switchable.targets[0] = 999999;
                        }
                        // Raises the next-level name prompt. The name entry further down skips
                        // this frame because lastMenuState is still selectTarget, so typing starts
                        // on the next frame.
                        this.isEnteringNextLevel = true;
                        menuState = menuStateEnum.mapItems;
                    }
                    //finish with right-click
                    else if (mouseState.RightButton == ButtonState.Pressed && lastMouseState.RightButton == ButtonState.Released)
                    {
                        // Right-click ends target selection and keeps whatever targets were added
                        // so far.
                        menuState = menuStateEnum.mapItems;
                    }
                    break;

                case menuStateEnum.tiles:
                    // Change newTileId with left-click
                    if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                    {
                        // Painting has no press-edge check, so holding the button paints every
                        // cell the pointer crosses. In the palette, the pick is row-major. For
                        // example, with 32-pixel tiles, tilesHigh 20 and menuHeight 5, the strip
                        // starts at y=480. A click at (70, 530) with tileSetWidth 16 and
                        // menuStartTile 32 gives 32 + floor(50/32)*16 + floor(70/32) = 32 + 16 + 2
                        // = 50.
                        if (isMouseInMenu(mouseState, camera, level.map))
                        {
                            //what to draw with new tile
                            this.newTileId = this.menuStartTile + (int)(Math.Floor((double)(Mouse.GetState().Y - (camera.tilesHigh - this.menuHeight) * level.map.tileHeight) / level.map.tileHeight) * level.map.tileSetWidth) +
                                (int)Math.Floor((double)Mouse.GetState().X / level.map.tileWidth);

                            window.Title = "Tile " + this.newTileId;
                        }
                        //draw with left-click with pointer on level
                        else
                        {
                            // currentCell came from the same pointer position at the top of this
                            // method.
                            currentCell.tile = newTileId;
                        }
                    }

                    // Change walkability with right-click
                    if (Mouse.GetState().RightButton == ButtonState.Pressed && lastMouseState.RightButton != ButtonState.Pressed)
                    {
                        // On the press frame, this only records the opposite of the clicked cell's
                        // walkability. A walkable cell makes paintWalkable false. Clicks on the
                        // palette strip are ignored.
                        if (Mouse.GetState().Y < ((camera.tilesHigh - this.menuHeight) * level.map.tileHeight))
                        {
                            this.paintWalkable = !currentCell.walkable;
                        }
                    }
                    else if (Mouse.GetState().RightButton == ButtonState.Pressed && lastMouseState.RightButton == ButtonState.Pressed)
                    {
                        if (Mouse.GetState().Y < ((camera.tilesHigh - this.menuHeight) * level.map.tileHeight))
                        {
                            // While the button is held, every map cell under the pointer gets the
                            // recorded value. A drag therefore makes a region uniformly walkable
                            // or blocked instead of toggling each cell.
                            MapCell paintedCell = camera.cellAtScreenXY(level.map, new Point(Mouse.GetState().X, Mouse.GetState().Y));
                            paintedCell.walkable = paintWalkable;
                        }
                    }
                    // Delete arms clearing only when it is not already armed, so pressing Delete
                    // again just keeps the prompt up.
                    if (keyState.IsKeyDown(Keys.Delete) && (!lastKeyState.IsKeyDown(Keys.Delete) && !this.isClearingLevel))
                    {
                        this.isClearingLevel = true;
                    }
                    else if (this.isClearingLevel && (keyState.IsKeyDown(Keys.Enter) && !lastKeyState.IsKeyDown(Keys.Enter)))
                    {
                        // A confirmed clear fills the map with newTileId and drops every spawn
                        // location and live bad guy, so no character remains on the emptied map.
                        level.map.clearMap(this.newTileId, true);
                        level.spawnLocations.Clear();
                        badGuys.badGuys.Clear();
                        this.isClearingLevel = false;
                    }
                    else if (keyState.IsKeyDown(Keys.Space))
                    {
                        this.isClearingLevel = false;
                    }
                    break;

                case menuStateEnum.characters:
                    // Change npc-type with left-click
                    if (mouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released)
                    {
                        if (isMouseInMenu(mouseState, camera, level.map))
                        {
                            newCharacterId = this.pickCharacter(camera, level);
                            window.Title = "Character " + this.newCharacterId;
                        }
                        else
                        {
                            //spawn or remove a character
                            window.Title = this.placeCharacter(keyState, mouseState, badGuys, player1, camera, ref level);
                        }
                    }
                    break;

                // Change mapItem with left-click
                case menuStateEnum.mapItems:
                    // Press-edge only, so a held button does not toggle the same cell's item on
                    // and off every frame.
                    if (mouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released)
                    {
                        if (isMouseInMenu(mouseState, camera, level.map))
                        {
                            //change draw item
                            newMapItemId = this.pickMapItem(camera, level);
                            window.Title = "Item " + this.newMapItemId;
                        }
                        else
                        {
                            //add or remove item
                            Vector2 loc = camera.mapXYFromScreenPos(level.map, new Point(Mouse.GetState().X, Mouse.GetState().Y));
                            // loc is the pointer's map position without grid snapping. It is
                            // stored as the new item's location.
                            this.placeMapItem(ref currentCell, ref level, loc);
                        }
                    }
                    break;
            }

            // Saving and exporting share one text box, and each frame's keys are fed to it while
            // either flag is set.
            if (isSaving || isExporting)
            {
                string newName = textBox.inputText(keyState, lastKeyState);
                // An empty result means no name yet. Both flags stay set and input continues next
                // frame.
                if (newName != "")
                {
                    try
                    {
                        FileName fileName = new FileName();
                        if (this.isSaving)
                        {
                            // Saving sets only the level name and keeps the path that FileName
                            // supplies.
                            fileName.level = newName;
                        }
                        else
                        {
                            fileName.level = newName;
                            // Exporting also points the path at the user's Documents folder.
                            // SpecialFolderOption.Create creates that folder if it is missing.
                            fileName.path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
                        }
                        // The level is saved through an XML serializer. Serializer errors are
                        // written to debug output and the window title, and the flags are cleared
                        // either way.
                        string savedAs = System.IO.Path.Combine(fileName.path ?? "", fileName.fileName);
                        // A null path becomes an empty string, and Path.Combine then returns the
                        // bare file name. Only InvalidOperationException is caught, so any other
                        // exception leaves navigate before the flags are cleared.
                        MainMenu.SaveObjectToXml(level, savedAs);
                        window.Title = "Level saved as: " + savedAs;
                    }
                    catch (InvalidOperationException ie) { Debug.Write(ie.Message); Debug.Write(ie.InnerException?.ToString()); window.Title = "Level not saved: " + ie.Message; }
                    isSaving = false;
                    isExporting = false;
                }
            }
            else if (isEnteringNextLevel && lastMenuState != menuStateEnum.selectTarget)
            {
                // Runs only when no save or export prompt is open, and not on the frame Space
                // confirmed the exit switch.
                string newName = textBox.inputText(keyState, lastKeyState);
                if (newName != "")
                {
                    // Stored on the switch in mapCellForTarget, which is the one placed most
                    // recently.
                    mapCellForTarget.item.switchable.nextLevelName = newName;
                    window.Title = "Next level set to: " + newName;
                    isEnteringNextLevel = false;
                }
            }

            if (!isEnteringNextLevel)
            {
                // S and E are ignored during next-level name entry so letters typed into the name
                // are not taken as commands. Each also checks the other's flag, so a typed s or e
                // cannot switch between saving and exporting mid-name.
                if (keyState.IsKeyDown(Keys.S) && (!lastKeyState.IsKeyDown(Keys.S) && !this.isExporting))
                {
                    isSaving = true;
                }
                else if (keyState.IsKeyDown(Keys.E) && (!lastKeyState.IsKeyDown(Keys.E) && !this.isSaving))
                {
                    isExporting = true;
                }
            }

            // Counts the help overlay down by one frame and refreshes it while F1 is held.
            updateHints(keyState);

            // These snapshots must come last, because every edge check in this method compares the
            // current frame with them.
            lastKeyState = keyState;
            lastMouseState = mouseState;
            // Recorded after the switch above, so a state entered this frame shows up in
            // lastMenuState on the next call.
            lastMenuState = menuState;
        }

        private Texture2D texture;
        /// <summary>
        /// Draws the editor overlay: a separator line, the text box, the palette background, the
        /// active palette's contents, and the prompt for clearing or target selection. While
        /// hintTime is positive, it also draws the help list and the story's level list.
        /// </summary>
        public void draw(GraphicsDeviceManager graphics, GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, MapCamera camera, Level level, GameStory story)
        {
            // A 1×1 texture, created on the first draw call, is tinted to draw solid bars.
            if (texture == null)
            {
                // The one-texel texture is created on the first call and reused for every bar
                // after that.
                texture = new Texture2D(graphicsDevice, 1, 1, false, SurfaceFormat.Color);
            }
            int[] pixel = { 0xFFFFFF };
            // The single texel is rewritten before each bar and then coloured by the tint passed
            // to Draw.
            texture.SetData(pixel, 0, texture.Width * texture.Height);
            // Draw border for menu
            spriteBatch.Draw(texture, new Rectangle(0, (camera.tilesHigh - this.menuHeight) * level.map.tileHeight - 1,
                graphics.PreferredBackBufferWidth, 1), Color.Red);

            // Passes the text box both prompt states: save or export, and next-level entry.
            textBox.draw(spriteBatch, graphicsDevice, spriteFont, level, camera, this.menuHeight, (this.isSaving || this.isExporting), this.isEnteringNextLevel);

            pixel[0] = 0x647A9D;
            texture.SetData(pixel, 0, texture.Width * texture.Height);
            // Draw border for menu border
            spriteBatch.Draw(texture, new Rectangle(0, ((camera.tilesHigh - this.menuHeight) * level.map.tileHeight), graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight - ((camera.tilesHigh - this.menuHeight) * level.map.tileHeight)), Color.CornflowerBlue);

            // Draws rows from the strip's top row down to tilesHigh + 1. With tilesHigh 20 and
            // menuHeight 5, that is rows 15 to 21, or seven rows.
            if (menuState == menuStateEnum.tiles)
            {
                //tiles menu
                int tileCnt = this.menuStartTile;
                for (int j = camera.tilesHigh - this.menuHeight; j <= camera.tilesHigh + 1; j++)
                {
                    // Each row holds tileSetWidth tiles, and tileCnt runs row-major from
                    // menuStartTile. This matches the index navigate computes on a click.
                    for (int i = 0; i <= level.map.tileSetWidth - 1; i++)
                    {
                        spriteBatch.Draw(level.map.tileSet,
                            new Rectangle(
                                i * level.map.tileWidth,
                                j * level.map.tileHeight,
                                level.map.tileWidth,
                                level.map.tileHeight),
                            level.map.getSourceRectangle(tileCnt), Color.White);
                        tileCnt++;
                    }
                }
                if (this.isClearingLevel)
                {
                    // Drawn while Delete has armed clearing and neither Enter nor Space has
                    // resolved it.
                    spriteBatch.DrawString(spriteFontMedium, "Clear level?", new Vector2(camera.drawArea.Width / 2 - 100, 100), Color.White);
                    spriteBatch.DrawString(spriteFontMedium, "Enter to confirm, Space to abort", new Vector2(camera.drawArea.Width / 2 - 100, 120), Color.White);
                }
            }
            //Character menu
            else if (menuState == menuStateEnum.characters)
            {
                // Draw char to be placed
                spriteBatch.Draw(level.playerTemplate.sprite.getSpriteSheet(),
                    new Rectangle(
                        0,
                        (camera.tilesHigh - this.menuHeight) * level.map.tileHeight,
                        level.playerTemplate.sprite.spriteWidth,
                        level.playerTemplate.sprite.spriteHeight),
                        level.playerTemplate.sprite.getSourceRectangle((int)level.playerTemplate.currentAnim.currentAnimPosition),
                        Color.White);

                // Template i is drawn in column 1 + i, one column to the right of the player, with
                // its behaviour name written over it.
                for (int i = 0; i <= level.badGuyTemplates.Count - 1; i++)
                {
                    // Draw indexed sprites
                    spriteBatch.Draw(level.badGuyTemplates[i].sprite.getSpriteSheet(),
                        new Rectangle(
                            (1 + i) * level.map.tileWidth,
                            (camera.tilesHigh - this.menuHeight) * level.map.tileHeight,
                            level.badGuyTemplates[i].sprite.spriteWidth,
                            level.badGuyTemplates[i].sprite.spriteHeight),
                            level.badGuyTemplates[i].sprite.getSourceRectangle((int)level.badGuyTemplates[i].currentAnim.currentAnimPosition),
                            Color.White);
                    spriteBatch.DrawString(spriteFont, level.badGuyTemplates[i].behaviour.ToString(), new Vector2((1 + i) * level.map.tileWidth,
                        (camera.tilesHigh - this.menuHeight) * level.map.tileHeight), Color.Wheat);
                }
            }
            // MapItems menu
            else if (menuState == menuStateEnum.mapItems)
            {
                // Uses the same row range and row-major count as the tiles palette, but with the
                // item tile set's width and tile size.
                int tileCnt = this.menuStartTile;
                for (int j = camera.tilesHigh - this.menuHeight; j <= camera.tilesHigh + 1; j++)
                {
                    for (int i = 0; i <= level.itemDefinitions.itemTileSetWidth - 1; i++)
                    {
                        spriteBatch.Draw(level.itemDefinitions.itemTileSet,
                            new Rectangle(
                                i * level.itemDefinitions.itemTileWidth,
                                j * level.itemDefinitions.itemTileHeight,
                                level.itemDefinitions.itemTileWidth,
                                level.itemDefinitions.itemTileHeight),
                            level.map.getSourceRectangle(tileCnt), Color.White);
                        // Draw some description text where applicable
                        drawItemDescriptions(spriteBatch, spriteFont, new Vector2(i * level.itemDefinitions.itemTileWidth, j * level.itemDefinitions.itemTileHeight), tileCnt);

                        tileCnt++;
                    }
                }
            }

            //draw target help over levels
            else if (menuState == menuStateEnum.selectTarget)
            {
                // The hint is drawn while targets are being chosen. Clicks in this state go to the
                // map, because selectTarget has no palette pick.
                spriteBatch.DrawString(spriteFont, "Select target-items for switch by left-clicking, or press space to set 'end of level-switch'",
                    new Vector2(camera.drawArea.X / 2 + 20, 100), Color.Gold);
                spriteBatch.DrawString(spriteFont, "Finish by right-clicking", new Vector2(camera.drawArea.X / 2 + 20, 110), Color.Gold);
            }

            // hintTime counts down in updateHints, so the two lists fade out after the opening
            // period or shortly after F1 is released.
            if (hintTime > 0)
            {
                drawHints(spriteBatch);
                drawLevels(spriteBatch, story);
            }
        }

        /// <summary>
        /// Same row-major pick as the tiles palette, except that a row is itemTileSetWidth items
        /// wide. Row height and column width still come from the map's tile size. For example,
        /// itemTileSetWidth 16, the strip at y=480, 32-pixel tiles, menuStartTile 96 and a click at
        /// (100, 520) gives 96 + 1*16 + 3 = 115.
        /// </summary>
        private int pickMapItem(MapCamera camera, Level level)
        {
            // Map mapItems new tileId from clicked menu
            return this.menuStartTile + (int)(Math.Floor((double)(Mouse.GetState().Y - (camera.tilesHigh - this.menuHeight) * level.map.tileHeight) / level.map.tileHeight) * level.itemDefinitions.itemTileSetWidth) +
                (int)Math.Floor((double)Mouse.GetState().X / level.map.tileWidth);
        }

        /// <summary>
        /// Row-major pick in which the first column maps to -1, the player. For example, with the
        /// strip at y=480 and 32-pixel tiles, a click at (100, 490) gives 0*(tilesWide - 1) + 3 - 1
        /// = 2, which is badGuyTemplates[2].
        /// </summary>
        private int pickCharacter(MapCamera camera, Level level)
        {
            // Map newCharacterId from clicked menu
            return (int)(Math.Floor((double)(Mouse.GetState().Y - (camera.tilesHigh - this.menuHeight) * level.map.tileHeight) / level.map.tileHeight) * (camera.tilesWide - 1)) +
                (int)Math.Floor((double)Mouse.GetState().X / level.map.tileWidth) - 1;
        }

        /// <summary>
        /// Adds a short label under specific item ids: the area switch and the four one-way door
        /// directions.
        /// </summary>
        private void drawItemDescriptions(SpriteBatch spriteBatch, SpriteFont spriteFont, Vector2 location, int tileCnt)
        {
            switch (tileCnt)
            {
                case 115:
                    spriteBatch.DrawString(spriteFont, "Area switch", location + new Vector2(5, 16), Color.Wheat);
                    break;
                case 168:
                    spriteBatch.DrawString(spriteFont, "Oneway door", location, Color.Wheat);
                    spriteBatch.DrawString(spriteFont, "East", location + new Vector2(0, 10), Color.Wheat);
                    break;
                case 169:
                    spriteBatch.DrawString(spriteFont, "Oneway door", location, Color.Wheat);
                    spriteBatch.DrawString(spriteFont, "West", location + new Vector2(0, 10), Color.Wheat);
                    break;
                case 170:
                    spriteBatch.DrawString(spriteFont, "Oneway door", location, Color.Wheat);
                    spriteBatch.DrawString(spriteFont, "South", location + new Vector2(0, 10), Color.Wheat);
                    break;
                case 171:
                    spriteBatch.DrawString(spriteFont, "Oneway door", location, Color.Wheat);
                    spriteBatch.DrawString(spriteFont, "North", location + new Vector2(0, 10), Color.Wheat);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Toggles the item on the clicked cell. A door is disabled and the cell made walkable
        /// again. Any other item is dropped. An empty cell gets a new item built from newMapItemId
        /// and a fresh targetId.
        /// </summary>
        private void placeMapItem(ref MapCell currentCell, ref Level level, Vector2 loc)
        {
            //remove door with left click
            if (currentCell.hasItem == true && currentCell.item.hasDoor == true)
            {
                // The door's MapItem object stays on the cell with its flags cleared. Only hasItem
                // marks the cell as empty.
                currentCell.item.hasDoor = false;
                currentCell.hasItem = false;
                currentCell.walkable = true;
                currentCell.item.switchable.isSwitch = false;
            }
            //remove other items
            else if (currentCell.hasItem == true)
            {
                currentCell.hasItem = false;
                // Non-door items are detached entirely.
                currentCell.item = null;
            }
            //add a new item
            else
            {
                //create a new item
                currentCell.item = new MapItem();
                //for non-pickable items
                if (newMapItemId >= 112)
                {
                    //not pickable
                    currentCell.item.canPickUp = false;
                    // Base frame shared by all four one-way doors. Their idle animation runs over
                    // this frame and the three after it.
                    int tileId = 168;
                    switch (newMapItemId)
                    {
                        //terminal
                        case 112:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.isTerminal = true;
                            // The terminal animates over frames starting at its own tile id.
                            currentCell.item.anim = new AnimDefinition(112, 112 + 16, 0.5);
                            break;

                        //switches and areaSwitches
                        case 113:
                            // Ids 113 and 114 are the same button switch with the off and on tiles
                            // swapped, so either can be placed as the starting look. Each switch,
                            // including 115, enters selectTarget at once so the next clicks choose
                            // what it controls.
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.isTerminal = false;
                            currentCell.item.switchable.isSwitch = true;
                            currentCell.item.switchable.state = false;
                            currentCell.item.switchable.tileIdOff = 113;
                            currentCell.item.switchable.tileIdOn = 114;
                            currentCell.item.switchable.tileId = 113;
                            currentCell.item.switchable.type = Switchable.switchTypes.button;
                            currentCell.bulletCanPass = true;
                            this.mapCellForTarget = currentCell;
                            menuState = menuStateEnum.selectTarget;
                            break;
                        case 114:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.isTerminal = false;
                            currentCell.item.switchable.isSwitch = true;
                            currentCell.item.switchable.state = false;
                            currentCell.item.switchable.tileIdOff = 114;
                            currentCell.item.switchable.tileIdOn = 113;
                            currentCell.item.switchable.tileId = 114;
                            currentCell.item.switchable.type = Switchable.switchTypes.button;
                            currentCell.bulletCanPass = true;
                            this.mapCellForTarget = currentCell;
                            menuState = menuStateEnum.selectTarget;
                            break;

                        case 115:
                            // The area switch uses the same tile for both its on and off states
                            // and is typed area instead of button.
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.isTerminal = false;
                            currentCell.item.switchable.isSwitch = true;
                            currentCell.item.switchable.state = false;
                            currentCell.item.switchable.tileIdOff = 115;
                            currentCell.item.switchable.tileIdOn = 115;
                            currentCell.item.switchable.tileId = 115;
                            currentCell.item.switchable.type = Switchable.switchTypes.area;
                            currentCell.bulletCanPass = true;
                            this.mapCellForTarget = currentCell;
                            menuState = menuStateEnum.selectTarget;
                            break;

                        // Doors
                        case 160:
                            // Slide doors 160–167: even ids are horizontal and odd ids vertical.
                            // 160 and 162 start closed with no key. 161 and 163 are locked with
                            // the red key, 164 and 165 with yellow, and 166 and 167 with blue.
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.horizontal;
                            currentCell.item.door.state = MapDoor.doorState.closed;
                            currentCell.item.door.type = MapDoor.doorType.slide;
                            currentCell.item.door.tile = newMapItemId;
                            break;

                        case 161:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.horizontal;
                            currentCell.item.door.state = MapDoor.doorState.locked;
                            currentCell.item.door.type = MapDoor.doorType.slide;
                            currentCell.item.door.tile = this.newMapItemId;
                            currentCell.item.door.key = MapItem.KeyTypes.red;
                            break;

                        case 162:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.vertical;
                            currentCell.item.door.state = MapDoor.doorState.closed;
                            currentCell.item.door.type = MapDoor.doorType.slide;
                            currentCell.item.door.tile = this.newMapItemId;
                            break;

                        case 163:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.vertical;
                            currentCell.item.door.state = MapDoor.doorState.locked;
                            currentCell.item.door.type = MapDoor.doorType.slide;
                            currentCell.item.door.tile = this.newMapItemId;
                            currentCell.item.door.key = MapItem.KeyTypes.red;
                            break;

                        case 164:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.horizontal;
                            currentCell.item.door.state = MapDoor.doorState.locked;
                            currentCell.item.door.type = MapDoor.doorType.slide;
                            currentCell.item.door.tile = this.newMapItemId;
                            currentCell.item.door.key = MapItem.KeyTypes.yellow;
                            break;

                        case 165:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.vertical;
                            currentCell.item.door.state = MapDoor.doorState.locked;
                            currentCell.item.door.type = MapDoor.doorType.slide;
                            currentCell.item.door.tile = this.newMapItemId;
                            currentCell.item.door.key = MapItem.KeyTypes.yellow;
                            break;

                        case 166:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.horizontal;
                            currentCell.item.door.state = MapDoor.doorState.locked;
                            currentCell.item.door.type = MapDoor.doorType.slide;
                            currentCell.item.door.tile = this.newMapItemId;
                            currentCell.item.door.key = MapItem.KeyTypes.blue;
                            break;

                        case 167:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.vertical;
                            currentCell.item.door.state = MapDoor.doorState.locked;
                            currentCell.item.door.type = MapDoor.doorType.slide;
                            currentCell.item.door.tile = this.newMapItemId;
                            currentCell.item.door.key = MapItem.KeyTypes.blue;
                            break;

                        case 168:
                            // One-way doors 168–171 allow passage east, west, south or north. East
                            // and west are vertical doors, and south and north are horizontal.
                            // None needs a key.
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.vertical;
                            currentCell.item.door.state = MapDoor.doorState.oneWayEast;
                            currentCell.item.door.type = MapDoor.doorType.oneWay;
                            currentCell.item.door.tile = tileId;
                            currentCell.item.door.key = MapItem.KeyTypes.none;
                            currentCell.item.door.idleAnim = new AnimDefinition(tileId, tileId + 3, 0.15f);
                            break;

                        case 169:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.vertical;
                            currentCell.item.door.state = MapDoor.doorState.oneWayWest;
                            currentCell.item.door.type = MapDoor.doorType.oneWay;
                            currentCell.item.door.tile = tileId;
                            currentCell.item.door.key = MapItem.KeyTypes.none;
                            currentCell.item.door.idleAnim = new AnimDefinition(tileId, tileId + 3, 0.15f);
                            break;

                        case 170:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.horizontal;
                            currentCell.item.door.state = MapDoor.doorState.oneWaySouth;
                            currentCell.item.door.type = MapDoor.doorType.oneWay;
                            currentCell.item.door.tile = tileId;
                            currentCell.item.door.key = MapItem.KeyTypes.none;
                            currentCell.item.door.idleAnim = new AnimDefinition(tileId, tileId + 3, 0.15f);
                            break;

                        case 171:
                            currentCell.hasItem = true;
                            currentCell.item.tile = this.newMapItemId;
                            currentCell.item.canPickUp = false;
                            currentCell.item.hasDoor = true;
                            currentCell.item.door.orientation = MapDoor.doorOrientation.horizontal;
                            currentCell.item.door.state = MapDoor.doorState.oneWayNorth;
                            currentCell.item.door.type = MapDoor.doorType.oneWay;
                            currentCell.item.door.tile = tileId;
                            currentCell.item.door.key = MapItem.KeyTypes.none;
                            currentCell.item.door.idleAnim = new AnimDefinition(tileId, tileId + 3, 0.15f);
                            break;
                    }
                }
                else
                {
                    // Pickable items are rebuilt from their definition, and the constructor is
                    // given the target id that the lines below are about to assign.
                    currentCell.hasItem = true;
                    currentCell.item.tile = this.newMapItemId;
                    currentCell.item.canPickUp = true;
                    currentCell.item = new MapItem(level.itemDefinitions.itemDefinitions[newMapItemId], level.map.lastTargetId + 1);
                }
                // Every placed item takes the next number from the map's counter. These are the
                // ids that target selection adds to a switch.
                level.map.lastTargetId++;
                currentCell.item.targetId = level.map.lastTargetId;
                currentCell.item.location = loc;
            }
        }

        //in prototype: level contains the spawnlocations
        private string placeCharacter(KeyboardState keyState, MouseState mouseState, BadGuys badGuys, PlayerCharacter player, MapCamera camera, ref Level level)
        {
            // Text for the window title. It stays empty for removals and player moves.
            string report = "";
            //remove a badguy by clicking with X held down
            if (keyState.IsKeyDown(Keys.X))
            {
                //loop backwards to avoid index out of bounds-error
                //remove from badGuys-list
                for (int j = badGuys.badGuys.Count - 1; j >= 0; j--)
                {
                    // Removes the first bad guy, searching from the end of the list, whose sprite
                    // lies within 32 map units of the pointer.
                    if ((badGuys.badGuys[j].sprite.location - camera.mapXYFromScreenPos(level.map, new Point(mouseState.X, mouseState.Y))).Length() < 32)
                    {
                        //remove from spawnlist
                        for (int i = level.spawnLocations.Count - 1; i >= 0; i--)
                        {
                            // A spawn entry is matched by the bad guy's first waypoint. Only the
                            // first matching entry is removed.
                            if (level.spawnLocations[i].location.Equals(badGuys.badGuys[j].wayPoints[0]))
                            {
                                level.spawnLocations.RemoveAt(i);
                                break;
                            }
                        }
                        badGuys.badGuys.RemoveAt(j);
                        // Only one bad guy is removed per click.
                        break;
                    }
                }
            }
            else
            {
                //place badguy with left click; an empty slot of the menu places nothing
                if (this.newCharacterId >= 0 && this.newCharacterId < level.badGuyTemplates.Count)
                {
                    BadGuyCharacter template = level.badGuyTemplates[newCharacterId];
                    SpawnLocation spawnLocation = new SpawnLocation();
                    spawnLocation.behaviour = template.behaviour;
                    spawnLocation.characterId = newCharacterId;
                    spawnLocation.location = camera.mapXYFromScreenPos(level.map, new Point(Mouse.GetState().X, Mouse.GetState().Y));
                    // Each new spawn faces a random direction between 0 and 2π.
                    spawnLocation.orientation = (float)(_rand.NextDouble() * Math.PI * 2);
                    //align to grid
                    if (template.alignToGrid == true)
                    {
                        // Snaps to the centre of the cell. For example, with 32-pixel tiles, X=75
                        // gives 75 - 75 % 32 = 64, plus 16, which is 80.
                        spawnLocation.location.X -= spawnLocation.location.X % level.map.tileWidth;
                        spawnLocation.location.X += (level.map.tileWidth / 2);
                        spawnLocation.location.Y -= spawnLocation.location.Y % level.map.tileHeight;
                        spawnLocation.location.Y += (level.map.tileHeight / 2);
                    }
                    // The entry spawns once when the level loads and is never respawned.
                    spawnLocation.respawnTimes = 0;
                    spawnLocation.trigger = SpawnLocation.spawnTriggers.load;
                    level.spawnLocations.Add(spawnLocation);
                    report = "SpawnLocation " + spawnLocation.location.ToString() + " behaviour " + spawnLocation.behaviour.ToString();
                    // Also spawned right away, so the editor shows the character without reloading
                    // the level.
                    badGuys.spawn(spawnLocation.location, template, false);
                }
                //place player-character
                else if (this.newCharacterId < 0)
                {
                    // Moves both the template, which is what gets saved, and the live player,
                    // which is what is shown now.
                    level.playerTemplate.sprite.location = camera.mapXYFromScreenPos(level.map, new Point(Mouse.GetState().X, Mouse.GetState().Y));
                    player.sprite.location = camera.mapXYFromScreenPos(level.map, new Point(Mouse.GetState().X, Mouse.GetState().Y));
                }
            }
            return report;
        }

        /// <summary>
        /// A pointer at or below the strip's top edge counts as inside the palette. Everything
        /// above it is the map.
        /// </summary>
        private bool isMouseInMenu(MouseState mouseState, MapCamera camera, Map2D map)
        {
            //menu is displayed in lower part of screen
            if (mouseState.Y < (camera.tilesHigh - this.menuHeight) * map.tileHeight)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Scrolls forward one row and clamps so the last menuHeight rows still fill the strip. For
        /// example, with a sheet 16 wide and 16 tall, the highest start is (16 - 5) * 16 = 176. In
        /// the characters or selectTarget states, both values stay 0, so a step sets menuStartTile
        /// to 0.
        /// </summary>
        private void menuPlus(Level level)
        {
            int rowWidth = 0;
            int rowCount = 0;
            switch (this.menuState)
            {
                case menuStateEnum.tiles:
                    rowWidth = level.map.tileSetWidth;
                    rowCount = level.map.tileSetHeight;
                    break;
                case menuStateEnum.mapItems:
                    rowWidth = level.itemDefinitions.itemTileSetWidth;
                    rowCount = level.itemDefinitions.itemTileSetHeight;
                    break;
            }
            this.menuStartTile += rowWidth;
            if (this.menuStartTile > ((rowCount - this.menuHeight) * rowWidth))
            {
                menuStartTile = (rowCount - this.menuHeight) * rowWidth;
            }
        }
        /// <summary>
        /// Scrolls back one row and clamps at 0. In the characters or selectTarget states, the row
        /// width is 0, so nothing changes.
        /// </summary>
        private void menuMinus(Level level)
        {
            int rowWidth = 0;
            int rowCount = 0;
            switch (this.menuState)
            {
                case menuStateEnum.tiles:
                    rowWidth = level.map.tileSetWidth;
                    rowCount = level.map.tileSetHeight;
                    break;
                case menuStateEnum.mapItems:
                    rowWidth = level.itemDefinitions.itemTileSetWidth;
                    rowCount = level.itemDefinitions.itemTileSetHeight;
                    break;
            }
            this.menuStartTile -= rowWidth;
            if (this.menuStartTile < 0)
            {
                menuStartTile = 0;
            }
        }

        #region drawing
        /// <summary>
        /// Counts hintTime down once per frame. Holding F1 resets it to 10, so the help stays
        /// visible while F1 is held and disappears about 10 frames after it is released.
        /// </summary>
        private void updateHints(KeyboardState keyState)
        {
            if (hintTime > 0)
            {
                hintTime--;
            }
            if (keyState.IsKeyDown(Keys.F1))
            {
                hintTime = 10;
            }
        }

        /// <summary>
        /// Builds the key and mouse reference on every call and draws it at a fixed spot in the
        /// upper left.
        /// </summary>
        private void drawHints(SpriteBatch spriteBatch)
        {
            List<string> help = new List<string>();
            help.Add("Keys in edit-mode:");
            help.Add("");
            help.Add("F1 - this help");
            help.Add("Space - flip between menus");
            help.Add("Numpad +/- - scroll menus");
            help.Add("s - save level in game folder");
            help.Add("e - export level to My Documents");
            help.Add("tab - toggle between play mode and edit mode");
            help.Add("esc - back to main menu");
            help.Add("arrows - pan the level (+shift for higher speed)");
            help.Add("in character menu, hold X down to remove when clicking");
            help.Add("in tiles menu, press del to clear level");
            help.Add("");
            help.Add("Mouse left - place/remove feature");
            help.Add("Mouse right - toggle walkability");
            help.Add("Mouse middle - pan");
            help.Add("Mouse wheel - scroll menus");

            drawStringList(spriteBatch, new Vector2(50, 100), help);
        }
        /// <summary>
        /// Lists the level name of each story line item, starting at x=500 so it sits beside the
        /// help text.
        /// </summary>
        private void drawLevels(SpriteBatch spritebatch, GameStory story)
        {
            List<string> levels = new List<string>();
            levels.Add("Levels in current story:");
            levels.Add("");
            foreach (StoryLineItem storyItem in story.storyLine)
            {
                levels.Add(storyItem.levelName.level);
            }
            drawStringList(spritebatch, new Vector2(500, 100), levels);
        }

        /// <summary>
        /// Draws one string per line, 12 pixels apart. position is a Vector2 struct passed by
        /// value, so the caller's vector is not moved.
        /// </summary>
        private void drawStringList(SpriteBatch spritebatch, Vector2 position, List<string> strings)
        {
            foreach (string item in strings)
            {
                spritebatch.DrawString(spriteFontMedium, item, position, Color.Gold);
                position.Y += 12;
            }

        }
        #endregion
    }
}
