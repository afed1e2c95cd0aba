/*
 * Names a level file; nameWithPath joins path and level with a backslash and adds .lvl, so path
 * "levels" with level "one" gives "levels\one.lvl".
 */
namespace Monogame_networking_test.Main_menu
{
    public class FileName
    {
        public enum LevelTypes
        {
            builtIn = 0, custom = 1
        };

        public FileName()
        {
        }

        public FileName(string filePath, string levelName)
        {
            path = filePath;
            level = levelName;
        }

        public string nameWithPath
        {
            get
            {
                // An empty path yields just the level name with .lvl and no leading separator.
                if (path == "")
                    return level + ".lvl";
                else
                    return path + "\\" + level + ".lvl";
            }
        }

        public string fileName
        {
            get { return level + ".lvl"; }
        }

        public string level;
        public string path;
        public LevelTypes lvlType;
    }
}
