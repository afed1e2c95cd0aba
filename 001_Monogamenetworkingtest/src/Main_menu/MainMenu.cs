/*
 * Drives the main menu as a state machine. loadContent builds one Menu per screen. update advances
 * whichever menu the current mainMenuState selects and writes the chosen settings, game mode or
 * network action into the shared GameFramework. draw renders the main menu plus the submenu that
 * matches the state. Each call to update needs both the current and the previous keyboard state,
 * because every Enter and Escape action fires only on the frame the key goes down; the state
 * persists between calls, so a submenu opened in one frame is handled from the next frame on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Terminal;
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Monogame_networking_test.Main_menu
{
    public class MainMenu
    {
        /// <summary>
        /// Asset names passed to ContentManager.Load in loadContent; they must match entries built
        /// by the content pipeline.
        /// </summary>
        private String menuBackGroundName = "gfx/terminal_HUD_bkg800x600_1-02";
        private String spriteFontName = "fonts/spriteFontTerminal";
        private String spriteFontTitleName = "fonts/spriteFontTitle";

        /// <summary>
        /// Screens the menu can be in; update returns the current one. quitGame has no case in
        /// update, so once Escape sets it, update keeps returning quitGame and the caller has to
        /// act on it.
        /// </summary>
        public enum mainMenuState
        {
            main = 0, levels = 1, settings = 2, settingsResolution = 3, settingsFullscreen, settingsControls, network, servers, quitGame = 99
        };

        /// <summary>
        /// menu is the main menu, drawn in every state; each other Menu field is a submenu drawn
        /// beside it while its matching state is active.
        /// </summary>
        Menu menu;
        mainMenuState menuState;
        Menu levelsMenu;
        Menu settingsMenu;
        Menu fullScreenMenu;
        Menu resolutionMenu;
        Menu controlsMenu;
        Menu networkMenu;
        Menu serversMenu;
        /// <summary>
        /// Status line drawn below the menus; update overwrites it with the outcome of the latest
        /// action, and draw skips it when it is empty.
        /// </summary>
        public String infoString = "System ready";

        private Texture2D menuBackGround;
        private SpriteFont spriteFont;
        private SpriteFont spriteFontTitle;

        /// <summary>
        /// Must run before update or draw, since both dereference the Menu objects, fonts and
        /// texture created here. The positions given here are provisional, because draw recomputes
        /// each menu's pos every frame from the camera's draw area.
        /// </summary>
        public void loadContent(ContentManager content)
        {
            menuBackGround = content.Load<Texture2D>(menuBackGroundName);

            spriteFont = content.Load<SpriteFont>(spriteFontName);
            spriteFontTitle = content.Load<SpriteFont>(spriteFontTitleName);

            menu = new Menu(new Point(200, 200), spriteFontTitle, spriteFont);
            menu.title = "Main menu";
            menu.items.Add("Start game");
            menu.items.Add("Edit mode");
            menu.items.Add("Select level");
            // Blank entries are separators but still take an index, which is why the main menu
            // cases in update run from 0 to 8 with 3 and 7 doing nothing.
            menu.items.Add("");
            menu.items.Add("Settings");
            menu.items.Add("Networking");
            menu.items.Add("Credits");
            menu.items.Add("");
            menu.items.Add("Quit game");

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
            networkMenu.items.Add("Start server");
            networkMenu.items.Add("Find servers (on LAN)");
            networkMenu.items.Add("Disconnect from server");
            networkMenu.items.Add("Back");

            serversMenu = new Menu(new Point(600, 200), spriteFontTitle, spriteFont);
            serversMenu.title = "Choose server to connect to";
            // Starts with only Back; update rebuilds this list from the discovered servers every
            // frame.
            serversMenu.items.Add("Back");
        }

        /// <summary>
        /// Handles input for exactly one state per call. frameWork and level are passed by ref so
        /// that assignments reach the caller. Escape from any submenu jumps straight back to main,
        /// not to the parent menu.
        /// </summary>
        public mainMenuState update(KeyboardState keyState, KeyboardState lastKeyState, ref GameFramework frameWork, ContentManager content, ref Level level, MapCamera camera, GameStory story)
        {
            switch (menuState)
            {
                case mainMenuState.main:
                    // The focused menu is drawn LawnGreen and its parents DarkOliveGreen. Each
                    // state sets these colours itself, so the main menu turns bright again only
                    // when this case runs.
                    menu.textColor = Color.LawnGreen;
                    menu.update(keyState, lastKeyState);
                    infoString = "System ready";

                    // Edge test: Enter must be down now and up on the previous frame. Without it,
                    // a held Enter would fire every frame, and the press that opens a submenu
                    // would also pick an item in that submenu on the next frame.
                    if ((keyState.IsKeyDown(Keys.Enter)) && (!lastKeyState.IsKeyDown(Keys.Enter)))
                    {
                        switch (menu.selectedItem)
                        {
                            // Indexes follow the order in which items are added in loadContent, so
                            // adding or reordering items there means renumbering these cases.
                            case 0:
                                frameWork.gameMode = GameFramework.mode.levelBriefing;
                                break;

                            case 1:
                                frameWork.gameMode = GameFramework.mode.edit;
                                break;

                            case 2:
                                menuState = mainMenuState.levels;
                                break;

                            case 3:
                                break;

                            case 4:
                                menuState = mainMenuState.settings;
                                break;

                            case 5:
                                menuState = mainMenuState.network;
                                break;

                            case 6:
                                break;

                            case 7:
                                break;

                            case 8:
                                frameWork.gameMode = GameFramework.mode.quit;
                                break;
                        }
                    }

                    if ((!lastKeyState.IsKeyDown(Keys.Escape)) && (keyState.IsKeyDown(Keys.Escape)))
                        menuState = mainMenuState.quitGame;
                    break;

                // Only Escape is handled in this state; the main menu is dimmed while draw shows
                // levelsMenu through drawFileMenu.
                case mainMenuState.levels:
                    menu.textColor = Color.DarkOliveGreen;

                    if ((!lastKeyState.IsKeyDown(Keys.Escape)) && (keyState.IsKeyDown(Keys.Escape)))
                        menuState = mainMenuState.main;
                    break;

                case mainMenuState.settings:
                    menu.textColor = Color.DarkOliveGreen;
                    settingsMenu.textColor = Color.LawnGreen;
                    settingsMenu.update(keyState, lastKeyState);

                    if ((keyState.IsKeyDown(Keys.Enter)) && (!lastKeyState.IsKeyDown(Keys.Enter)))
                    {
                        switch (settingsMenu.selectedItem)
                        {
                            case 0:
                                menuState = mainMenuState.settingsResolution;
                                break;

                            case 1:
                                menuState = mainMenuState.settingsFullscreen;
                                break;

                            case 2:
                                menuState = mainMenuState.settingsControls;
                                break;

                            case 3:
                                menuState = mainMenuState.main;
                                break;
                        }
                    }

                    if ((!lastKeyState.IsKeyDown(Keys.Escape)) && (keyState.IsKeyDown(Keys.Escape)))
                        menuState = mainMenuState.main;
                    break;

                // Enter stores the choice in frameWork.controlType and returns to the settings
                // menu.
                case mainMenuState.settingsControls:
                    settingsMenu.textColor = Color.DarkOliveGreen;
                    controlsMenu.update(keyState, lastKeyState);

                    if ((keyState.IsKeyDown(Keys.Enter)) && (!lastKeyState.IsKeyDown(Keys.Enter)))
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
                        // Placed after the switch so that any Enter press closes this submenu,
                        // whichever item is selected.
                        menuState = mainMenuState.settings;
                    }

                    if ((!lastKeyState.IsKeyDown(Keys.Escape)) && (keyState.IsKeyDown(Keys.Escape)))
                        menuState = mainMenuState.main;
                    break;

                case mainMenuState.settingsFullscreen:
                    settingsMenu.textColor = Color.DarkOliveGreen;
                    fullScreenMenu.update(keyState, lastKeyState);

                    if ((keyState.IsKeyDown(Keys.Enter)) && (!lastKeyState.IsKeyDown(Keys.Enter)))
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

                    if ((!lastKeyState.IsKeyDown(Keys.Escape)) && (keyState.IsKeyDown(Keys.Escape)))
                        menuState = mainMenuState.main;
                    break;

                // The selected index maps to the Point listed in resolutionMenu; for example,
                // index 1 stores 1024x768 in frameWork.resolution.
                case mainMenuState.settingsResolution:
                    settingsMenu.textColor = Color.DarkOliveGreen;
                    resolutionMenu.update(keyState, lastKeyState);

                    if ((keyState.IsKeyDown(Keys.Enter)) && (!lastKeyState.IsKeyDown(Keys.Enter)))
                    {
                        switch (resolutionMenu.selectedItem)
                        {
                            case 0:
                                frameWork.resolution = new Point(800, 600);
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

                    if ((!lastKeyState.IsKeyDown(Keys.Escape)) && (keyState.IsKeyDown(Keys.Escape)))
                        menuState = mainMenuState.main;
                    break;

                case mainMenuState.network:
                    menu.textColor = Color.DarkOliveGreen;
                    networkMenu.textColor = Color.LawnGreen;
                    networkMenu.update(keyState, lastKeyState);

                    // Relabels the first item every frame from the server's live state, so the
                    // label stays right after each toggle. frameWork.netServer must be non-null
                    // whenever this state is active.
                    if (frameWork.netServer.serverActive)
                        networkMenu.items[0] = "Stop server";
                    else
                        networkMenu.items[0] = "Start server";

                    if ((keyState.IsKeyDown(Keys.Enter)) && (!lastKeyState.IsKeyDown(Keys.Enter)))
                    {
                        switch (networkMenu.selectedItem)
                        {
                            case 0:
                                // The message is chosen before toggling, so it describes the
                                // change about to happen rather than the resulting state.
                                if (frameWork.netServer.serverActive)
                                    infoString = "Shutting down server";
                                else
                                    infoString = "Starting server";
                                frameWork.netServer.toggleServerActive();
                                break;

                            case 1:
                                // Discovery is started and the servers screen opens at once; from
                                // then on, that screen lists whatever serversFound holds on each
                                // frame.
                                frameWork.netClient.discoverServers();
                                menuState = mainMenuState.servers;
                                break;

                            case 2:
                                infoString = "Disconnecting from server";
                                frameWork.netClient.disconnect();
                                break;

                            case 3:
                                menuState = mainMenuState.main;
                                break;
                        }
                    }

                    if ((!lastKeyState.IsKeyDown(Keys.Escape)) && (keyState.IsKeyDown(Keys.Escape)))
                        menuState = mainMenuState.main;
                    break;

                case mainMenuState.servers:
                    menu.textColor = Color.DarkOliveGreen;
                    serversMenu.textColor = Color.LawnGreen;
                    // serversMenu.update runs before the lists are rebuilt below, so it moves the
                    // selection over the list as it was built on the previous frame.
                    serversMenu.update(keyState, lastKeyState);

                    // Rebuilt every frame: index 0 is Back with an empty tag, followed by one
                    // entry per found server. With two servers found, items are Back, A, B and
                    // tags are "", A's address, B's address, so selectedItem 2 connects to B.
                    serversMenu.items.Clear();
                    serversMenu.items.Add("Back");
                    serversMenu.tags.Clear();
                    serversMenu.tags.Add("");
                    if (frameWork.netClient.serversFound.Count > 0)
                    {
                        // Each label shows name then address. The address string alone is also
                        // added to tags for connecting, at the same index as its label.
                        foreach ((System.Net.IPAddress, string) server in frameWork.netClient.serversFound)
                        {
                            serversMenu.items.Add(server.Item2 + " " + server.Item1?.ToString());
                            serversMenu.tags.Add(server.Item1.ToString());
                        }
                    }
                    if ((keyState.IsKeyDown(Keys.Enter)) && (!lastKeyState.IsKeyDown(Keys.Enter)))
                    {
                        switch (serversMenu.selectedItem)
                        {
                            case 0:
                                menuState = mainMenuState.network;
                                break;

                            default:
                                infoString = "Connecting to server";
                                // Any index other than 0 is a server, and the tag at the same
                                // index holds the address string passed to connect.
                                frameWork.netClient.connect(serversMenu.tags[serversMenu.selectedItem]);
                                break;
                        }
                    }

                    if ((!lastKeyState.IsKeyDown(Keys.Escape)) && (keyState.IsKeyDown(Keys.Escape)))
                        menuState = mainMenuState.main;
                    break;
            }

            return menuState;
        }

        /// <summary>
        /// Replaces the caller's level with the one read from levelFile, loads its content, then
        /// pads the map grid.
        /// </summary>
        public void loadLevel(FileName levelFile, ContentManager content, ref Level level, MapCamera camera)
        {
            string fileName = levelFile.nameWithPath;

            level = new Level();

            // Runs the read on a thread-pool task and blocks on Wait, so loadLevel returns only
            // after the read has finished and its result has been taken as the level.
            var task = Task.Run(() => ReadObjectFromXmlFileAsync<Level>(fileName).Result);
            task.Wait();
            level = task.Result;

            level.loadContent(content, camera);

            // The loops use <=, so they ensure mapHeight + 1 rows of mapWidth + 1 cells each; for
            // example, mapHeight 2 and mapWidth 3 give rows 0 to 2 with cells 0 to 3. Existing
            // rows and cells are kept, and only missing ones are appended as new MapRow or MapCell
            // objects.
            for (int row = 0; row <= level.map.mapHeight; row++)
            {
                if (row > level.map.rows.Count - 1)
                    level.map.rows.Add(new MapRow());

                for (int cell = 0; cell <= level.map.mapWidth; cell++)
                {
                    if (cell > level.map.rows[row].items.Count - 1)
                        level.map.rows[row].items.Add(new MapCell());
                }
            }
        }

        public static Task<T> ReadObjectFromXmlFileAsync<T>(string filename)
        {
            T objectToReturn = default;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return null;
        }

        public static async Task SaveObjectToXml<T>(T objectToSave, string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
        }

        public static async Task CopyFile(string filename)
        {
        }

        /// <summary>
        /// Positions are recomputed on every call from camera.drawArea. The main menu sits 280 px
        /// left of and above the centre, and each submenu sits 200 px to the right of the main
        /// menu.
        /// </summary>
        public void draw(SpriteBatch spriteBatch, MapCamera camera, GraphicsDevice graphicsDevice)
        {
            // Centres the background; for example, a 1024-wide draw area and an 800-wide texture
            // give x = (1024 - 800) / 2 = 112.
            spriteBatch.Draw(menuBackGround, new Rectangle((camera.drawArea.Width - menuBackGround.Width) / 2, (camera.drawArea.Height - menuBackGround.Height) / 2, menuBackGround.Width, menuBackGround.Height), Color.White);

            menu.pos = new Point(camera.drawArea.Width / 2 - 280, camera.drawArea.Height / 2 - 280);
            menu.draw(spriteBatch, graphicsDevice);

            // Only the submenu for the current state is drawn; in the main and quitGame states the
            // main menu is drawn alone.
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

            if (infoString != "")
            {
                // Drawn 220 px below the centre, aligned with the left edge of the main menu.
                spriteBatch.DrawString(spriteFont, ">   " + infoString, new Vector2(camera.drawArea.Width / 2 - 280, camera.drawArea.Height / 2 + 220), Color.PaleVioletRed);
            }
        }
    }
}
