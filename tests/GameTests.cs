/*
 * Shared helpers for all the game tests, plus two tests of their own. levelsDir finds the levels
 * folder by walking up from the test binary. field reads private fields by reflection. startLevel
 * creates one Game1 for the whole run and restarts TEST2 through the levelBriefing mode. play
 * repeats Game1's game-mode steps by hand, using a static clock that keeps rising. Each test
 * expects startLevel to be called first, since it sets the working directory and resets the level.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Main_menu;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Sprite_classes;
using The_Mining_Colony_21.Framework;
using The_Mining_Colony_21.Sprite_classes;
using Xunit;

namespace Monogame_networking_test.Tests
{
    /// <summary>
    /// Runs Game1 as Program does, in the folder that holds the levels (an X display is needed:
    /// xvfb-run).
    /// </summary>
    [Collection("Game")]
    public class GameTests
    {
        public static string levelsDir()
        {
            string dir = AppContext.BaseDirectory;
            // Each pass moves one folder up. If TEST2.lvl is never found, GetDirectoryName returns
            // null at the root and Path.Combine throws ArgumentNullException.
            while (!File.Exists(Path.Combine(dir, "levels", "TEST2.lvl")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "levels");
        }

        public static T field<T>(object owner, string name)
        {
            // Finds public or private instance fields declared on the runtime type. A missing name
            // makes GetField return null, and GetValue then throws NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        static Game1 shared;

        /// <summary>
        /// The program, started once for all the tests (an X server holds only so many game
        /// windows), then a fresh level of TEST2 started as Start game does.
        /// </summary>
        public static Game1 startLevel()
        {
            // The working directory is set on every call, because some tests move it to temp
            // folders and level files are looked up relative to it.
            Directory.SetCurrentDirectory(levelsDir());
            if (shared == null)
            {
                shared = new Game1();
                // The first frame initialises the game and loads its content. Later calls reuse
                // the same window.
                shared.RunOneFrame();
            }
            GameFramework frameWork = field<GameFramework>(shared, "frameWork");
            shared.story.currentLevel = new FileName("", "TEST2");
            frameWork.controlType = GameFramework.controlTypes.keyboard;
            // In levelBriefing mode, the next RunOneFrame loads story.currentLevel. The one play
            // frame after it runs TEST2 in game mode.
            frameWork.gameMode = GameFramework.mode.levelBriefing;
            shared.RunOneFrame();
            play(shared, 1);
            return shared;
        }

        /// <summary>
        /// This clock is shared by all tests and never reset, so the times passed to the game keep
        /// rising from one test to the next. It starts at 1000 ms.
        /// </summary>
        static double time = 1000;

        /// <summary>
        /// Game-mode frames of 16 ms with the given keys held, as Game1's game case runs them.
        /// </summary>
        public static void play(Game1 game, int frames, params Keys[] keys)
        {
            GameFramework frameWork = field<GameFramework>(game, "frameWork");
            for (int i = 0; i < frames; i++)
            {
                time += 16;
                frameWork.keyState = new KeyboardState(keys);
                GameTime gameTime = new GameTime(TimeSpan.FromMilliseconds(time), TimeSpan.FromMilliseconds(16));
                PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
                MapCamera camera = field<MapCamera>(game, "camera");
                CollisionDetections collision = field<CollisionDetections>(game, "collision");
                Stopwatch stopWatch = field<Stopwatch>(game, "stopWatch");
                // Control comes first, then the player, bullet and bad-guy bullet collision
                // checks. The last three can change the mode through the ref argument.
                field<GameControl>(game, "gameControl").update(frameWork, game.level, camera, player, gameTime, game.story, game.badGuys);
                collision.playerCollision(stopWatch, gameTime, game.badGuys, player, game.level, camera, ref frameWork.gameMode);
                collision.bulletCollision(stopWatch, gameTime, game.badGuys, player, camera, game.level, ref frameWork.gameMode);
                collision.badGuysBulletsCollision(stopWatch, gameTime, game.badGuys, player, ref frameWork.gameMode);
                // Copied after the frame, so a key passed in consecutive play calls counts as
                // held.
                frameWork.lastKeyState = frameWork.keyState;
            }
        }

        [Fact]
        public void StartsWithContentAndTest2Loaded()
        {
            Game1 game = startLevel();

            Assert.True(game.contentLoadFinished);
            Assert.Equal("TEST2", game.story.currentLevel.level);
            Assert.NotNull(game.level.map.tileSet);
            Assert.Equal(24, game.level.map.mapWidth);
            Assert.NotEmpty(game.level.spawnLocations);
            // This expects 1024 × 768. The resolution test restores that size in its finally
            // block.
            Assert.Equal(new Point(1024, 768), new Point(game.GraphicsDevice.PresentationParameters.BackBufferWidth, game.GraphicsDevice.PresentationParameters.BackBufferHeight));
        }

        [Fact]
        public void ServerRespawnsALoadSpawnOnceItsBadGuyIsGone()
        {
            Game1 game = startLevel();
            NetworkingServer server = field<GameFramework>(game, "frameWork").netServer;
            server.loadLevel(game.Content, field<MainMenu>(game, "mainMenu"));
            BadGuys badGuys = field<BadGuys>(server, "serverBadGuys");
            // With two respawns left, five updates still hold one bad guy while it lives. After it
            // is cleared, a single update spawns it again and uses up one respawn.
            server.level.spawnLocations[0].respawnTimes = 2;
            for (int i = 0; i < 5; i++)
            {
                server.update(new KeyboardState(), new KeyboardState(), new GameTime());
            }
            Assert.Single(badGuys.badGuys);

            badGuys.badGuys.Clear();
            server.update(new KeyboardState(), new KeyboardState(), new GameTime());
            Assert.Single(badGuys.badGuys);
            Assert.Equal(1, server.level.spawnLocations[0].respawnTimes);
        }
    }
}
