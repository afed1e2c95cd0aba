/*
 * Stores one map square: its tile id, a walkability flag and an optional item such as a door. When
 * the cell holds a door, walkable and bulletCanPass come from the door's state instead of the
 * stored flag.
 */
using System.Xml.Serialization;

namespace Monogame_networking_test.Map_classes
{
    public class MapCell
    {
        private int _tile;

        private bool _walkable;
        public bool hasItem = false;
        public MapItem item = new MapItem();


        /// <summary>
        /// A new cell has no item (item is null and hasItem false), tile 0 and is not walkable;
        /// item must be set before hasItem is made true, because the properties below read item
        /// whenever hasItem is true.
        /// </summary>
        public MapCell()
        {
            item.hasDoor = false;
            item.door = null;
            hasItem = false;
            item = null;
            _tile = 0;
            _walkable = false;
        }
        public int tile
        {
            get { return _tile; }
            set { _tile = value; }
        }
        
        public bool walkable
        {
            get
            {
                if (hasItem && item.hasDoor)
                {
                    if (item.door.state == MapDoor.doorState.open)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                    return _walkable;
            }
            set { _walkable = value; }
        }

        /// <summary>
        /// Bullets are stopped only by closed or locked doors, so a door that is opening, closing
        /// or in a one-way state lets them through while still blocking walking. Its setter writes
        /// the same flag as walkable.
        /// </summary>
        public bool bulletCanPass
        {
            get
            {
                if (hasItem && item.hasDoor)
                {
                    if (item.door.state == MapDoor.doorState.closed || item.door.state == MapDoor.doorState.locked)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                    return _walkable;
            }
            set { _walkable = value; }
        }
    }
}
