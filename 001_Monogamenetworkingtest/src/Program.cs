/*
 * Entry point: creates Game1, runs its loop on an STA thread, and disposes it when the loop ends.
 */
using System;

namespace Monogame_networking_test
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (var game = new Game1())
                game.Run();
        }
    }
}
