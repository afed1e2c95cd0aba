/*
 * Tests for the main menu. They call MainMenu.update the way Game1 does in mainMenu mode, pressing
 * each key for one frame and releasing it for the next. atMainMenu gives the shared game a freshly
 * loaded MainMenu, so menu state left by other tests does not carry over. levelsCopy makes a temp
 * folder holding TEST2.lvl, so tests can add level files and make it the working directory without
 * touching the real levels folder. The file list is rebuilt before each menu frame, so files
 * written just before are listed.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Main_menu;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Sprite_classes;
using Xunit;
using static Monogame_networking_test.Tests.GameTests;

namespace Monogame_networking_test.Tests
{
    /// <summary>
    /// The main menu as Game1 drives it in mainMenu mode.
    /// </summary>
    [Collection("Game")]
    public class MainMenuTests
    {
        /// <summary>
        /// Each key is pressed for one frame and released for the next, as Game1 passes them.
        /// </summary>
        static MainMenu.mainMenuState menu(Game1 game, params Keys[] keys)
        {
            GameFramework frameWork = field<GameFramework>(game, "frameWork");
            MainMenu.mainMenuState state = MainMenu.mainMenuState.main;
            // Keys Down, Enter become four frames: Down, nothing, Enter, nothing.
            foreach (KeyboardState keyState in keys.SelectMany(k => new[] { new KeyboardState(k), new KeyboardState() }))
            {
                frameWork.keyState = keyState;
                // The list is refreshed every frame, so it follows changes to the working
                // directory.
                frameWork.dirInfo.getFileNames();
                // Only the state from the last frame is returned. With no keys, the result is
                // main.
                state = field<MainMenu>(game, "mainMenu").update(ref frameWork, game.Content, ref game.level, field<MapCamera>(game, "camera"), game.story);
                frameWork.lastKeyState = keyState;
            }
            return state;
        }

        /// <summary>
        /// The shared game with a main menu as new, in mainMenu mode.
        /// </summary>
        static Game1 atMainMenu()
        {
            Game1 game = startLevel();
            MainMenu mainMenu = new MainMenu();
            mainMenu.loadContent(game.Content);
            typeof(Game1).GetField("mainMenu", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, mainMenu);
            field<GameFramework>(game, "frameWork").gameMode = GameFramework.mode.mainMenu;
            return game;
        }

        static string levelsCopy()
        {
            string dir = Path.Combine(Path.GetTempPath(), "levels-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(levelsDir(), "TEST2.lvl"), Path.Combine(dir, "TEST2.lvl"));
            return dir;
        }

        [Fact]
        public void DirInfoListsTheLevelFilesOfTheWorkingDirectory()
        {
            string dir = levelsCopy();
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "");
            File.Copy(Path.Combine(dir, "TEST2.lvl"), Path.Combine(dir, "MINE.lvl"));
            Directory.SetCurrentDirectory(dir);
            DirInfo dirInfo = new DirInfo();
            dirInfo.getFileNames();
            // notes.txt is left out by the *.lvl filter. The names are sorted because
            // Directory.GetFiles does not guarantee any order.
            Assert.Equal(new[] { "MINE", "TEST2" }, dirInfo.result.Select(f => f.level).OrderBy(n => n));
            // The FileName made with an empty path has nameWithPath equal to the level name plus
            // ".lvl".
            Assert.All(dirInfo.result, f => Assert.Equal(f.level + ".lvl", f.nameWithPath));
        }

        [Fact]
        public void SelectedLevelIsLoadedAndTheNextStartPlaysIt()
        {
            Game1 game = atMainMenu();
            Level other = MainMenu.ReadObjectFromXmlFile(Path.Combine(levelsDir(), "TEST2.lvl"));
            other.playerTemplate.sprite.location = new Vector2(600, 300);
            other.spawnLocations.Clear();
            string dir = levelsCopy();
            MainMenu.SaveObjectToXml(other, Path.Combine(dir, "OTHER.lvl"));
            Directory.SetCurrentDirectory(dir);

            // The third entry opens the level list.
            menu(game, Keys.Down, Keys.Down, Keys.Enter);
            int index = field<GameFramework>(game, "frameWork").dirInfo.result.FindIndex(f => f.level == "OTHER");
            // The number of Down presses is the position of OTHER in dirInfo.result, so the menu's
            // list must follow that same order.
            menu(game, Enumerable.Repeat(Keys.Down, index).Append(Keys.Enter).ToArray());
            Assert.Equal("OTHER", game.story.currentLevel.level);
            // OTHER was saved with no spawn locations, so an empty list shows that OTHER itself
            // was loaded.
            Assert.Empty(game.level.spawnLocations);
            // The server's story follows the menu's choice as well.
            Assert.Equal("OTHER", field<GameFramework>(game, "frameWork").netServer.story.currentLevel.level);

            menu(game, Keys.Up, Keys.Up, Keys.Enter);
            // Start game takes effect on the next real frame, which puts the player at OTHER's
            // start position.
            game.RunOneFrame();
            Assert.Equal(new Vector2(600, 300), field<PlayerCharacter>(game, "localPlayer").sprite.location);

            // A level name with no .lvl file in the working directory throws rather than
            // returning.
            Assert.Throws<FileNotFoundException>(() => field<MainMenu>(game, "mainMenu").loadLevel(new FileName("", "MISSING"), game.Content, ref game.level, new MapCamera()));
        }

        [Fact]
        public void ResolutionChoiceReachesGraphicsDeviceAndCamera()
        {
            Game1 game = atMainMenu();
            try
            {
                // Down three times reaches the resolution entry, and the three Enter presses pick
                // 800 × 600. The new size is applied on the next RunOneFrame.
                menu(game, Keys.Down, Keys.Down, Keys.Down, Keys.Enter, Keys.Enter, Keys.Enter);
                game.RunOneFrame();
                Assert.Equal(800, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(600, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                MapCamera camera = field<MapCamera>(game, "camera");
                Assert.Equal(new Rectangle(0, 0, 800, 600), camera.drawArea);
                Assert.Equal(13, camera.tilesWide);
                Assert.Equal(9, camera.tilesHigh);
            }
            finally
            {
                // The finally block restores 1024 × 768, so later tests on the shared game see the
                // default back buffer and camera.
                field<GameFramework>(game, "frameWork").resolution = new Point(1024, 768);
                game.RunOneFrame();
            }
        }

        [Fact]
        public void QuitGameAndEscapeAtTheTopLevelQuit()
        {
            Game1 game = atMainMenu();
            GameFramework frameWork = field<GameFramework>(game, "frameWork");
            // The seventh entry, Quit game, sets the game mode to quit.
            menu(game, Enumerable.Repeat(Keys.Down, 6).Append(Keys.Enter).ToArray());
            Assert.Equal(GameFramework.mode.quit, frameWork.gameMode);

            // Escape inside a submenu goes back to main. At the top level, Escape gives quitGame.
            Assert.Equal(MainMenu.mainMenuState.main, menu(game, Keys.Up, Keys.Up, Keys.Enter, Keys.Escape));
            Assert.Equal(MainMenu.mainMenuState.quitGame, menu(game, Keys.Escape));
        }
    }
}
