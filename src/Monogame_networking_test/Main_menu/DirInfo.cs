using System.Collections.Generic;
using System.IO;

namespace Monogame_networking_test.Main_menu
{
    /// <summary>
    /// Lists the level files of the working directory, where loadLevel and SaveObjectToXml look.
    /// </summary>
    public class DirInfo
    {
        public List<FileName> result = new List<FileName>();

        public void getFileNames()
        {
            result = new List<FileName>();
            foreach (string file in Directory.GetFiles(Directory.GetCurrentDirectory(), "*.lvl"))
            {
                result.Add(new FileName("", Path.GetFileNameWithoutExtension(file)));
            }
        }
    }
}
