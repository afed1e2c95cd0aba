using System.Diagnostics;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Main_menu;
using Monogame_networking_test.Sprite_classes;
using The_Mining_Colony_21.Edit_classes;
using The_Mining_Colony_21.Framework;
using The_Mining_Colony_21.Sprite_classes;
using The_Mining_Colony_21.Terminal;


namespace Monogame_networking_test
{
	/// <summary>
	/// This is the main class of the game 
	/// </summary>
	public class Game1 : Game
	{
		GraphicsDeviceManager graphics;
		SpriteBatch spriteBatch;
		KeyboardState lastKeyState;
		GameFramework frameWork = new GameFramework();
		MainMenu mainMenu = new MainMenu();

		// story and level
		public GameStory story = new GameStory();
		public Level level = new Level();
		MapCamera camera = new MapCamera();
		Map2D map = new Map2D();

		// player and bad guy
		PlayerCharacter localPlayer = new PlayerCharacter();
		public BadGuys badGuys = new BadGuys();

		// collision detection
		CollisionDetections collision = new CollisionDetections(1, 10, 2);

		// sound

		SoundEffect sndHum;
		SoundEffectInstance sndHumInstance;

		// fps

		int FPStoShow;
		long fps;
		long lastTime;

		public bool contentLoadFinished = false;

		GameControl gameControl = new GameControl();
		HUD hud = new HUD();

		Stopwatch stopWatch = new Stopwatch();

		EditControls editControls = new EditControls();

		/// <summary>
		/// The back buffer size and full screen flag must be set here, before the graphics device
		/// is created, to take effect at start.
		/// </summary>
		public Game1()
		{
			graphics = new GraphicsDeviceManager(this);

			graphics.PreferredBackBufferWidth = frameWork.resolution.X;
			graphics.PreferredBackBufferHeight = frameWork.resolution.Y;
			graphics.IsFullScreen = frameWork.fullScreen;

			Content.RootDirectory = "Content";
			this.IsMouseVisible = true;
		}

		protected override void Initialize()
		{

			// One extra tile column covers the partial tile left over when the width is not a
			// whole number of tiles; the height gets no extra row.
			camera.tilesWide = (graphics.PreferredBackBufferWidth / level.map.tileWidth) + 1;
			camera.tilesHigh = (graphics.PreferredBackBufferHeight / level.map.tileHeight);
			camera.drawArea = new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);

			// local server and client
			frameWork.netServer = new NetworkingServer();
			// The server is started before the client connects so the local client can reach it on
			// the same port at startup.
			frameWork.netServer.init(12345);
			frameWork.netClient = new NetworkingClient();
			frameWork.netClient.init(12345);
			frameWork.netClient.connect("");

			// Both sides send at most once every 100 ms, about ten updates a second, whatever the
			// frame rate.
			frameWork.netServer.comInterval = 100;
			frameWork.netClient.comInterval = 100;

			// The collision checks budget their time against this watch.
			stopWatch.Start();

			base.Initialize();


		}

		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			// Create a new SpriteBatch, which can be used to draw textures.
			spriteBatch = new SpriteBatch(GraphicsDevice);

			// The main menu must load its content first, since the server's loadContent uses it to
			// load the level.
			mainMenu.loadContent(this.Content);

			// hud and edit control
			hud.loadContent(Content);
			editControls.loadContent(this.Content, camera, level);

			// client and server
			frameWork.netServer.loadContent(this.Content, mainMenu);
			frameWork.netClient.loadContent(this.Content);

			localPlayer.sprite.spriteSheetName = "gfx/player_with_armour";
			localPlayer.sprite.spriteSheetWidth = 5;
			localPlayer.sprite.spriteSheetHeight = 1;

			
			localPlayer.sndWalkName = "sfx/step_cloth1";
			localPlayer.sndWalkPitch = 1.0f;
			localPlayer.sndRunName = "sfx/step_cloth2";
			localPlayer.sndHurtName = "sfx/sndPlayerHurt";
			localPlayer.sndDiesName = "sfx/sndPlayerDies";
			localPlayer.loadPlayerContent(this.Content);

