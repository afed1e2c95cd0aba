using System;

namespace Monogame_networking_test
{
    /// <summary>
    /// The main class.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Disposing the game after Run returns frees the graphics device and content.
            using (var game = new Game1())
                game.Run();
        }
    }
}
