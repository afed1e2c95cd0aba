/*
 * Holds a player's credits, key counts, health packs, clips, guns and armour, starting with three
 * yellow keys and armour 5.
 */
using System.Collections.Generic;

namespace Monogame_networking_test.Sprite_classes
{
    public class PlayerBackpack
    {
        public int credits;
        public int keysYellow = 3;
        public int keysBlue = 0;
        public int keysRed = 0;
        public int healthPacks = 0;
        public int clips = 0;
        public List<Gun> guns = new List<Gun>();
        public float armourLevel = 5f;

    }
}
