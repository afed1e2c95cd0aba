/*
 * Holds the level file for one entry in the story.
 */
using Monogame_networking_test.Main_menu;

namespace Monogame_networking_test.Map_classes
{
    public class StoryLineItem
    {
        public FileName levelName;
    }
}
