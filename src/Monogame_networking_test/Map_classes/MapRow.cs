/*
 * Holds one row of map cells in a list; the row's width is the list's current cell count.
 */
using System.Collections.Generic;

namespace Monogame_networking_test.Map_classes
{
    public class MapRow
    {
        private List<MapCell> _items = new List<MapCell>();
        public List<MapCell> items {
            get { return _items; }
            set { _items = value; }
        }

        public int getWidth()
        {
            // An empty row has width zero.
            return _items.Count;
        }
    }
}
