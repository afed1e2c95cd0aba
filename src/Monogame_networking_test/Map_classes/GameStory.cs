/*
 * Tracks which level of a story line is current and swaps in a fresh level, player and enemy set
 * when that level is loaded.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Monogame_networking_test.Sprite_classes;
using Monogame_networking_test.Main_menu;

namespace Monogame_networking_test.Map_classes
{
    public class GameStory
    {
        public FileName currentLevel;
        public List<StoryLineItem> storyLine = new List<StoryLineItem>();

        public string nextLevel;

        /// <summary>
        /// Level, badguys and player are replaced through ref; mainMenu.loadLevel must leave level
        /// non-null because initGame is then called on it. An empty level name leaves all three
        /// untouched.
        /// </summary>
        public void loadLevel(ref Level level, ref BadGuys badguys, ref PlayerCharacter player, ContentManager content, MapCamera camera, MainMenu mainMenu)
        {
            if (currentLevel.level != "")
            {
                level = null;
                badguys = new BadGuys();
                player = new PlayerCharacter();
                mainMenu.loadLevel(currentLevel, content, ref level,  camera);
                level.initGame(player, badguys, camera);
            }
            //else skip this level - e.g. save game has advanced as a whole
        }

        public void gotoNextLevel()
        {
            // Names are compared case-insensitively and the first match wins; with no match
            // currentLevel stays as it was, and a null nextLevel throws.
            foreach (var level in storyLine)
            {
                if (level.levelName.level.ToLower() == nextLevel.ToLower() )
                {
                    currentLevel = level.levelName;
                    break;
                }
            }
        }
    }
}
