/*
 * Shared base for characters on the map: it owns the sprite, the animation definitions, the walk,
 * run, hurt and death sounds and a gun, plus an id and timestamps used for network updates.
 * loadContent must run before either moveBy overload, because both play or pause the sound
 * instances that initSnd creates. Each moveBy moves the sprite, clamps it to the map, advances the
 * current animation through animate and picks the walk or run sound. draw then renders the frame
 * that currentAnimPosition points at. The set...Anim methods copy one definition into currentAnim,
 * and serializeState packs the id, position, movement and orientation into a 29-byte message.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Monogame_networking_test.Map_classes;
using The_Mining_Colony_21.Networking_classes;

namespace Monogame_networking_test.Sprite_classes
{
    public class Character
    {
        public Sprite sprite = new Sprite();

        /// <summary>
        /// The animation actually played: the set...Anim methods overwrite its range and speed from
        /// one of the definitions below, and draw reads its position.
        /// </summary>
        public AnimDefinition currentAnim = new AnimDefinition();
        public AnimDefinition walkAnim { get; set; } = new AnimDefinition();
        public AnimDefinition woundedAnim = new AnimDefinition();
        public AnimDefinition dyingAnim = new AnimDefinition();
        public AnimDefinition attackAnim = new AnimDefinition(8, 15, 0.15);

        protected SoundEffect sndWalk;
        private SoundEffectInstance sndWalkInstance;
        public string sndWalkName { get; set; }
        public float sndWalkPitch { get; set; } = 0f;
        protected SoundEffect sndRun;
        private SoundEffectInstance sndRunInstance;
        public string sndRunName { get; set; }
        public float sndRunPitch { get; set; } = 0f;
        protected SoundEffect sndHurt;
        protected SoundEffectInstance sndHurtInstance;
        public string sndHurtName { get; set; }
        protected SoundEffect sndDies;
        protected SoundEffectInstance sndDiesInstance;
        public string sndDiesName { get; set; }

        /// <summary>
        /// Length of the displacement made by the last Movement-based moveBy call; Gun.fire adds it
        /// to each new bullet's speed.
        /// </summary>
        public float currentSpeed = 0f;

        public float woundedSpeedMod { get; set; }

        /// <summary>
        /// animate keeps looping the current animation while life is above 0 and holds the last
        /// frame once it is 0 or less.
        /// </summary>
        public float life { get; set; } = 10;
        public float startLife { get; set; }

        public bool hasGun { get; set; } = true;
        public Gun gun = new Gun();

        public long uniqueID;
        /// <summary>
        /// Set by PlayerCharacter.netUpdate to the game time of the latest received update.
        /// </summary>
        public double lastReceivedUpdate;
        public double lastSerialized;

        public void loadContent(ContentManager content)
        {
            // Only the frame range comes from walkAnim here; its speed is copied by
            // setWalkingAnim.
            currentAnim.startFrame = walkAnim.startFrame;
            currentAnim.endFrame = walkAnim.endFrame;

            sprite.loadSpriteContent(content);

            // All four base sound names are loaded without a null or empty check, so each must
            // name existing content before this call.
            sndWalk = content.Load<SoundEffect>(sndWalkName);
            sndRun = content.Load<SoundEffect>(sndRunName);
            sndHurt = content.Load<SoundEffect>(sndHurtName);
            sndDies = content.Load<SoundEffect>(sndDiesName);
            // Must follow the loads above, because it creates an instance from each loaded effect.
            initSnd();
        }

        /// <summary>
        /// moveBy calls Play and Pause on the walk and run instances, so these must exist before
        /// the first move.
        /// </summary>
        protected void initSnd()
        {
            sndWalkInstance = sndWalk.CreateInstance();
            sndRunInstance = sndRun.CreateInstance();
            sndHurtInstance = sndHurt.CreateInstance();
            sndDiesInstance = sndDies.CreateInstance();
        }


        /// <summary>
        /// Unlike the other set...Anim methods, this keeps currentAnimPosition, so switching back
        /// to walking continues from the current frame instead of restarting.
        /// </summary>
        public void setWalkingAnim()
        {
            currentAnim.startFrame = walkAnim.startFrame;
            currentAnim.endFrame = walkAnim.endFrame;
            currentAnim.animSpeed = walkAnim.animSpeed;
        }

        public void setAttackAnim()
        {
            currentAnim.startFrame = attackAnim.startFrame;
            // The position restarts at the first frame, so the attack plays from its beginning.
            currentAnim.currentAnimPosition = currentAnim.startFrame;
            currentAnim.endFrame = attackAnim.endFrame;
            currentAnim.animSpeed = attackAnim.animSpeed;
        }

        public void setWoundedAnim()
        {
            currentAnim.startFrame = woundedAnim.startFrame;
            currentAnim.currentAnimPosition = currentAnim.startFrame;
            currentAnim.endFrame = woundedAnim.endFrame;
            currentAnim.animSpeed = woundedAnim.animSpeed;
        }

        public void setDyingAnim()
        {
            currentAnim.startFrame = dyingAnim.startFrame;
            currentAnim.currentAnimPosition = currentAnim.startFrame;
            currentAnim.endFrame = dyingAnim.endFrame;
            currentAnim.animSpeed = dyingAnim.animSpeed;
        }

        public void animate(double speedModifier)
        {
            // Abs makes a negative modifier still advance the animation. Example: range 8 to 15 at
            // speed 0.15 with modifier 2 advances 0.3 per call; from 14.9 the position reaches
            // 15.2, passes endFrame and wraps to 8 while the character is alive.
            currentAnim.currentAnimPosition += currentAnim.animSpeed*Math.Abs(speedModifier);
            if(currentAnim.currentAnimPosition > currentAnim.endFrame)
            {
                if(life > 0)
                {
                    currentAnim.currentAnimPosition = currentAnim.startFrame;
                }
                else
                {
                    // A dead character's animation stops on its last frame instead of looping.
                    currentAnim.currentAnimPosition = currentAnim.endFrame;
                }
            }
        }

        /// <summary>
        /// Recomputed from the sprite on every read, which is why the Movement overload of moveBy
        /// reads it again after each axis move.
        /// </summary>
        public Rectangle characterBoundingBox
        {
            get
            {
                return sprite.squareBoundingBox();
            }
        }

        /// <summary>
        /// Moves by moveVector scaled by speedModifier, then animates and picks the footstep sound.
        /// Returns false when isAtLocation reports the new location within targetTolerance of the
        /// start, and true otherwise.
        /// </summary>
        public bool moveBy(Map2D map, Vector2 moveVector, double speedModifier, bool respectWalkable, float targetTolerance, MapCamera camera, float animSpeedWhenStill = 0)
        {
            Vector2 currentLocation = new Vector2(sprite.location.X, sprite.location.Y);

            if (moveVector.Length() > 0)
            {
                sprite.moveDir = moveVector*(float) speedModifier;
                if (respectWalkable)
                {
                    // X and Y are tested and applied separately, each at the sprite location plus
                    // that axis's step. A character blocked on one axis can still slide along the
                    // other, and the Y test already uses the new X.
                    if (map.cellAtMapXY(
                        new Vector2(sprite.location.X + sprite.moveDir.X, sprite.location.Y)).walkable)
                    {
                        sprite.location.X += sprite.moveDir.X;
                    }

                    if (map.cellAtMapXY(
                        new Vector2(sprite.location.X, sprite.location.Y + sprite.moveDir.Y)).walkable)
                    {
                        sprite.location.Y += sprite.moveDir.Y;
                    }
                }
                else
                {
                    sprite.location = sprite.location + sprite.moveDir;
                }

                // X and Y are clamped to the edge of the last tile column and row.
                if (sprite.location.X < 0)
                {
                    sprite.location.X = 0;
                }
                else if (sprite.location.X > (map.mapWidth-1) * map.tileWidth)
                {
                    // Example: mapWidth 50 and tileWidth 32 cap X at 1568.
                    sprite.location.X = (map.mapWidth-1) * map.tileWidth;
                }

                if (sprite.location.Y<0)
                {
                    sprite.location.Y = 0;
                }
                else if (sprite.location.Y > (map.mapHeight-1) * map.tileHeight)
                {
                    sprite.location.Y = (map.mapHeight-1) * map.tileHeight;
                }

                // With speedModifier 0, moveDir is zero but moveVector is not, so the character
                // still turns toward moveVector without moving.
                if (sprite.moveDir != Vector2.Zero)
                {
                    sprite.orientation = (float)Math.Atan2(sprite.moveDir.Y, sprite.moveDir.X);
                }
                else
                {
                    sprite.orientation = (float)Math.Atan2(moveVector.Y, moveVector.X);
                }
            }

            // Animation and footstep sounds run only when the camera can see the character and it
            // is either moving or given a positive animSpeedWhenStill; otherwise both loops are
            // paused.
            if ((moveVector.Length() > 0 || animSpeedWhenStill>0) && camera.isVisible(sprite.location, map))
            {
                double animSpeedModifier;
                // A positive animSpeedWhenStill replaces speedModifier as the animation rate, even
                // while moving.
                if(animSpeedWhenStill > 0)
                {
                    animSpeedModifier = animSpeedWhenStill;
                }
                else
                {
                    animSpeedModifier = speedModifier;
                }

                animate(animSpeedModifier);

                // A speedModifier below 2 counts as walking and 2 or more as running; only one
                // loop plays at a time, and none while standing.
                if (moveVector.Length() == 0)
                {
                    sndWalkInstance.Pause();
                    sndRunInstance.Pause();
                }
                else if(speedModifier < 2)
                {
                    sndRunInstance.Pause();
                    sndWalkInstance.Play();
                }
                else
                {
                    sndRunInstance.Play();
                    sndWalkInstance.Pause();

                }
            }
            else
            {
                sndWalkInstance.Pause();
                sndRunInstance.Pause();
            }

            if (sprite.isAtLocation(sprite.location, currentLocation, targetTolerance))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// move.move is applied as is, with no speed factor, and walls are probed at the
        /// bounding-box edges instead of at the location point. move.turn always rotates,
        /// move.speed sets the animation rate and move.mode picks the walk or run sound. The return
        /// value follows the same rule as the vector overload.
        /// </summary>
        public bool moveBy(Map2D map, Movement move, bool respectWalkable, float targetTolerance, MapCamera camera)
        {
            Vector2 currentLocation = new Vector2(sprite.location.X, sprite.location.Y);

            if (move.move.Length() > 0)
            {
                sprite.moveDir = move.move;
                if (respectWalkable)
                {
                    MapCell northCell, southCell, eastCell, westCell;
                    Rectangle boundBox = characterBoundingBox;

                    // A zero X step takes the west branch and probes the left edge itself.
                    if(sprite.moveDir.X > 0) //moving east
                    {
                        // The probe point lies one step beyond the box's right edge, at its
                        // vertical center.
                        eastCell = map.cellAtMapXY(new Vector2(boundBox.Right+sprite.moveDir.X, boundBox.Center.Y));
                        
                        if (eastCell.walkable)
                        {
                            sprite.location.X += sprite.moveDir.X;
                        }
                        else if(eastCell.hasItem && eastCell.item.door.state == MapDoor.doorState.oneWayEast)
                        {
                            // A blocked cell holding a door set one-way in the moving direction is
                            // crossed with 1.5 times the step, which pushes the character through
                            // it.
                            sprite.location.X += sprite.moveDir.X*1.5f;
                        }
                    }
                    else //moving west
                    {
                        westCell = map.cellAtMapXY(new Vector2(boundBox.Left + sprite.moveDir.X, boundBox.Center.Y));

                        if(westCell.walkable)
                        {
                            sprite.location.X += sprite.moveDir.X;
                        }
                        else if (westCell.hasItem && westCell.item.door.state == MapDoor.doorState.oneWayWest)
                        {
                            sprite.location.X += sprite.moveDir.X * 1.5f;
                        }
                    }

                    // The box is read again because the X move above may have shifted the sprite.
                    boundBox = characterBoundingBox;

                    if (sprite.moveDir.Y > 0) //moving South
                    {
                        southCell = map.cellAtMapXY(new Vector2(boundBox.Center.X, boundBox.Bottom + sprite.moveDir.Y));

                        if (southCell.walkable)
                        {
                            sprite.location.Y += sprite.moveDir.Y;
                        }
                        else if (southCell.hasItem && southCell.item.door.state == MapDoor.doorState.oneWaySouth)
                        {
                            sprite.location.Y += sprite.moveDir.Y * 1.5f;
                        }
                    }
                    else //moving North
                    {
                        northCell = map.cellAtMapXY(new Vector2(boundBox.Center.X,boundBox.Top + sprite.moveDir.Y));

                        if (northCell.walkable)
                        {
                            sprite.location.Y += sprite.moveDir.Y;
                        }
                        else if (northCell.hasItem && northCell.item.door.state == MapDoor.doorState.oneWayNorth)
                        {
                            sprite.location.Y += sprite.moveDir.Y * 1.5f;
                        }
                    }

                    //check for corner collesion
                    boundBox = characterBoundingBox;

                    // After both moves, the cell under each edge midpoint is probed. A blocked
                    // cell without an item means the box overlaps a wall, and the position is
                    // snapped back out; cells holding an item, such as doors, never trigger a
                    // snap.
                    southCell = map.cellAtMapXY(new Vector2(boundBox.Center.X, boundBox.Bottom));
                    eastCell = map.cellAtMapXY(new Vector2(boundBox.Right, boundBox.Center.Y));
                    westCell = map.cellAtMapXY(new Vector2(boundBox.Left, boundBox.Center.Y));
                    northCell = map.cellAtMapXY(new Vector2(boundBox.Center.X, boundBox.Top));

                    // South is checked before north and east before west, so each call makes at
                    // most one vertical and one horizontal snap.
                    if (!southCell.walkable && !southCell.hasItem)
                    {
                        // Example with tileHeight 32, Bottom 100 and Height 20: Floor gives row 3,
                        // its top is at 96, and location.Y becomes 86, half a box height above
                        // that boundary.
                        sprite.location.Y = (float)(Math.Floor((double)(boundBox.Bottom / map.tileHeight))*map.tileHeight) - boundBox.Height/2f;
                    }
                    else if(!northCell.walkable && !northCell.hasItem)
                    {
                        // Example with tileHeight 32, Top 70 and Height 20: the blocking row
                        // starts at 64, so location.Y becomes 64 + 32 + 10 = 106, half a box
                        // height below that row's lower boundary.
                        sprite.location.Y = (float)(Math.Floor((double)(boundBox.Top / map.tileHeight)) * map.tileHeight + (map.tileHeight + boundBox.Height/2));
                    }

                    if(!eastCell.walkable && !eastCell.hasItem)
                    {
                        // Same rule as the south case, applied to columns: X is put half a box
                        // width left of the column that holds the right edge.
                        sprite.location.X = (float)(Math.Floor((double)(boundBox.Right / map.tileWidth)) * map.tileWidth - boundBox.Width/2);
                    }
                    else if(!westCell.walkable && !westCell.hasItem)
                    {
                        // Same rule as the north case: X is put half a box width right of the far
                        // side of the column that holds the left edge.
                        sprite.location.X = (float)(Math.Floor((double)(boundBox.Left / map.tileWidth)) * map.tileWidth + (map.tileWidth + boundBox.Width / 2));
                    }
                    
                }
                else
                {
                    sprite.location = sprite.location + sprite.moveDir;
                }

                if (sprite.location.X < 0)
                {
                    sprite.location.X = 0;
                }
                else if (sprite.location.X > (map.mapWidth - 1) * map.tileWidth)
                {
                    sprite.location.X = (map.mapWidth - 1) * map.tileWidth;
                }

                if (sprite.location.Y < 0)
                {
                    sprite.location.Y = 0;
                }
                else if (sprite.location.Y > (map.mapHeight - 1) * map.tileHeight)
                {
                    sprite.location.Y = (map.mapHeight - 1) * map.tileHeight;
                }
            }

            // The turn applies even when move.move is zero, so a character can rotate in place.
            sprite.orientation += move.turn;

            if (move.move.Length() > 0 && camera.isVisible(sprite.location, map))
            {
                animate(move.speed);

                if (move.mode == Movement.WalkMode.walk)
                {
                    sndRunInstance.Pause();
                    sndWalkInstance.Play();
                }
                else
                {
                    sndRunInstance.Play();
                    sndWalkInstance.Pause();
                }
            }
            else
            {
                sndWalkInstance.Pause();
                sndRunInstance.Pause();
            }

            // This measures what actually happened after walls, doors, snaps and clamping, not the
            // requested step; a fully blocked move gives 0.
            Vector2 actualMovement =  sprite.location - currentLocation;
            currentSpeed = actualMovement.Length();

            if (sprite.isAtLocation(sprite.location, currentLocation, targetTolerance))
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        public void draw(SpriteBatch spriteBatch, MapCamera camera, Map2D map, bool drawArmour = false)
        {
            // The frame index is currentAnimPosition cut down to a whole number, so a position of
            // 14.9 draws frame 14.
            sprite.drawSprite(spriteBatch, camera, map, (int)currentAnim.currentAnimPosition);
        }

        /// <summary>
        /// Layout: byte 0 is the object code playerUpdate, bytes 1–8 hold uniqueID (int64), bytes
        /// 9–16 hold the location X and Y, bytes 17–24 hold moveDir X and Y, and bytes 25–28 hold
        /// the orientation. All are in machine byte order. PlayerCharacter.netUpdate reads these
        /// same offsets.
        /// </summary>
        public byte[] serializeState(GameTime gameTime)
        {
            //one byte for message identification, 8 for the id, 16 for position and movement vectors, 4 for orientation
            byte[] buffer = new byte[29];

            // Each float becomes 4 bytes, which are copied one at a time into that float's slot.
            byte[] positionBuffer;
            
            buffer[0] = (byte)ObjectCode.playerUpdate;
            BitConverter.GetBytes(uniqueID).CopyTo(buffer, 1);

            positionBuffer = BitConverter.GetBytes(sprite.location.X);
            buffer[9] = positionBuffer[0];
            buffer[10] = positionBuffer[1];
            buffer[11] = positionBuffer[2];
            buffer[12] = positionBuffer[3];

            positionBuffer = BitConverter.GetBytes(sprite.location.Y);
            buffer[13] = positionBuffer[0];
            buffer[14] = positionBuffer[1];
            buffer[15] = positionBuffer[2];
            buffer[16] = positionBuffer[3];

            positionBuffer = BitConverter.GetBytes(sprite.moveDir.X);
            buffer[17] = positionBuffer[0];
            buffer[18] = positionBuffer[1];
            buffer[19] = positionBuffer[2];
            buffer[20] = positionBuffer[3];

            positionBuffer = BitConverter.GetBytes(sprite.moveDir.Y);
            buffer[21] = positionBuffer[0];
            buffer[22] = positionBuffer[1];
            buffer[23] = positionBuffer[2];
            buffer[24] = positionBuffer[3];

            positionBuffer = BitConverter.GetBytes(sprite.orientation);
            buffer[25] = positionBuffer[0];
            buffer[26] = positionBuffer[1];
            buffer[27] = positionBuffer[2];
            buffer[28] = positionBuffer[3];

            // The game time of this serialization is stored on the character.
            lastSerialized = gameTime.TotalGameTime.TotalMilliseconds;

            return buffer;
        }
    }
}
