/*
 * Drives the main menu as a state machine over menuState. loadContent loads textures, fonts and
 * looping music and builds every menu, so it must run before update or draw. update runs each
 * frame: it fades the music in and handles Enter and Escape presses for the active menu. It then
 * changes menuState, writes results into the shared GameFramework, loads a level, or drives the
 * server and client, and returns the state. draw shows the main menu, the submenu for the current
 * state beside it, and infoString. loadLevel and the static helpers read and write Level objects
 * as XML.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Monogame_networking_test;
using System.Collections.Generic;
using Monogame_networking_test.Terminal;
using Microsoft.Xna.Framework.Audio;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Framework;
using Microsoft.Xna.Framework.Input;
using System.Threading.Tasks;
using System.IO;
using System.Xml.Serialization;

namespace Monogame_networking_test.Main_menu
{
    public class MainMenu
    {
        public enum mainMenuState
        {
            main,
            levels,
            settings,
            settingsResolution,
            settingsFullscreen,
            settingsControls,
            network,
            servers,
            quitGame = 99
        }
        /// <summary>
        /// Content paths passed to ContentManager.Load in loadContent; each must match an asset in
        /// the content project.
        /// </summary>
        private string menuBackGroundName = "gfx/terminal_HUD_bkg800x600_1-02";
        private string spriteFontName = "fonts/spriteFontTerminal";
        private string spriteFontTitleName = "fonts/spriteFontTitle";
        private string menuMusicName = "sfx/sndLoadingLoop";

        private Menu menu;
        /// <summary>
        /// Starts at main, the enum's zero value, because the field has no initializer.
        /// </summary>
        private mainMenuState menuState;
        private Menu levelsMenu, settingsMenu, fullScreenMenu, resolutionMenu,
            controlsMenu, networkMenu, serversMenu;

        private Texture2D menuBackGround;
        private SpriteFont spriteFont, spriteFontTitle;
        private SoundEffect menuMusic;
        private SoundEffectInstance menuMusicInstance;
        /// <summary>
        /// Volume ramp that update raises each frame and resets to zero whenever playback restarts.
        /// </summary>
        private float musicVolume = 0f;

        /// <summary>
        /// Status line that draw shows under the menu. update resets it to "System ready" on every
        /// frame spent in the main state, so a message set elsewhere lasts only until control
        /// returns there.
        /// </summary>
        public String infoString = "System ready";

        public void loadContent(ContentManager content)
        {
            menuBackGround = content.Load<Texture2D>(menuBackGroundName);
            menuMusic = content.Load<SoundEffect>(menuMusicName);
            menuMusicInstance = menuMusic.CreateInstance();
            menuMusicInstance.IsLooped = true;
            
            spriteFont = content.Load<SpriteFont>(spriteFontName);
            spriteFontTitle = content.Load<SpriteFont>(spriteFontTitleName);

            // update's switch on selectedItem dispatches by position in this list, so inserting or
            // reordering an item means renumbering those cases.
            menu = new Menu(new Point(200, 200), spriteFontTitle, spriteFont);
            menu.title = "Main menu";
            menu.items.Add("Start game");
            menu.items.Add("Edit mode");
            menu.items.Add("Select level");
            // Blank entries act as separators; selecting one (index 3 or 7) does nothing.
            menu.items.Add("");
            menu.items.Add("Settings");
            menu.items.Add("Networking");
            menu.items.Add("Credits");
            menu.items.Add("");
            menu.items.Add("Quit game");

            // Has no fixed items; update fills its fileItems from dirInfo.result each time Select
            // level is chosen.
            levelsMenu = new Menu(new Point(400, 200), spriteFontTitle, spriteFont);
            levelsMenu.title = "Levels menu";
            
            settingsMenu = new Menu(new Point(400, 200), spriteFontTitle, spriteFont);
            settingsMenu.title = "Settings menu";
            settingsMenu.items.Add("Resolution");
            settingsMenu.items.Add("Full screen");
            settingsMenu.items.Add("Controls");
            settingsMenu.items.Add("Back");

            resolutionMenu = new Menu(new Point(600, 200), spriteFontTitle, spriteFont);
            resolutionMenu.title = "Resolution";
            // Index order 0 to 2 matches the cases in update's settingsResolution branch, which
            // store the same sizes in frameWork.resolution.
            resolutionMenu.items.Add("800x600");
            resolutionMenu.items.Add("1024x768");
            resolutionMenu.items.Add("1280x962");

            fullScreenMenu = new Menu(new Point(600, 200), spriteFontTitle, spriteFont);
            fullScreenMenu.title = "Fullscreen mode";
            fullScreenMenu.items.Add("Fullscreen");
            fullScreenMenu.items.Add("Window");

            controlsMenu = new Menu(new Point(600, 200), spriteFontTitle, spriteFont);
            controlsMenu.title = "Controls";
            controlsMenu.items.Add("Keyboard");
            controlsMenu.items.Add("Mouse");

            networkMenu = new Menu(new Point(600, 200), spriteFontTitle, spriteFont);
            networkMenu.title = "Networking";
            // update overwrites this first label on every frame in the network state, showing Stop
            // server while the server is active.
            networkMenu.items.Add("Start server");
            networkMenu.items.Add("Find servers (on LAN)");
            networkMenu.items.Add("Disconnect from server");
            networkMenu.items.Add("Back");

            // In the servers state update rebuilds this list every frame, so only Back matters
            // here, and it stays at index 0.
            serversMenu = new Menu(new Point(600, 200), spriteFontTitle, spriteFont);
            serversMenu.title = "Choose server to connect to";
            serversMenu.items.Add("Back");
        }

        /// <summary>
        /// Advances the menu by one frame and returns menuState. frameWork supplies the key
        /// snapshots and receives setting and mode changes. level is replaced through ref when a
        /// level is loaded, and story.currentLevel is set at the same moment. Every branch treats
        /// Enter and Escape as pressed only on the frame they go down, so holding a key fires once.
        /// </summary>
        public mainMenuState update(ref GameFramework frameWork, ContentManager content, ref Level level, MapCamera camera, GameStory story)
        {
            // Null until loadContent has run, in which case the music step is skipped.
            if (menuMusicInstance != null)
            {
                // Restarts from silence whenever the instance is not playing, including after
                // Start game pauses it, so the music fades in again on return. At 0.01 per call it
                // reaches full volume after 100 calls.
                if (menuMusicInstance.State != SoundState.Playing)
                {
                    musicVolume = 0f;
                    menuMusicInstance.Play();
                }
                musicVolume += 0.01f;
                // Clamps the ramp so Volume never exceeds 1.
                if (musicVolume > 1) { musicVolume = 1; }
                menuMusicInstance.Volume = musicVolume;
            }
            FileName chosenLevel;
            switch (menuState)
            {
                case mainMenuState.main:
                    // The main list is drawn bright while it has focus; every submenu branch dims
                    // it to DarkOliveGreen.
                    menu.textColor = Color.LawnGreen;
                    menu.update(frameWork.keyState, frameWork.lastKeyState);

                    infoString = "System ready";
                    if (frameWork.keyState.IsKeyDown(Keys.Enter) && !frameWork.lastKeyState.IsKeyDown(Keys.Enter))
                    {
                        switch (menu.selectedItem)
                        {
                            case 0: // Start game
                                // Leaving for the briefing pauses the music; the next update call
                                // in the menu finds it not playing and restarts the fade.
                                frameWork.gameMode = GameFramework.mode.levelBriefing;
                                menuMusicInstance.Pause();
                                break;
                            case 1: // Edit mode
                                frameWork.gameMode = GameFramework.mode.edit;
                                break;
                            case 2: // Select level
                                // Cleared first so repeated visits do not append the same files
                                // again.
                                levelsMenu.fileItems.Clear();
                                List<FileName> allFiles = frameWork.dirInfo.result;
                                // A null result simply leaves the level list empty; the submenu
                                // still opens.
                                if (allFiles != null)
                                {
                                    for (int f = 0; f <= allFiles.Count - 1; f++)
                                    {
                                        // Every listed file is tagged builtIn before it is
                                        // offered.
                                        allFiles[f].lvlType = FileName.LevelTypes.builtIn;
                                        levelsMenu.fileItems.Add(allFiles[f]);
                                    }
                                }
                                menuState = mainMenuState.levels;
                                break;
                            case 3: // separator
                                break;
                            case 4: // Settings
                                menuState = mainMenuState.settings;
                                break;
                            case 5: // Networking
                                menuState = mainMenuState.network;
                                break;

                            case 6: // Credits
                                break;
                            case 7: // separator
                                break;
                            case 8: // quit game
                                frameWork.gameMode = GameFramework.mode.quit;
                                break;
                        }
                    }
                    // Escape on the main list returns quitGame to the caller without touching
                    // frameWork.gameMode, unlike the Quit game item, which sets gameMode to quit.
                    if (!frameWork.lastKeyState.IsKeyDown(Keys.Escape) && frameWork.keyState.IsKeyDown(Keys.Escape))
                    {
                        menuState = mainMenuState.quitGame;
                    }
                    break;

                case mainMenuState.levels:
                    menu.textColor = Color.DarkOliveGreen;

                    // updateFileMenu handles navigation and returns the entry under the cursor on
                    // every frame; it is acted on only when Enter is pressed.
                    chosenLevel = levelsMenu.updateFileMenu(frameWork.keyState, frameWork.lastKeyState);

                    if (frameWork.keyState.IsKeyDown(Keys.Enter) && !frameWork.lastKeyState.IsKeyDown(Keys.Enter))
                    {
                        // An empty level name means there is no usable entry, so Enter does
                        // nothing and the submenu stays open.
                        if (chosenLevel.level != "") 
                        {
                            story.currentLevel = chosenLevel;
                            // level is cleared first and loadLevel replaces it through ref. If the
                            // file is missing, loadLevel throws FileNotFoundException, which is
                            // not caught here and leaves level null.
                            level = null;
                            loadLevel(chosenLevel, content, ref level, camera);
                            infoString = "Level '" + chosenLevel.level + "' loaded";

                            // The server is given the same FileName and this menu, so it loads the
                            // level just chosen locally.
                            frameWork.netServer.loadLevel(content, this, chosenLevel);
                            // After a successful load the menu returns to main, where infoString
                            // is reset on the next frame.
                            menuState = mainMenuState.main;
                        }
                    }
                   

                    if (!frameWork.lastKeyState.IsKeyDown(Keys.Escape) && frameWork.keyState.IsKeyDown(Keys.Escape))
                    {
                        menuState = mainMenuState.main;
                    }
                    break;
                case mainMenuState.settings:
                    menu.textColor = Color.DarkOliveGreen;
                    settingsMenu.textColor = Color.LawnGreen;
                    settingsMenu.update(frameWork.keyState, frameWork.lastKeyState);
                    if (frameWork.keyState.IsKeyDown(Keys.Enter) && !frameWork.lastKeyState.IsKeyDown(Keys.Enter))
                    {
                        switch (settingsMenu.selectedItem)
                        {
                            case 0: //Resolution
                                menuState = mainMenuState.settingsResolution;
                                break;
                            case 1: //Fullscreen
                                menuState = mainMenuState.settingsFullscreen;
                                break;
                            case 2: //controls
                                menuState = mainMenuState.settingsControls;
                                break;
                            case 3: //back
                                menuState = mainMenuState.main;
                                break;
                        }
                    }
                    if (!frameWork.lastKeyState.IsKeyDown(Keys.Escape) && frameWork.keyState.IsKeyDown(Keys.Escape))
                    {
                        menuState = mainMenuState.main;
                    }
                    break;
                // Each leaf settings branch works the same way: Enter stores the choice in
                // frameWork and returns to settings, while Escape goes straight back to main.
                case mainMenuState.settingsControls:
                    settingsMenu.textColor = Color.DarkOliveGreen;
                    controlsMenu.update(frameWork.keyState, frameWork.lastKeyState);
                    if (frameWork.keyState.IsKeyDown(Keys.Enter) && !frameWork.lastKeyState.IsKeyDown(Keys.Enter))
                    {
                        switch (controlsMenu.selectedItem)
                        {
                            case 0:
                                frameWork.controlType = GameFramework.controlTypes.keyboard;
                                break;
                            case 1:
                                frameWork.controlType = GameFramework.controlTypes.mouse;
                                break;
                        }
                        // Runs on any Enter, so the list closes even if selectedItem matched no
                        // case.
                        menuState = mainMenuState.settings;
                    }
                    if (!frameWork.lastKeyState.IsKeyDown(Keys.Escape) && frameWork.keyState.IsKeyDown(Keys.Escape))
                    {
                        menuState = mainMenuState.main;
                    }
                    break;
                case mainMenuState.settingsFullscreen:
                    settingsMenu.textColor = Color.DarkOliveGreen;
                    fullScreenMenu.update(frameWork.keyState, frameWork.lastKeyState);
                    if (frameWork.keyState.IsKeyDown(Keys.Enter) && !frameWork.lastKeyState.IsKeyDown(Keys.Enter))
                    {
                        switch (fullScreenMenu.selectedItem)
                        {
                            case 0:
                                frameWork.fullScreen = true;
                                break;
                            case 1:
                                frameWork.fullScreen = false;
                                break;
                        }
                        menuState = mainMenuState.settings;
                    }
                    if (!frameWork.lastKeyState.IsKeyDown(Keys.Escape) && frameWork.keyState.IsKeyDown(Keys.Escape))
                    {
                        menuState = mainMenuState.main;
                    }
                    break;
                case mainMenuState.settingsResolution:
                    settingsMenu.textColor = Color.DarkOliveGreen;
                    resolutionMenu.update(frameWork.keyState, frameWork.lastKeyState);
                    if (frameWork.keyState.IsKeyDown(Keys.Enter) && !frameWork.lastKeyState.IsKeyDown(Keys.Enter))
                    {
                        switch (resolutionMenu.selectedItem)
                        {
                            case 0:
                                // Only the stored size changes here; nothing in this class applies
                                // it, or the fullScreen flag, to the graphics device or window.
                                frameWork.resolution = new Point(800,600);
                                break;
                            case 1:
                                frameWork.resolution = new Point(1024, 768);
                                break;
                            case 2:
                                frameWork.resolution = new Point(1280, 962);
                                break;
                        }
                        menuState = mainMenuState.settings;
                    }
                    if (!frameWork.lastKeyState.IsKeyDown(Keys.Escape) && frameWork.keyState.IsKeyDown(Keys.Escape))
                    {
                        menuState = mainMenuState.main;
                    }
                    break;

                case mainMenuState.network:
                    menu.textColor = Color.DarkOliveGreen;
                    networkMenu.textColor = Color.LawnGreen;
                    networkMenu.update(frameWork.keyState, frameWork.lastKeyState);
                            
                    // Refreshed every frame so the label follows serverActive right after a
                    // toggle.
                    if (frameWork.netServer.serverActive)
                    {
                        networkMenu.items[0] = "Stop server";
                    }
                    else
                    {
                        networkMenu.items[0] = "Start server";
                    }

                    if (frameWork.keyState.IsKeyDown(Keys.Enter) && !frameWork.lastKeyState.IsKeyDown(Keys.Enter))
                    {
                        switch (networkMenu.selectedItem)
                        {
                            case 0: // Start / stop server
                                // The message is picked before toggling, so it describes the
                                // change about to happen.
                                if (frameWork.netServer.serverActive)
                                {
                                    infoString = "Shutting down server";
                                }
                                else
                                {
                                    infoString = "Starting server";
                                }

                                frameWork.netServer.toggleServerActive();
                                break;
                            case 1: // Find servers
                                // Discovery is only started here; the servers branch reads
                                // netClient.serversFound on every frame.
                                frameWork.netClient.discoverServers();
                                menuState = mainMenuState.servers;
                                break;
                            case 2: // Disconnect
                                infoString = "Disconnecting from server";
                                // Enter leaves the state unchanged, so the network submenu stays
                                // open.
                                frameWork.netClient.disconnect();
                                break;
                            case 3: //back
                                menuState = mainMenuState.main;
                                break;
                        }
                        
                    }
                    if (!frameWork.lastKeyState.IsKeyDown(Keys.Escape) && frameWork.keyState.IsKeyDown(Keys.Escape))
                    {
                        menuState = mainMenuState.main;
                    }
                    break;

                case mainMenuState.servers:
                    menu.textColor = Color.DarkOliveGreen;
                    serversMenu.textColor = Color.LawnGreen;
                    // update runs before the rebuild below, so navigation works on the list built
                    // in the previous frame.
                    serversMenu.update(frameWork.keyState, frameWork.lastKeyState);

                    // Rebuilt every frame from serversFound, so servers found later appear. items
                    // and tags are kept in step, with Back and an empty tag at index 0, so
                    // tags[selectedItem] is the address of the chosen line. Example: with two
                    // servers found, items holds Back plus two labels and tags holds "" plus their
                    // two addresses.
                    serversMenu.items.Clear();
                    serversMenu.items.Add("Back");
                    serversMenu.tags.Clear();
                    serversMenu.tags.Add("");

                    if (frameWork.netClient.serversFound.Count > 0)
                    {
                        foreach (var server in frameWork.netClient.serversFound)
                        {
                            // Label is the name then the address; the address as a string is kept
                            // in tags and passed to connect.
                            serversMenu.items.Add(server.name + " " + server.addr);
                            serversMenu.tags.Add(server.addr.ToString());
                        }
                    }

                    if (frameWork.keyState.IsKeyDown(Keys.Enter) && !frameWork.lastKeyState.IsKeyDown(Keys.Enter))
                    {
                        switch (serversMenu.selectedItem)
                        {
                            case 0: //back
                                menuState = mainMenuState.network;
                                break;
                            default:
                                infoString = "Connecting to server";
                                // The menu stays on the server list after connecting; only Back or
                                // Escape leaves it.
                                frameWork.netClient.connect(serversMenu.tags[serversMenu.selectedItem]);
                                break;
                        }
                    }

                    // Escape here goes to main, whereas Back returns to network.
                    if (!frameWork.lastKeyState.IsKeyDown(Keys.Escape) && frameWork.keyState.IsKeyDown(Keys.Escape))
                    {
                        menuState = mainMenuState.main;
                    }
                    break;

            }
            // Returned even when unchanged, so the caller sees quitGame after Escape on the main
            // list.
            return menuState;
        }

        /// <summary>
        /// Loads a level XML file into level, loads its content with camera, then pads the map
        /// grid. Throws FileNotFoundException if the path does not exist.
        /// </summary>
        public void loadLevel(FileName levelFile, ContentManager content, ref Level level, MapCamera camera)
        {
            string filename = levelFile.nameWithPath;
            
           
            if (File.Exists(filename))
            {
                level = ReadObjectFromXmlFile(filename);

                using StreamReader reader = new StreamReader(filename);
                XmlSerializer serializer = new XmlSerializer(level.GetType());
                // The level assigned here, not the one from ReadObjectFromXmlFile, is the one
                // whose content is loaded and whose map is padded.
                level = (Level)serializer.Deserialize(reader);
                reader.Close();

                // loadContent runs before padding, so the cells added below do not exist yet when
                // it runs.
                level.loadContent(content, camera);
                // The loops use <=, so the grid ends with mapHeight + 1 rows of mapWidth + 1
                // cells. Existing rows and cells are kept, and longer lists are not trimmed.
                // Example: mapHeight 2 with one stored row adds rows for y = 1 and y = 2, giving
                // three.
                for (int y = 0; y <= level.map.mapHeight; y++)
                {
                    // Adding one row per y is enough, because each earlier pass has already grown
                    // rows to y entries.
                    if (y > level.map.rows.Count - 1) { level.map.rows.Add(new MapRow()); }
                    for (int x = 0; x <= level.map.mapWidth; x++)
                    {
                        if (x > level.map.rows[y].items.Count - 1) { level.map.rows[y].items.Add(new MapCell()); }
                    }
                }
            }
            else
            {
                throw new FileNotFoundException("Level file not found (" + filename + ")");
            }
        }
        
        /// <summary>
        /// Deserializes a Level from filename; a missing file or invalid XML throws out of this
        /// method.
        /// </summary>
        public static Level ReadObjectFromXmlFile(string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Level));
            using StreamReader reader = new StreamReader(filename);
            Level level = (Level)serializer.Deserialize(reader);
            reader.Close();
            return level;
        }

        // Save a class to an XML filename.
        public static void SaveObjectToXml(Level objectToSave, string filename)
        {
            // Overwrites filename if it exists. The writer is closed even if Serialize throws.
            XmlSerializer ser = new XmlSerializer(typeof(Level));
            using StreamWriter sw = new StreamWriter(filename);
            ser.Serialize(sw, objectToSave);
            sw.Close();
        }

        public static async Task CopyFile(string filename)
        {

        }

        /// <summary>
        /// Draws the menu screen with every position relative to the centre of camera.drawArea, so
        /// the layout follows the view size. Example: a 1024x768 draw area and an 800x600
        /// background put the background's top-left corner at (112, 84).
        /// </summary>
        public void draw(SpriteBatch spriteBatch, MapCamera camera, GraphicsDevice graphicsDevice)
        {
            // Main menu screen
            spriteBatch.Draw(menuBackGround, new Rectangle(
                (camera.drawArea.Width - menuBackGround.Width) / 2,
                (camera.drawArea.Height - menuBackGround.Height) / 2,
                menuBackGround.Width,
                menuBackGround.Height),
                Color.White);

            // The main list sits 280 pixels left of and above the centre; each submenu is drawn
            // 200 pixels to its right at the same height.
            menu.pos = new Point(camera.drawArea.Width / 2 - 280, camera.drawArea.Height / 2 - 280);
            menu.draw(spriteBatch, graphicsDevice);
            // Only one submenu is drawn at a time, chosen by menuState. The levels list uses
            // drawFileMenu because its entries are in fileItems, not items.
            if (menuState == mainMenuState.levels)
            {
                levelsMenu.pos = new Point(menu.pos.X + 200, menu.pos.Y);
                levelsMenu.drawFileMenu(spriteBatch, graphicsDevice);
            }
            else if (menuState == mainMenuState.settings)
            {
                settingsMenu.pos = new Point(menu.pos.X + 200, menu.pos.Y);
                settingsMenu.draw(spriteBatch, graphicsDevice);
            }
            else if (menuState == mainMenuState.settingsControls)
            {
                controlsMenu.pos = new Point(menu.pos.X + 200, menu.pos.Y);
                controlsMenu.draw(spriteBatch, graphicsDevice);
            }
            else if (menuState == mainMenuState.settingsFullscreen)
            {
                fullScreenMenu.pos = new Point(menu.pos.X + 200, menu.pos.Y);
                fullScreenMenu.draw(spriteBatch, graphicsDevice);
            }
            else if (menuState == mainMenuState.settingsResolution)
            {
                resolutionMenu.pos = new Point(menu.pos.X + 200, menu.pos.Y);
                resolutionMenu.draw(spriteBatch, graphicsDevice);
            }
            else if (menuState == mainMenuState.network)
            {
                networkMenu.pos = new Point(menu.pos.X + 200, menu.pos.Y);
                networkMenu.draw(spriteBatch, graphicsDevice);
            }
            else if (menuState == mainMenuState.servers)
            {
                serversMenu.pos = new Point(menu.pos.X + 200, menu.pos.Y);
                serversMenu.draw(spriteBatch, graphicsDevice);
            }
            // Skipped when empty; otherwise drawn with a "> " prefix 220 pixels below the centre.
            if (infoString != "")
            {
                spriteBatch.DrawString(spriteFont, ">   " + infoString, new Vector2(camera.drawArea.Width / 2 - 280, camera.drawArea.Height / 2 + 220), Color.PaleVioletRed);
            }
        }
    }
}
