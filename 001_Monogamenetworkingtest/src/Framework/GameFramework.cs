/*
 * Holds the shared game settings, network endpoints and current game mode, which the main menu
 * reads and writes through a ref parameter.
 */
using Microsoft.Xna.Framework;

namespace Monogame_networking_test.Framework
{
    public class GameFramework
    {
        public enum controlTypes
        {
            keyboard = 0,
            mouse
        };
        public controlTypes controlType = controlTypes.keyboard;
        public bool fullScreen;
        public bool showFPS = true;
        public Point resolution = new Point(1024, 768);
        public NetworkingServer netServer;
        public NetworkingClient netClient;
        /// <summary>
        /// Switchable.operated returns noChange when a press does not change the mode.
        /// </summary>
        public enum mode
        {
            noChange = 0, edit, game, gameOver, inGameTerminal, gameMenu, mainMenu, levelFinished, levelBriefing, quit = 99
        }
        public mode gameMode = mode.mainMenu;
    }
}