			// load player spawn, maps and so on
			FileName levelFile = new FileName("", "TEST2");
			story.currentLevel = levelFile;
			// Level is cleared so loadLevel fills it through the ref parameter with a fresh
			// instance.
			level = null;
			mainMenu.loadLevel(levelFile, Content, ref level, camera);
			// The player and bad guys take the level's templates, so the editor, opened before any
			// Start game, shows and plays the level's own player.
			level.initGame(localPlayer, badGuys, camera);
			mainMenu.infoString = "Level '" + levelFile.level + "' loaded";

			contentLoadFinished = true;
		}

		/// <summary>
		/// This is called once per game frame and is the place to update
		/// game logic and mechanics.
		/// </summary>
		/// <param name="gameTime">
		/// Provides a snapshot of timing values.
		/// </param>
		protected override void Update(GameTime gameTime)
		{
			// try network

			frameWork.keyState = Keyboard.GetState();
			frameWork.mouseState = Mouse.GetState();

			// Both peers are polled every frame; each call reads at most one queued network
			// message.
			frameWork.netServer.update(frameWork.keyState, lastKeyState, gameTime);
			frameWork.netClient.update(frameWork.keyState, lastKeyState, gameTime);

			// Called every frame, but sendPacket drops calls that arrive within comInterval of the
			// last send.
			frameWork.netClient.sendPacket(localPlayer.serializeState(gameTime), gameTime);

			// The mode is captured before the switch, so lastGameMode holds the mode this frame
			// started in even if the switch changes it.
			GameFramework.mode previousMode = frameWork.gameMode;

			// game mode
			switch (frameWork.gameMode)
			{
				case GameFramework.mode.edit:
					editControls.update(this.frameWork, editControls, this.level, this.camera, this.badGuys, this.localPlayer, this, this.collision);
					editControls.menuHeight = 5;
					break;
				case GameFramework.mode.game:
					gameControl.update(frameWork, level, camera, localPlayer, gameTime, story, badGuys);
					collision.playerCollision(stopWatch, gameTime, badGuys, localPlayer, level, camera, ref frameWork.gameMode);
					collision.bulletCollision(stopWatch, gameTime, badGuys, localPlayer, camera, level, ref frameWork.gameMode);
					collision.badGuysBulletsCollision(stopWatch, gameTime, badGuys, localPlayer, ref frameWork.gameMode);
					editControls.menuHeight = 0;
					break;

				case GameFramework.mode.inGameTerminal:
					level.terminal.update(frameWork.keyState, ref frameWork.gameMode, level, localPlayer);
					break;

				case GameFramework.mode.gameMenu:
					// Reacts only on the frame Escape goes down, not while it is held.
					if (!lastKeyState.IsKeyDown(Keys.Escape) && frameWork.keyState.IsKeyDown(Keys.Escape))
					{
						Exit();
					}
					break;

				case GameFramework.mode.mainMenu:
					frameWork.dirInfo.getFileNames();
					if (mainMenu.update(ref frameWork, Content, ref level, camera, story) == MainMenu.mainMenuState.quitGame)
					{
						Exit();
					}
					// A resolution or full screen chosen in the settings goes to the graphics
					// device and the camera, as Initialize set them at start.
					if (graphics.PreferredBackBufferWidth != frameWork.resolution.X || graphics.PreferredBackBufferHeight != frameWork.resolution.Y
						|| graphics.IsFullScreen != frameWork.fullScreen)
					{
						graphics.PreferredBackBufferWidth = frameWork.resolution.X;
						graphics.PreferredBackBufferHeight = frameWork.resolution.Y;
						graphics.IsFullScreen = frameWork.fullScreen;
						graphics.ApplyChanges();
						camera.tilesWide = (graphics.PreferredBackBufferWidth / level.map.tileWidth) + 1;
						camera.tilesHigh = (graphics.PreferredBackBufferHeight / level.map.tileHeight);
						camera.drawArea = new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
					}
					break;

				case GameFramework.mode.levelFinished:
				case GameFramework.mode.gameOver:
					// Any key pressed after a frame with no keys down returns to the main menu, so
					// a key still held from play does not skip the game over or level finished
					// screen.
					if ((lastKeyState.GetPressedKeys().Length == 0) & (frameWork.keyState.GetPressedKeys().Length != 0))
					{
						frameWork.gameMode = GameFramework.mode.mainMenu;
					}
					break;

				case GameFramework.mode.quit:
					this.Exit();
					break;

				case GameFramework.mode.levelBriefing:
					// Each start loads the level afresh, with a new player and bad guys, and runs
					// its initGame.
					story.loadLevel(ref level, ref badGuys, ref localPlayer, Content, camera, mainMenu);
					localPlayer.loadPlayerContent(Content);
					// The briefing shows for one frame only before the game starts.
					frameWork.gameMode = GameFramework.mode.game;
					break;

			}

			// Previous key and mode state are stored last so the next frame can detect edges.
			frameWork.lastGameMode = previousMode;
			frameWork.lastKeyState = frameWork.keyState;
			lastKeyState = frameWork.keyState;

			base.Update(gameTime);

		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">
		/// Provides a snapshot of timing values.
		/// </param>
		protected override void Draw(GameTime gameTime)
		{
			this.GraphicsDevice.Clear(Color.DarkGray);

			// what to draw

			if (contentLoadFinished)
			{

				// This batch stays open through the main menu and briefing cases and is closed
				// only at the end of Draw, after the network status text.
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null);
				switch (frameWork.gameMode)
				{
					case GameFramework.mode.mainMenu:
						mainMenu.draw(spriteBatch, camera, GraphicsDevice);
						break;

					case GameFramework.mode.levelBriefing:
						level.briefingMessage.draw(spriteBatch);
						break;

					default:

						// draw map and so on
						level.map.draw(spriteBatch, camera, editControls.menuHeight, frameWork.gameMode);
						level.draw(spriteBatch, camera, DecorativeAnim.decorationDrawOrder.belowPlayer);

						localPlayer.draw(spriteBatch, camera, map, false);
						if (localPlayer.hasGun)
						{
							localPlayer.gun.draw(spriteBatch, camera, map);
						}
						badGuys.draw(spriteBatch, camera, map);

						frameWork.netClient.remotePlayers.draw(spriteBatch, camera, map);
						frameWork.netServer.drawServerView(spriteBatch, camera, map);
						level.draw(spriteBatch, camera, DecorativeAnim.decorationDrawOrder.AbovePlayer);

						// The first batch is ended here so the terminal and editor can draw with
						// their own blend states; a new batch is opened for the HUD and closed at
						// the end of Draw.
						spriteBatch.End();

						// sprite batch with scissors
						if (frameWork.gameMode == GameFramework.mode.inGameTerminal)
						{
							spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
							level.terminal.draw(spriteBatch, level.map, camera, GraphicsDevice, localPlayer);
							spriteBatch.End();
						}
						if (frameWork.gameMode == GameFramework.mode.edit)
						{
							spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, null);
							editControls.draw(graphics, GraphicsDevice, spriteBatch, camera, level, story);
							spriteBatch.End();
						}

						// draw some HUD
						spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);

						switch (frameWork.gameMode)
						{
							case GameFramework.mode.game:
								hud.draw(spriteBatch, camera, localPlayer, this.FPStoShow, frameWork.showFPS);
								break;

							case GameFramework.mode.gameOver:
								hud.drawGameOver(spriteBatch, new Point(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight));
								break;

							case GameFramework.mode.levelFinished:
								hud.drawLevelFinished(spriteBatch, new Point(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight));
								break;
						}

						break;
				}
				frameWork.netServer.draw(spriteBatch, GraphicsDevice, frameWork);
				frameWork.netClient.draw(spriteBatch, GraphicsDevice, camera, map, frameWork);
				spriteBatch.End();
				base.Draw(gameTime);
			}
		}
	}
}
