/*
 * Runs the game loop. At startup it starts a local server and a client that connects to it through
 * the loopback address. It then loads the menu, network and player graphics. Each frame it polls
 * input, runs server and client networking, sends the local player's state, updates that player
 * and steps a mode switch on frameWork.gameMode. Key handling compares this frame's keyboard with
 * lastKeyState, so actions fire once per press, and drawing waits for contentLoadFinished and
 * layers the current mode's scene under the server and client status text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Sprite_classes;
using Monogame_networking_test.Main_menu;
using System.Diagnostics;
using static System.Net.Mime.MediaTypeNames;
using Monogame_networking_test.Map_classes;

namespace Monogame_networking_test
{
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Shared settings and state: resolution, fullScreen, the current gameMode, and the server
        /// and client objects that Initialize assigns before anything else uses them.
        /// </summary>
        GameFramework frameWork = new GameFramework();
        /// <summary>
        /// Keyboard from the previous Update; starts as the default state with no keys down and is
        /// overwritten at the end of each Update so that press edges can be detected.
        /// </summary>
        KeyboardState lastKeyState;
        MainMenu mainMenu = new MainMenu();
        public GameStory story = new GameStory();
        public Level level = new Level();
        MapCamera camera = new MapCamera();
        Map2D map = new Map2D();
        /// <summary>
        /// Set at the end of Update to the mode read at the start of that frame.
        /// </summary>
        public GameFramework.mode lastGameMode = GameFramework.mode.mainMenu;
        PlayerCharacter localPlayer = new PlayerCharacter(); 

        // content loadup
        public bool contentLoadFinished = false;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);

            // Window size and full-screen flag are taken from frameWork; these preferred values
            // take effect when the graphics device is created.
            graphics.PreferredBackBufferWidth = frameWork.resolution.X;
            graphics.PreferredBackBufferHeight = frameWork.resolution.Y;
            graphics.IsFullScreen = frameWork.fullScreen;

            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        protected override void Initialize()
        {
            frameWork.netServer = new NetworkingServer();
            frameWork.netServer.init(12345);

            frameWork.netClient = new NetworkingClient();
            frameWork.netClient.init(12345);
            frameWork.netClient.connect("");
            // Milliseconds between outgoing state packets on each side, used by the client's
            // sendPacket and the server's distributePlayers.
            frameWork.netServer.comInterval = 100;
            frameWork.netClient.comInterval = 100;
            
            // Log paths on App startup
            Debug.WriteLine("Launched from " + Environment.CurrentDirectory);
            Debug.WriteLine("Physical location " + AppDomain.CurrentDomain.BaseDirectory);
            Debug.WriteLine("AppContext.BaseDir " + AppContext.BaseDirectory);
            Debug.WriteLine("Runtime Call " + System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));

            // Called last, because the base Initialize is what goes on to call LoadContent.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            mainMenu.loadContent(this.Content);
            frameWork.netServer.loadContent(this.Content);
            frameWork.netClient.loadContent(this.Content);

            // Sheet name and the 5 by 1 frame grid are set before localPlayer.loadContent so they
            // are in place when it runs.
            localPlayer.sprite.spriteSheetName = "gfx/player_with_armour";
            localPlayer.sprite.spriteSheetWidth = 5;
            localPlayer.sprite.spriteSheetHeight = 1;
            localPlayer.loadContent(Content);

            contentLoadFinished = true;
            
        }

        protected override void Update(GameTime gameTime)
        {
            // For Mobile devices, this logic will close the Game when the Back button is pressed
            // Exit() is obsolete on iOS
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            // Read once per frame and handed to every consumer, so they all see the same snapshot.
            KeyboardState keyboardState = Keyboard.GetState();
            MouseState mouseState = Mouse.GetState();

            // networking update
            frameWork.netServer.update(keyboardState, lastKeyState, gameTime);
            // The client is asked to send the local player's state every frame, but sendPacket
            // only transmits once comInterval ms have passed since its last send.
            frameWork.netClient.update(keyboardState, lastKeyState, gameTime);
            frameWork.netClient.sendPacket(localPlayer.serializeState(gameTime), gameTime);
            localPlayer.update(keyboardState, gameTime);

            // Game logic update
            GameFramework.mode newGameMode = frameWork.gameMode;

            switch (frameWork.gameMode)
            {
                case GameFramework.mode.edit:
                    break;

                case GameFramework.mode.game:
                    break;

                case GameFramework.mode.inGameTerminal:
                    break;

                case GameFramework.mode.gameMenu:
                    // Edge test: true only on the frame Escape goes from up to down.
                    if (!lastKeyState.IsKeyDown(Keys.Escape)
                        && keyboardState.IsKeyDown(Keys.Escape))
                    {
                        Exit();
                    }

                    break;


                case GameFramework.mode.mainMenu:
                    // frameWork and level are passed by ref, so the menu can replace them; a
                    // quitGame result closes the game.
                    MainMenu.mainMenuState mainMenuChoice = mainMenu.update(keyboardState, lastKeyState, ref frameWork, Content, ref level, camera, story);
                    if (mainMenuChoice == MainMenu.mainMenuState.quitGame) Exit();

                    break;

                case GameFramework.mode.levelFinished:
                    if (lastKeyState.GetPressedKeys().Length == 0 && keyboardState.GetPressedKeys().Length != 0)
                    {
                    }
                    break;

                case GameFramework.mode.gameOver:
                    // Fires only when a key goes down after a frame with no keys held, so a key
                    // still held from play does not skip this screen.
                    if (lastKeyState.GetPressedKeys().Length == 0 && keyboardState.GetPressedKeys().Length != 0)
                    {
                        frameWork.gameMode = GameFramework.mode.mainMenu;
                    }

                    break;

                case GameFramework.mode.quit:

                       Exit();

                    break;

                case GameFramework.mode.levelBriefing:
                    // The briefing lasts one frame; the next Update already runs in game mode.
                    frameWork.gameMode = GameFramework.mode.game;
                    break;

                default:
                    break;
            }


            lastGameMode = newGameMode;

            // Must stay after every edge test above, since they all compare against the previous
            // frame's keys.
            lastKeyState = keyboardState;
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.DarkGray);

            // Drawing logic
            if (contentLoadFinished)
            {
                spriteBatch.Begin();

                // mainMenu draws the menu, levelBriefing draws nothing here, and every other mode
                // draws the local player plus the remote players the client tracks.
                switch (frameWork.gameMode)
                {
                    case GameFramework.mode.mainMenu:
                        mainMenu.draw(spriteBatch, camera, GraphicsDevice);
                        break;
                    case GameFramework.mode.levelBriefing:
                        break;
                    default:
                        localPlayer.draw(spriteBatch, camera, map, false);
                        frameWork.netClient.remotePlayers.draw(spriteBatch, camera, map);
                        break;

                }
                // Status overlays are drawn after the scene in every mode, so they sit on top.
                frameWork.netServer.draw(spriteBatch, GraphicsDevice, frameWork);
                frameWork.netClient.draw(spriteBatch, GraphicsDevice, camera, map, frameWork);

                spriteBatch.End();

                base.Draw(gameTime);
            }
        }
    }
}
