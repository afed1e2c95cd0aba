/*
 * Extends Character into a player-driven humanoid. It loads pickup sounds, moves by elapsed time,
 * applies damage through armour and an immunity window, and handles the door or item in the cell
 * just ahead of its movement. The pickup helpers return true when the map item should be removed,
 * and checkItem clears the cell on any success. For networking, netUpdate shifts the newest
 * received snapshot into lastPosition and reads a new one into nextPosition. refresh then
 * interpolates the sprite between those two, so it needs two earlier netUpdate calls to have
 * distinct times. serverNetUpdate writes a packet straight onto the sprite instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Map_classes;
using System;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using The_Mining_Colony_21.Sprite_classes;
using Monogame_networking_test.Networking_classes;

namespace Monogame_networking_test.Sprite_classes
{
    //Player character is any user controlled humanoid object
    [Serializable]
    public class PlayerCharacter : Character
    {
        /// <summary>
        /// Holds armour, keys, credits, clips, health packs and guns. doHurt, checkDoor, the pickup
        /// methods and changeGun all read or change it.
        /// </summary>
        public PlayerBackpack backPack = new PlayerBackpack();

        public float runSpeed { get; set; }
        public float walkSpeed { get; set; }

        /// <summary>
        /// Left out of XML serialization. PlayerCollection.add sets it for each networked player.
        /// </summary>
        [XmlIgnore]
        public IPAddress clientIP;

        /// <summary>
        /// Only the sound names are serialized. The XmlIgnore SoundEffect objects are rebuilt from
        /// these names in loadPlayerContent and stay null when a name is empty, which is why the
        /// pickups check for null before playing.
        /// </summary>
        public string sndPickupCreditName { get; set; }
        [XmlIgnore]
        public SoundEffect sndPickupCredit { get; set; }
        public SoundEffectInstance sndPickupCreditInstance { get; set; }
        [XmlIgnore]
        public SoundEffect sndPickupItem { get; set; }
        public SoundEffectInstance sndPickupItemInstance { get; set; }
        public string sndPickupItemName { get; set; }

        /// <summary>
        /// lastHurtAt is the total game time, in milliseconds, of the last hit that was applied.
        /// isImmune is cleared only lazily, inside the next doHurt call.
        /// </summary>
        public double immuneAfterHurt = 500;  //milliseconds
        double lastHurtAt = 0;
        public bool isImmune = false;

        /// <summary>
        /// lastUpdated starts at 0, so the first update scales movement by the whole game time
        /// elapsed so far.
        /// </summary>
        double lastUpdated = 0;
        double lastRefreshed = 0;

        public PlayerControls controls = new PlayerControls();

        /// <summary>
        /// playerPassingDoor is set while the player moves through a one-way door in its allowed
        /// direction. lastPlayerPassingDoor keeps the previous checkDoor result, so the door sound
        /// fires only on the step where passing starts.
        /// </summary>
        public bool playerPassingDoor { get; set; }
        public bool lastPlayerPassingDoor {get; set; }

        /// <summary>
        /// Loads and instances each pickup sound whose name is neither null nor empty, sets the
        /// speeds, and then runs the base content loading.
        /// </summary>
        public void loadPlayerContent(ContentManager content)
        {
            if (sndPickupCreditName != null && sndPickupCreditName != "")
            {
                sndPickupCredit = content.Load<SoundEffect>(sndPickupCreditName);
                sndPickupCreditInstance = sndPickupCredit.CreateInstance();
            }

            if (sndPickupItemName != null && sndPickupItemName != "")
            {
                sndPickupItem = content.Load<SoundEffect>(sndPickupItemName);
                sndPickupItemInstance = sndPickupItem.CreateInstance();
            }

            // These fixed speeds replace any runSpeed or walkSpeed read from XML.
            runSpeed = 5;
            walkSpeed = 1.5f;
            loadContent(content);
        }

        /// <summary>
        /// Scales movement.move by the milliseconds since the previous call, then moves through the
        /// map.
        /// </summary>
        public void update(KeyboardState keyboardState, GameTime gameTime, Movement movement, Map2D map, MapCamera camera)
        {
            // Example: previous call at 1000 ms and now 1016 ms gives 16, so a move of (0.3, 0)
            // becomes (4.8, 0).
            float moveDistance=(float)(gameTime.TotalGameTime.TotalMilliseconds - lastUpdated);

            movement.move *= moveDistance;
            moveBy(map, movement, true, 0, camera);
            // Recorded after moving so the next call measures from this frame.
            lastUpdated = gameTime.TotalGameTime.TotalMilliseconds;
        }

        /// <summary>
        /// Copies the look, life and sound names from the template, plus the sprite settings
        /// including its location. The loaded SoundEffect objects are not copied, so
        /// loadPlayerContent is needed before pickup sounds can play.
        /// </summary>
        public void copyFrom(PlayerCharacter template)
        {
            //copy the animation description, life and sound names from the template
            walkAnim = template.walkAnim;
            startLife = template.startLife;
            life = template.life;
            sndWalkName = template.sndWalkName;
            sndRunName = template.sndRunName;
            sndHurtName = template.sndHurtName;
            sndDiesName = template.sndDiesName;
            sndPickupItemName = template.sndPickupItemName;
            sndPickupCreditName = template.sndPickupCreditName;
            currentAnim = template.currentAnim;
            sprite.copyFrom(template.sprite);
        }

        /// <summary>
        /// Returns true when an applied hit leaves life at 0 or below. A hit within immuneAfterHurt
        /// ms of the last applied one is ignored and returns false, even if life is already 0 or
        /// below.
        /// </summary>
        public bool doHurt(GameTime gameTime, float amount)
        {
            // Immunity lasts immuneAfterHurt milliseconds from the last hit.
            if (isImmune && gameTime.TotalGameTime.TotalMilliseconds - lastHurtAt >= immuneAfterHurt)
            {
                isImmune = false;
            }
            if (!isImmune)
            {
                // Immunity starts at this hit, before any damage is applied.
                lastHurtAt = gameTime.TotalGameTime.TotalMilliseconds;
                isImmune = true;

                // Armour absorbs the hit first, and only the part that overshoots below zero comes
                // off life. Once armour is 0 or negative, the whole amount comes off life.
                if (backPack.armourLevel > 0)
                {
                    backPack.armourLevel -= amount;
                    // Example: armour 10 and amount 15 leave armour at -5, so life drops by 5.
                    if (backPack.armourLevel < 0)
                        life += backPack.armourLevel;
                }
                else
                    life -= amount;

                if (life <= 0)
                {
                    sndDiesInstance.Play();
                    return true;
                }
                else
                    sndHurtInstance.Play();
            }
            return false;
        }

        /// <summary>
        /// Probes the map cell just beyond the bounding box edge the player is moving toward.
        /// Horizontal movement takes priority when both X and Y are nonzero. With no movement, the
        /// cell under the location is used.
        /// </summary>
        public void checkDoor(Map2D map)
        {
            MapCell aMapCell;
            if (sprite.moveDir.X > 0)
            {
                aMapCell = map.cellAtMapXY(new Vector2(characterBoundingBox.Right + sprite.moveDir.X,
            characterBoundingBox.Center.Y));
            }
            else if (sprite.moveDir.X < 0)
            {
                aMapCell = map.cellAtMapXY(new Vector2(characterBoundingBox.Left+sprite.moveDir.X,
            characterBoundingBox.Center.Y));
            }
            else if (sprite.moveDir.Y > 0)
            {
                aMapCell = map.cellAtMapXY(new Vector2(characterBoundingBox.Center.X,
            characterBoundingBox.Bottom + sprite.moveDir.Y));
            }
            else if (sprite.moveDir.Y < 0)
            {
                aMapCell = map.cellAtMapXY(new Vector2(characterBoundingBox.Center.X,
            characterBoundingBox.Top + sprite.moveDir.Y));
            }
            else
            {
                aMapCell = map.cellAtMapXY(sprite.location + sprite.moveDir);
            }

            // Only a cell that holds an item with a door is handled. Any other cell clears the
            // passing flag.
            if (aMapCell.hasItem && aMapCell.item.hasDoor)
            {
                MapDoor door = aMapCell.item.door;

                switch (door.state)
                {
                    // A closed door starts opening as soon as the player moves against it.
                    case MapDoor.doorState.closed:
                        {
                            door.state = MapDoor.doorState.opening;
                            break;
                        }
                    // A locked door uses up one key of its colour from the backpack and becomes
                    // closed, not open. A later call then starts it opening. Without a matching
                    // key, the door stays locked.
                    case MapDoor.doorState.locked:
                        {
                            if (door.key == MapItem.KeyTypes.yellow)
                            {
                                if (backPack.keysYellow > 0)
                                {
                                    backPack.keysYellow--;
                                    door.state = MapDoor.doorState.closed;
                                }
                            }
                            else if (door.key == MapItem.KeyTypes.blue)
                            {
                                if (backPack.keysBlue > 0)
                                {
                                    backPack.keysBlue--;
                                    door.state = MapDoor.doorState.closed;
                                }
                            }
                            else if (door.key == MapItem.KeyTypes.red)
                            {
                                if (backPack.keysRed > 0)
                                {
                                    backPack.keysRed--;
                                    door.state = MapDoor.doorState.closed;
                                }
                            }
                            break;
                        }
                    // For one-way doors, the flag is set only when movement points in the door's
                    // allowed direction.
                    case MapDoor.doorState.oneWayEast:
                        {
                            if (sprite.moveDir.X > 0)
                                playerPassingDoor = true;
                            break;
                        }
                    case MapDoor.doorState.oneWayWest:
                        {
                            if (sprite.moveDir.X < 0)
                                playerPassingDoor = true;
                            break;
                        }
                    case MapDoor.doorState.oneWaySouth:
                        {
                            if (sprite.moveDir.Y > 0)
                                playerPassingDoor = true;
                            break;
                        }
                    case MapDoor.doorState.oneWayNorth:
                        {
                            if (sprite.moveDir.Y < 0)
                                playerPassingDoor = true;
                            break;
                        }
                    // Any door state not listed above clears the passing flag.
                    default:
                        {
                            playerPassingDoor = false;
                            break;
                        }
                }

                // Plays the one-way door sound only on the call where passing turns from false to
                // true, not on every frame while passing.
                if (playerPassingDoor && !lastPlayerPassingDoor)
                {
                    map.oneWayDoorSndInstance.Play();
                }
            }
            else
            {
                playerPassingDoor = false;
            }
            // Kept for the edge test on the next call.
            lastPlayerPassingDoor = playerPassingDoor;
        }

        /// <summary>
        /// Acts on the cell at location plus moveDir and returns the game mode change, or noChange.
        /// Each nonzero resource on a pickable item is tried on its own. Any success zeroes that
        /// resource and clears hasItem, so the item leaves the map even if its other resources were
        /// refused.
        /// </summary>
        public GameFramework.mode checkItem(Level level, KeyboardState keyState, Movement move, GameStory story)
        {
            GameFramework.mode state = GameFramework.mode.noChange;

            MapCell aMapCell = level.map.cellAtMapXY(sprite.location + sprite.moveDir);
            if (aMapCell.hasItem)
            {
                if (aMapCell.item.canPickUp)
                {
                    if (aMapCell.item.health > 0)
                    {
                        if (pickupHealth(aMapCell))
                        {
                            aMapCell.item.health = 0;
                            aMapCell.hasItem = false;
                        }
                    }
                    if (aMapCell.item.armour > 0)
                    {
                        if (pickupArmour(aMapCell))
                        {
                            aMapCell.item.armour = 0;
                            aMapCell.hasItem = false;
                        }
                    }
                    if (aMapCell.item.credits > 0)
                    {
                        if (pickupCredits(aMapCell))
                        {
                            aMapCell.item.credits = 0;
                            aMapCell.hasItem = false;
                        }
                    }
                    if (aMapCell.item.keys > 0)
                    {
                        if (pickupKey(aMapCell))
                        {
                            aMapCell.item.keys = 0;
                            aMapCell.hasItem = false;
                        }
                    }
                    if (aMapCell.item.clips > 0)
                    {
                        if (pickupClip(aMapCell))
                        {
                            aMapCell.item.clips = 0;
                            aMapCell.hasItem = false;
                        }
                    }
                    if (aMapCell.item.bullets > 0)
                    {
                        if (pickupBullet(aMapCell))
                        {
                            aMapCell.item.bullets = 0;
                            aMapCell.hasItem = false;
                        }

                    }
                }
                else
                {
                    // A terminal is made walkable, and pressing fire on it switches to the
                    // terminal mode.
                    if (aMapCell.item.isTerminal)
                    {
                        aMapCell.walkable = true;
                        if (move.fire)
                        {
                            // start the terminal story insert
                            state = GameFramework.mode.inGameTerminal;
                        }
                    }
                    // When an item is both a terminal and a switch, the switch result replaces the
                    // terminal mode whenever the switch is operated.
                    if (aMapCell.item.switchable.isSwitch)
                    {
                        // A button blocks walking but lets bullets through, and it operates only
                        // when fire is pressed.
                        if (aMapCell.item.switchable.type == Switchable.switchTypes.button)
                        {
                            aMapCell.walkable = false;
                            aMapCell.bulletCanPass = true;
                            if (move.fire)
                            {
                                state = aMapCell.item.switchable.operated(level, story);
                            }
                        }
                        else
                        {
                            // Any other switch type is walkable and operates on every call while
                            // it is the probed cell.
                            aMapCell.walkable = true;
                            aMapCell.bulletCanPass = true;
                            state = aMapCell.item.switchable.operated(level, story);
                        }
                    }
                }
            }
            else
            {
                //don't change state
            }

            return state;
        }

        /// <summary>
        /// Below startLife, the pack's health is added and capped at startLife. Example: startLife
        /// 100, life 80 and a pack of 50 give 100, and the pack is used up in full. At full life, a
        /// carryable pack adds one to healthPacks whatever its size.
        /// </summary>
        public bool pickupHealth(MapCell mapCell)
        {
            bool pickedUp = true;
            if (life < startLife)
            {
                life += mapCell.item.health;
                if (life > startLife)
                    life = startLife;
                if (sndPickupItem != null)
                    sndPickupItem.Play();
            }
            else
            {
                // At full life a carryable pack goes into the backpack; any other stays on the map.
                if (mapCell.item.canCarryInBackpack)
                {
                    backPack.healthPacks++;

                    if (sndPickupItem != null)
                        sndPickupItem.Play();
                }
                else
                    pickedUp = false;
            }
            return pickedUp;
        }

        /// <summary>
        /// Restores armour to startLife, not to the item's armour value, and only when armour is
        /// below startLife. Otherwise the item stays on the map.
        /// </summary>
        public bool pickupArmour(MapCell mapCell)
        {
            bool pickedUp = false;
            if (backPack.armourLevel < startLife)
            {
                backPack.armourLevel = startLife;
                pickedUp = true;
                if (sndPickupItem != null)
                    sndPickupItem.Play();
            }
            return pickedUp;
        }
        /// <summary>
        /// Always succeeds and adds the item's full credit amount.
        /// </summary>
        public bool pickupCredits(MapCell mapCell)
        {
            bool pickedUp = true;
            backPack.credits += mapCell.item.credits;
            if (sndPickupCredit != null)
                sndPickupCredit.Play();
            return pickedUp;
        }

        /// <summary>
        /// Adds the item's key count to the counter for its colour and always reports a pickup.
        /// </summary>
        public bool pickupKey(MapCell mapCell)
        {
            bool pickedUp = true;
            switch (mapCell.item.keyType)
            {
                case MapItem.KeyTypes.yellow:
                    {
                        backPack.keysYellow += mapCell.item.keys;
                        break;
                    }
                case MapItem.KeyTypes.blue:
                    {
                        backPack.keysBlue += mapCell.item.keys;
                        break;
                    }
                case MapItem.KeyTypes.red:
                    {
                        backPack.keysRed += mapCell.item.keys;
                        break;
                    }
            }

            if (sndPickupItem != null)
                sndPickupItem.Play();

            return pickedUp;
        }

        /// <summary>
        /// Without a gun, nothing is taken and the clip stays on the map.
        /// </summary>
        public bool pickupClip(MapCell mapCell)
        {
            bool pickedUp = false;
            if (gun is null)
            {
                // don't pick up anything
            }
            else
            {
                // PickedUp = true means the item is removed from the map
                pickedUp = true;
                // Example: maxClips 5, clipsLevel 4 and an item of 3 clips give 5, and the surplus
                // is lost.
                if (gun.clipsLevel < gun.maxClips)
                {
                    gun.clipsLevel += mapCell.item.clips;
                    if (gun.clipsLevel > gun.maxClips)
                        gun.clipsLevel = gun.maxClips;
                    if (sndPickupItem != null)
                        sndPickupItem.Play();
                }
                else
                {
                    // With full clips a carryable clip goes into the backpack; any other stays.
                    if (mapCell.item.canCarryInBackpack)
                    {
                        backPack.clips++;
                        if (sndPickupItem != null)
                            sndPickupItem.Play();
                    }
                    else
                        pickedUp = false;
                }
            }
            return pickedUp;
        }

        /// <summary>
        /// Bullets go only into the current clip, capped at clipSize. With a full clip or no gun,
        /// the item is refused; there is no backpack fallback.
        /// </summary>
        public bool pickupBullet(MapCell mapCell)
        {
            bool pickedUp = false;
            if (gun is null)
            {

            }
            else
            {
                if (gun.ammoLevel < gun.clipSize)
                {
                    gun.ammoLevel += mapCell.item.bullets;
                    if (gun.ammoLevel > gun.clipSize)
                        gun.ammoLevel = gun.clipSize;
                    pickedUp = true;
                    if (sndPickupItem != null)
                        sndPickupItem.Play();
                }
                else
                    pickedUp = false;
            }
            return pickedUp;
        }

        /// <summary>
        /// Steps through backPack.guns by direction with wraparound. An index past the end becomes
        /// 0 and one below 0 becomes the last index, so steps larger than one do not wrap by
        /// modulo. Example: 3 guns, current at index 2 and direction +1 give 3, which wraps to 0.
        /// If the current gun is not in the list, IndexOf gives -1, so +1 selects index 0.
        /// </summary>
        public void changeGun(int direction)
        {
            if (backPack.guns.Count > 0)
            {
                int newIndex = backPack.guns.IndexOf(gun) + direction;
                if (newIndex < 0)
                    newIndex = backPack.guns.Count - 1;
                else if (newIndex > backPack.guns.Count - 1)
                    newIndex = 0;
                gun = backPack.guns[newIndex];
            }
        }

        /// <summary>
        /// The two most recent received snapshots; refresh interpolates between them.
        /// </summary>
        PositionData lastPosition = new PositionData();
        PositionData nextPosition = new PositionData();

        // location X/Y, movement X/Y and orientation are read as floats from offset 9 onwards
        private const int positionPacketLength = 29;

        /// <summary>
        /// Ignores null buffers and any shorter than 29 bytes, since five 4-byte floats start at
        /// offset 9 and end at byte 28. BitConverter reads them in the host's byte order.
        /// </summary>
        public void netUpdate(byte[] buffer, GameTime gameTime, int cnt)
        {
            if (buffer == null || buffer.Length < positionPacketLength)
                return;

            lastReceivedUpdate = gameTime.TotalGameTime.TotalMilliseconds;
            // Must come before the new values are read, or both snapshots would hold the same
            // data.
            lastPosition.set(nextPosition);

            //this is the time received and logged
            nextPosition.receivedAt = gameTime.TotalGameTime.TotalMilliseconds;
            nextPosition.location.X = BitConverter.ToSingle(buffer, 9);
            nextPosition.location.Y = BitConverter.ToSingle(buffer, 13);
            nextPosition.movement.X = BitConverter.ToSingle(buffer, 17);
            nextPosition.movement.Y = BitConverter.ToSingle(buffer, 21);
            nextPosition.orientation = BitConverter.ToSingle(buffer, 25);
        }

        /// <summary>
        /// Reads the same packet layout but writes it straight onto the sprite. There is no
        /// interpolation and no update to the received timestamps.
        /// </summary>
        public void serverNetUpdate(byte[] buffer, GameTime gameTime, int cnt)
        {
            if (buffer == null || buffer.Length < positionPacketLength)
                return;

            sprite.location.X = BitConverter.ToSingle(buffer, 9);
            sprite.location.Y = BitConverter.ToSingle(buffer, 13);
            sprite.moveDir.X = BitConverter.ToSingle(buffer, 17);
            sprite.moveDir.Y = BitConverter.ToSingle(buffer, 21);
            sprite.orientation = BitConverter.ToSingle(buffer, 25);
        }

        /// <summary>
        /// Places the sprite at the fraction (time since the newest packet) / (gap between the last
        /// two packets) of the way between them. Example: packets at 1000 and 1050 ms and now 1025
        /// ms give 25/50 = 0.5, so the sprite sits halfway. Past one full gap the fraction exceeds
        /// 1 and the sprite keeps its last state. With equal receive times the division gives
        /// infinity or NaN, both of which fail the test, so nothing changes.
        /// </summary>
        public void refresh(GameTime gameTime)
        {
            float refreshInterval = (float)(gameTime.TotalGameTime.TotalMilliseconds - nextPosition.receivedAt);
            float lastUpdateInterval = (float)(nextPosition.receivedAt - lastPosition.receivedAt);
            float refreshFrac = refreshInterval / lastUpdateInterval;

            if (refreshFrac <= 1)
            {
                sprite.location = Vector2.Lerp(lastPosition.location, nextPosition.location, refreshFrac);
                sprite.moveDir = Vector2.Lerp(lastPosition.movement, nextPosition.movement, refreshFrac);
                sprite.orientation = (lastPosition.orientation+(nextPosition.orientation - lastPosition.orientation)*refreshFrac);
            }
        }
    }
}
