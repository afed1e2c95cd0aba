using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Monogame_networking_test;
using Xunit;

namespace Monogame_networking_test.Tests
{
    /// <summary>
    /// Runs Game1 as Program does, in the folder that holds the levels (an X display is needed:
    /// xvfb-run). One game at a time, since each binds the local server's port.
    /// </summary>
    [Collection("Game")]
    public class GameTests
    {
        public static string levelsDir()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "levels", "TEST2.lvl")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "levels");
        }

        public static T field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void StartsWithContentAndTest2Loaded()
        {
            Directory.SetCurrentDirectory(levelsDir());
            using (Game1 game = new Game1())
            {
                game.RunOneFrame();

                Assert.True(game.contentLoadFinished);
                Assert.Equal("TEST2", game.story.currentLevel.level);
                Assert.NotNull(game.level.map.tileSet);
                Assert.Equal(24, game.level.map.mapWidth);
                Assert.NotEmpty(game.level.spawnLocations);
                Assert.Equal(new Point(1024, 768), new Point(game.GraphicsDevice.PresentationParameters.BackBufferWidth, game.GraphicsDevice.PresentationParameters.BackBufferHeight));
            }
        }
    }
}
