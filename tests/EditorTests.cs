/*
 * Tests for the level editor on the shared game's TEST2 level. Each test drives
 * EditControls.update and EditControls.navigate by hand, the same way Game1 does. The mouse is
 * real: Mouse.SetPosition places the pointer, xdotool presses the buttons, and MonoGame's SDL
 * event pump is run through reflection before each frame so that those presses reach
 * Mouse.GetState. The constructor installs a freshly loaded EditControls in Game1's private field
 * and puts the camera at the origin. The click coordinates below rely on that, working in 64-pixel
 * tiles. Every class in the "Game" collection shares the single Game1, and xUnit runs those
 * classes one at a time.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Main_menu;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Sprite_classes;
using The_Mining_Colony_21.Edit_classes;
using The_Mining_Colony_21.Sprite_classes;
using Xunit;
using static Monogame_networking_test.Tests.GameTests;

namespace Monogame_networking_test.Tests
{
    /// <summary>
    /// The editor on TEST2, driven as Game1 drives it. The editor reads the mouse itself, so the
    /// pointer and its buttons are real: moved by the game and pressed with xdotool, then taken in
    /// through the window's event queue.
    /// </summary>
    [Collection("Game")]
    public class EditorTests
    {
        Game1 game;
        EditControls editor;
        MapCamera camera;

        public EditorTests()
        {
            // startLevel returns the one shared Game1, with TEST2 just reloaded, so edits left by
            // earlier tests do not carry over.
            game = startLevel();
            camera = field<MapCamera>(game, "camera");
            editor = new EditControls();
            editor.loadContent(game.Content, camera, game.level);
            // Replacing the private field makes Game1 and this test work on the same editor
            // instance.
            typeof(Game1).GetField("editControls", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, editor);
            field<GameFramework>(game, "frameWork").gameMode = GameFramework.mode.edit;
            // After this frame, lastGameMode is edit as well. Only then is the camera reset,
            // because the clicks assume that screen pixels are map pixels.
            update();
            camera.camLocation = Vector2.Zero;
        }

        void events()
        {
            // Calls the DesktopGL platform's private SdlRunLoop once, which drains the window's
            // SDL event queue into MonoGame's mouse state.
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
        }

        /// <summary>
        /// Game1's edit case, with the given keys as this frame's.
        /// </summary>
        void update(params Keys[] keys)
        {
            GameFramework frameWork = field<GameFramework>(game, "frameWork");
            events();
            frameWork.keyState = new KeyboardState(keys);
            editor.update(frameWork, editor, game.level, camera, game.badGuys, field<PlayerCharacter>(game, "localPlayer"), game, field<CollisionDetections>(game, "collision"));
            frameWork.lastGameMode = frameWork.gameMode;
            frameWork.lastKeyState = frameWork.keyState;
        }

        /// <summary>
        /// One editor frame with these keys down and the real mouse.
        /// </summary>
        void frame(params Keys[] keys)
        {
            events();
            // Reads the real pointer and buttons after pumping events. Unlike update, this frame
            // does not touch frameWork's key states.
            editor.navigate(new KeyboardState(keys), Mouse.GetState(), game.Window, game.level, camera, game.badGuys, field<PlayerCharacter>(game, "localPlayer"));
        }

        void keys(params Keys[] presses)
        {
            foreach (Keys key in presses)
            {
                // Each key is down for one frame and up for the next. A repeated key, such as the
                // eleven Add presses below, therefore arrives as separate presses with a release
                // between them.
                frame(key);
                frame();
            }
        }

        void xdotool(string args)
        {
            // Waits for xdotool to exit, then gives the X server 50 ms to deliver the event before
            // the next frame pumps the queue.
            Process.Start("xdotool", args).WaitForExit();
            Thread.Sleep(50);
        }

        /// <summary>
        /// The button numbers are X's: 1 is left and 3 is right. The held keys stay down in every
        /// frame of the click, so click(x, y, 1, Keys.X) is a left click with X held.
        /// </summary>
        void click(int x, int y, int button = 1, params Keys[] held)
        {
            Mouse.SetPosition(x, y);
            // The first frame registers the new pointer position while no button is down. The
            // button is then down for two frames and up for the last one.
            frame(held);
            xdotool("mousedown " + button);
            frame(held);
            frame(held);
            xdotool("mouseup " + button);
            frame(held);
        }

        /// <summary>
        /// The menu row starts at y = 448, seven 64-pixel rows down. So (3 * 64 + 10, menuTop + 10)
        /// lands 10 pixels inside menu column 3.
        /// </summary>
        const int menuTop = 7 * 64;
        /// <summary>
        /// rows are indexed by y and items by x, so cell(2, 5) is column 2 of row 5.
        /// </summary>
        MapCell cell(int x, int y) => game.level.map.rows[y].items[x];

        [Fact]
        public void EscapeLeavesToMainMenuAndTabToPlay()
        {
            update();
            update(Keys.Escape);
            Assert.Equal(GameFramework.mode.mainMenu, field<GameFramework>(game, "frameWork").gameMode);

            field<GameFramework>(game, "frameWork").gameMode = GameFramework.mode.edit;
            update();
            update(Keys.Tab);
            Assert.Equal(GameFramework.mode.game, field<GameFramework>(game, "frameWork").gameMode);
        }

        [Fact]
        public void PaintsPickedTileAndWalkability()
        {
            // Picking from the menu sets newTileId and also shows the choice in the window title.
            click(3 * 64 + 10, menuTop + 10);
            Assert.Equal(3, editor.newTileId);
            Assert.Equal("Tile 3", game.Window.Title);
            click(5 * 64 + 10, 5 * 64 + 10);
            Assert.Equal(3, cell(5, 5).tile);

            Assert.True(cell(5, 5).walkable);
            // A right click on the painted cell turns its walkable flag off.
            click(5 * 64 + 10, 5 * 64 + 10, 3);
            Assert.False(cell(5, 5).walkable);
        }

        [Fact]
        public void PlacesAndRemovesABadGuyWithItsSpawnLocation()
        {
            // After one Space the menu shows characters. Column 1 gives character id 0, because
            // column 0 is the player, as tested below.
            keys(Keys.Space);
            click(64 + 10, menuTop + 10);
            Assert.Equal(0, editor.newCharacterId);
            int spawns = game.level.spawnLocations.Count, badGuys = game.badGuys.badGuys.Count;
            click(400, 300);
            Assert.Equal(spawns + 1, game.level.spawnLocations.Count);
            Assert.Equal(new Vector2(400, 300), game.level.spawnLocations.Last().location);
            Assert.Equal(badGuys + 1, game.badGuys.badGuys.Count);

            // Clicking with X held, 5 pixels away from the placed bad guy, removes both the bad
            // guy and its spawn location.
            click(405, 305, 1, Keys.X);
            Assert.Equal(spawns, game.level.spawnLocations.Count);
            Assert.Equal(badGuys, game.badGuys.badGuys.Count);

            // an empty slot of the menu places nothing
            click(6 * 64 + 10, menuTop + 10);
            click(400, 300);
            Assert.Equal(spawns, game.level.spawnLocations.Count);

            // column 0 is the player: a click moves its start
            click(10, menuTop + 10);
            click(200, 150);
            Assert.Equal(new Vector2(200, 150), game.level.playerTemplate.sprite.location);
        }

        [Fact]
        public void PlacedSwitchTakesTheClickedItemsAsTargets()
        {
            keys(Keys.Space, Keys.Space);
            keys(Enumerable.Repeat(Keys.Add, 11).ToArray());
            click(3 * 64 + 10, menuTop + 10);
            // Eleven Add presses on the map-item page leave column 3 picking item id 113.
            Assert.Equal(113, editor.newMapItemId);
            click(2 * 64 + 10, 5 * 64 + 10);
            Assert.True(cell(2, 5).item.switchable.isSwitch);
            // Placing a switch puts the editor in selectTarget mode, where the following left
            // clicks pick its targets.
            Assert.Equal(EditControls.menuStateEnum.selectTarget, editor.menuState);

            click(3 * 64 + 10, 6 * 64 + 10);
            // A right click anywhere ends target selection and returns to the mapItems page.
            click(100, 100, 3);
            Assert.Equal(EditControls.menuStateEnum.mapItems, editor.menuState);
            // The switch holds the targetId of the item clicked at cell (3, 6), not the cell
            // coordinates.
            Assert.Equal(new[] { cell(3, 6).item.targetId }, cell(2, 5).item.switchable.targets);
        }

        [Fact]
        public void SavedLevelLoadsWithItsEdits()
        {
            // A fresh temp folder becomes the working directory, because the save writes its .lvl
            // file there.
            string dir = Path.Combine(Path.GetTempPath(), "levels-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            click(3 * 64 + 10, menuTop + 10);
            click(5 * 64 + 10, 5 * 64 + 10);
            click(6 * 64 + 10, 5 * 64 + 10, 3);
            keys(Keys.Space);
            click(64 + 10, menuTop + 10);
            click(400, 300);

            // S starts saving, the letters and digit type the name, and Enter writes MY1.lvl.
            keys(Keys.S, Keys.M, Keys.Y, Keys.D1, Keys.Enter);
            Assert.True(File.Exists(Path.Combine(dir, "MY1.lvl")));

            Level level = null;
            field<MainMenu>(game, "mainMenu").loadLevel(new FileName("", "MY1"), game.Content, ref level, new MapCamera());
            Assert.Equal(3, level.map.rows[5].items[5].tile);
            Assert.False(level.map.rows[5].items[6].walkable);
            Assert.Equal(game.level.spawnLocations.Count, level.spawnLocations.Count);
            // The door and switch checked here were not placed by this test, so the saved file
            // must also keep the level's own items and switch targets.
            Assert.True(level.map.rows[9].items[6].item.hasDoor);
            Assert.Equal(game.level.map.rows[6].items[9].item.switchable.targets, level.map.rows[6].items[9].item.switchable.targets);
            Assert.Equal(game.level.playerTemplate.sprite.location, level.playerTemplate.sprite.location);
        }
    }
}
