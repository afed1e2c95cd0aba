/*
 * One row of map cells; getWidth is the row's cell count, which loadLevel pads up to mapWidth + 1.
 */
using System.Collections.Generic;

namespace Monogame_networking_test.Map_classes
{
    public class MapRow
    {
        public List<MapCell> items
        {
            get { return _items; }
            set { _items = value; }
        }

        private List<MapCell> _items = new List<MapCell>();

        public int getWidth()
        {
            return _items.Count;
        }
    }
}
