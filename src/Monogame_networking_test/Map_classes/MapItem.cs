/*
 * Describes one item placed in a map cell: pickup values, keys, terminal and store data, an
 * optional door and an optional switch. The copy constructor builds a new item from a template
 * under a fresh target id. update, called per cell, runs the switch timer, then the door, then any
 * tile animation, in that order. While the item is a switch, the tile property reports the
 * switch's current tile instead of the stored one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Monogame_networking_test.Sprite_classes;
using Monogame_networking_test.Terminal;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Monogame_networking_test.Map_classes
{
    public class MapItem
    {
        /// <summary>
        /// Id that Switchable.toggle matches against a switch's targets to find the items that
        /// switch drives.
        /// </summary>
        public int targetId;

        public int _tile = 0;
        public string name = "";
        public Vector2 location;
        public float health = 0;
        public float armour = 0;
        public bool canPickUp = true;
        public bool canCarryInBackpack = false;
        public int bullets = 0;
        public int clips = 0;
        public int credits = 0;

        public enum KeyTypes
        {
            yellow = 0,
            blue = 1,
            red = 2,
            none = 9
        };
        public KeyTypes keyType = KeyTypes.blue;
        public int keys = 0;
        public bool isTerminal = false;
        public Switchable switchable = new Switchable();
        public StoreItem storeInfo;

        public Vector2 posOffset = Vector2.Zero;
        public float orientation = 0;

        // graphics
        public Sprite.AnimState playAnim = Sprite.AnimState.no;
        public AnimDefinition anim = new AnimDefinition(0, 0, 0);

        public bool hasDoor = false;
        public MapDoor door = new MapDoor();

        public MapItem() { }

        /// <summary>
        /// Copies the template's values into a new item with its own targetId. The targets list
        /// goes into a new List, so the copy's switch can be edited without affecting the template.
        /// location, playAnim, hasDoor and door are not copied and keep their defaults.
        /// template.storeInfo is dereferenced, so it must be non-null.
        /// </summary>
        public MapItem(MapItem template, int newTargetId)
        {
            targetId = newTargetId;
            _tile = template._tile;
            name = template.name;
            health = template.health;
            armour = template.armour;
            canPickUp = template.canPickUp;
            canCarryInBackpack = template.canCarryInBackpack;
            bullets = template.bullets;
            clips = template.clips;
            credits = template.credits;
            keyType = template.keyType;
            keys = template.keys;
            isTerminal = template.isTerminal;
            anim = new AnimDefinition(template.anim);

            // switchable
            switchable.isSwitch = template.switchable.isSwitch;
            switchable.state = template.switchable.state;
            switchable.targets = new List<int>(template.switchable.targets);
            switchable.tileIdOff = template.switchable.tileIdOff;
            switchable.tileIdOn = template.switchable.tileIdOn;
            switchable.type = template.switchable.type;

            posOffset = template.posOffset;
            orientation = template.orientation;

            storeInfo = new StoreItem();
            storeInfo.description = template.storeInfo.description;
            storeInfo.itemType = template.storeInfo.itemType;
            storeInfo.name = template.storeInfo.name;
            storeInfo.picture = template.storeInfo.picture;
            storeInfo.pictureName = template.storeInfo.pictureName;
            storeInfo.price = template.storeInfo.price;
            storeInfo.typeIndex = template.storeInfo.typeIndex;
        }

        /// <summary>
        /// For a switch, returns switchable.tileId, which Switchable.update sets to tileIdOn or
        /// tileIdOff. The setter still writes _tile, which is seen only while isSwitch is false.
        /// </summary>
        public int tile
        {
            get
            {
                if (switchable.isSwitch) return switchable.tileId;
                return _tile;
            }

            set
            {
                _tile = value;
            }
        }


        public void update(Level level, MapCell cell, PlayerCharacter player, BadGuys badGuys, SoundEffectInstance doorSnd, SoundEffectInstance oneWayDoorSnd)
        {
            if (switchable.isSwitch) switchable.update(level);

            if (hasDoor) door.update(level.map, cell, player, badGuys, doorSnd, oneWayDoorSnd);

            // Advances the animation one step per update, looping only in the looping state, and
            // writes the current frame into _tile.
            if (playAnim != Sprite.AnimState.no)
            {
                anim.animate(1, playAnim == Sprite.AnimState.looping);
                _tile = (int)anim.currentAnimPosition;
            }
        }

        /// <summary>
        /// Used when a switch targets this terminal: adds an animated decoration at the item's
        /// location, shows the animation's end frame and clears isTerminal, so later toggles pass
        /// over this item.
        /// </summary>
        public void blowTerminal(Level level)
        {
            level.decorations.add(location, 0, 15, 0.15, Sprite.AnimState.yes);
            _tile = anim.endFrame;
            isTerminal = false;
        }
    }
}
