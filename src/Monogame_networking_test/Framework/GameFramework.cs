/*
 * Holds the settings and per-frame state shared across the game in one mutable object. This covers
 * the input mode, display options, the current and previous game mode, the keyboard and mouse
 * snapshots, the networking server and client, and the directory listing results. MainMenu reads
 * the key snapshots from here and writes mode and display changes back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Monogame_networking_test.Main_menu;

namespace Monogame_networking_test.Framework
{
    public class GameFramework
    {
        public enum controlTypes
        {
            keyboard, 
            mouse
        }

        public enum mode
        {
            noChange = 0, 
            edit = 1, 
            game = 2, 
            gameOver = 3, 
            inGameTerminal = 4,
            gameMenu = 5,
            mainMenu = 6, 
            levelFinished = 7, 
            levelBriefing = 8,
            quit = 99
        }

        public controlTypes controlType = controlTypes.keyboard;
        public bool showFPS = true;
        public bool fullScreen;
        public Point resolution = new Point(1024,768);
        public mode gameMode = mode.mainMenu;
        public mode lastGameMode = mode.mainMenu;
        
        /// <summary>
        /// MainMenu counts a key as pressed only when it is down here and up in lastKeyState, so
        /// lastKeyState must hold the previous frame's snapshot for a press to fire once.
        /// </summary>
        public KeyboardState keyState;
        public KeyboardState lastKeyState;
        public MouseState mouseState;

        public NetworkingServer netServer;
        public NetworkingClient netClient;

        public DirInfo dirInfo = new DirInfo();

        
    }
}
