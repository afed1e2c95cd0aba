/*
 * Models a sliding or one-way door as a state machine stepped once per update by its map item,
 * with currentAnimPosition running from 0 when closed to 31 when open. Map2D.draw uses
 * sourceRectangle1, sourceRectangle2, width and height to draw a slide door as two halves that
 * shrink as that position grows. An open door with autoClose counts updates and, once
 * autoCloseDelay is reached, starts closing unless the player or a bad guy stands in its cell.
 */
using System;
using Microsoft.Xna.Framework;
using Monogame_networking_test.Sprite_classes;
using Microsoft.Xna.Framework.Audio;


namespace Monogame_networking_test.Map_classes
{
    public class MapDoor
    {
        /// <summary>
        /// MapCell treats only open as walkable, and only closed and locked as blocking bullets.
        /// </summary>
        public enum doorState
        {
            locked,
            closed,
            opening,
            open,
            closing,
            oneWayEast,
            oneWayWest,
            oneWayNorth,
            oneWaySouth
        }
        public enum doorType
        {
            slide,
            oneWay
        }
        public enum doorOrientation
        {
            horizontal,
            vertical
        }
        /// <summary>
        /// Index into the item tile sheet; update overwrites it when the door is open or has an
        /// idle animation.
        /// </summary>
        public int tile;
        /// <summary>
        /// Pixels each half has slid, kept between 0 and 31 by update.
        /// </summary>
        public float currentAnimPosition = 0f;
        /// <summary>
        /// Added or subtracted each update, so with 1 a full opening from 0 takes 32 updates.
        /// </summary>
        public float animSpeed = 1f;
        public doorState state = doorState.opening;
        public doorType type = doorType.slide;
        private doorState lastState = doorState.closed;
        public doorOrientation orientation = doorOrientation.horizontal;
        public MapItem.KeyTypes key;
        public AnimDefinition idleAnim;
        public bool autoClose = true;
        public int autoCloseDelay = 200;
        private int autoCloseCounter = 0;



        /// <summary>
        /// Advances the state by one step. Opening plays doorSnd when lastState is closed and stops
        /// it when lastState is closing; passing 31 clamps the position and sets open, and dropping
        /// below 0 while closing clamps it and sets closed. Locked and the one-way states change
        /// nothing here.
        /// </summary>
        public void update(Map2D map, MapCell cell, PlayerCharacter player, BadGuys badGuys, SoundEffectInstance doorSnd, SoundEffectInstance oneWayDoorSnd)
        {
            // handle the animation
            if (state == doorState.opening)
            {
                if (lastState == doorState.closed)
                {
                    doorSnd.Play();
                }
                else if (lastState == doorState.closing)
                {
                    doorSnd.Stop();
                }
                currentAnimPosition += animSpeed;
                if (currentAnimPosition > 31f)
                {
                    currentAnimPosition = 31f;
                    state = doorState.open;
                }
            }
            else if (state == doorState.closing)
            {
                currentAnimPosition -= animSpeed;
                if (currentAnimPosition < 0f)
                {
                    currentAnimPosition = 0f;
                    state = doorState.closed;
                }
            }
            else if (state == doorState.closed)
            {
                currentAnimPosition = 0f;
            }
            else if (state == doorState.open)
            {
                currentAnimPosition = 31f;
                // An open door switches its tile to the map's unlocked tile for its orientation.
                if (orientation == doorOrientation.horizontal)
                {
                    tile = map.unlockedDoorTile;
                }
                else
                {
                    tile = map.verticalUnlockedDoorTile;
                }
                if (autoClose == true)
                {
                    // With the default delay of 200, the cell is first checked on the 200th update
                    // after the counter was reset.
                    autoCloseCounter += 1;
                    if (autoCloseCounter < autoCloseDelay)
                    {
                        // do nothing yet
                    }
                    else
                    {
                        // MapCell does not override Equals, and cellAtMapXY returns the stored
                        // cell for in-grid positions, so this holds only when the player stands on
                        // this very cell. Going back to opening from open makes the next update
                        // find the position past 31 and return to open, restarting the delay.
                        if (map.cellAtMapXY(player.sprite.location).Equals(cell))
                        {
                            state = doorState.opening;
                            autoCloseCounter = 0;
                            return;
                        }
                        else
                        {
                            foreach (BadGuyCharacter bg in badGuys.badGuys)
                            {
                                if (map.cellAtMapXY(bg.sprite.location).Equals(cell))
                                {
                                    state = doorState.opening;
                                    autoCloseCounter = 0;
                                    return;
                                }
                            }
                                // Nobody stands in the cell, so the door starts closing and plays
                                // its sound.
                                state = doorState.closing;
                                autoCloseCounter = 0;
                                doorSnd.Play();
                           
                        }
                    }
                        
                }
            }

            // Runs after the state step, so an idle animation's frame replaces any tile chosen
            // above.
            if (idleAnim != null)
            {
                idleAnim.animate(1f, true);
                tile = (int)idleAnim.currentAnimPosition;
            }
        }
        /// <summary>
        /// Area of the first half inside the door's tile: horizontal doors take a vertical strip
        /// from x = currentAnimPosition to 32, vertical doors a horizontal strip from y =
        /// currentAnimPosition to 32; at 31 only a 1-pixel strip is left.
        /// </summary>
        public Rectangle sourceRectangle1()
        {
            Rectangle sourceRect = new Rectangle();
            if (orientation == doorOrientation.horizontal)
            {
                sourceRect.X = (int)(0f + currentAnimPosition);
                sourceRect.Width = (int)(32 - currentAnimPosition);
                sourceRect.Y = 0;
                sourceRect.Height = 64;
            }
            else
            {

                sourceRect.Y = (int)(0f + currentAnimPosition);
                sourceRect.Height = (int)(32 - currentAnimPosition);
                sourceRect.X = 0;
                sourceRect.Width = 64;
            }
            return sourceRect;
        }
        /// <summary>
        /// The second half always starts at 32 with the same shrinking size as the first, and
        /// Map2D.draw places it against the cell's far edge.
        /// </summary>
        public Rectangle sourceRectangle2()
        {
            Rectangle sourceRect = new Rectangle();
            if (orientation == doorOrientation.horizontal)
            {
                sourceRect.X = 32;
                sourceRect.Width = (int)(32 - currentAnimPosition);
                sourceRect.Y = 0;
                sourceRect.Height = 64;
            }
            else
            {

                sourceRect.Y = 32;
                sourceRect.Height = (int)(32 - currentAnimPosition);
                sourceRect.X = 0;
                sourceRect.Width = 64;
            }
            return sourceRect;
        }
        /// <summary>
        /// Drawn width: on the sliding axis of a horizontal door it is 32 - currentAnimPosition, so
        /// 32 when closed and 1 when fully open; a vertical door uses a full 64.
        /// </summary>
        public int width()
        {
            int retVal = 0;
            if (orientation == doorOrientation.horizontal)
            {
                retVal = (int)(32 - currentAnimPosition);
            }
            else if (orientation == doorOrientation.vertical)
            {
                retVal = 64;
            }
            return retVal;
        }
        /// <summary>
        /// Mirror of width: a vertical door shrinks its height from 32 to 1, while a horizontal
        /// door keeps a full 64.
        /// </summary>
        public int height()
        {
            int retVal = 0;
            if (orientation == doorOrientation.horizontal)
            {
                retVal = 64;
            }
            else if (orientation == doorOrientation.vertical)
            {
                retVal = (int)(32 - currentAnimPosition);
            }
            return retVal;
        }
    }
}
