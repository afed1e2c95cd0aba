/*
 * Owns the live enemy list: it spawns enemies by cloning templates, updates them each frame,
 * removes corpses once their dying animation finishes, and draws them. Both spawn overloads follow
 * the same order: copyTo from a template, then location, behaviour, walking animation, waypoints
 * and orientation.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Monogame_networking_test;
using Monogame_networking_test.Map_classes;

namespace Monogame_networking_test.Sprite_classes
{
    public class BadGuys
    {
        public List<BadGuyCharacter> badGuys = new List<BadGuyCharacter>();

        /// <summary>
        /// Spawns from a single template with a built-in waypoint set: the spawn point plus three
        /// offsets from it. With randomLocation, floor(NextDouble()*3) is 0, 1 or 2 and picks
        /// bounce, stationary or waypoints. The stationary case moves the enemy to a random point
        /// in 0–500 on each axis, while its waypoints stay around the given location. Without
        /// randomLocation, the template's behaviour copied by copyTo is kept.
        /// </summary>
        public void spawn(Vector2 location, BadGuyCharacter type, bool randomLocation)
        {
            BadGuyCharacter newBadGuy = new BadGuyCharacter();

            type.copyTo(ref newBadGuy);

            newBadGuy.sprite.location = location;
            newBadGuy.setWalkingAnim();

            //this is initial waypoint
            newBadGuy.wayPoints.Add(location);

            //this is a test waypoint set 
            newBadGuy.wayPoints.Add( new Vector2(location.X + 500, location.Y + 100));
            newBadGuy.wayPoints.Add( new Vector2(location.X + 0, location.Y - 500));
            newBadGuy.wayPoints.Add( new Vector2(location.X + 0, location.Y + 500));

            Random random = new Random();
            if (randomLocation)
            {
                int spawnType = (int)Math.Floor(random.NextDouble() * 3);
                switch (spawnType)
                {
                    case 0:
                        newBadGuy.behaviour = BadGuyCharacter.behaviourTypes.bounce; 
                        break;
                    case 1:
                        newBadGuy.behaviour = BadGuyCharacter.behaviourTypes.stationary;
                        newBadGuy.sprite.location.X = (float)(random.NextDouble() * 500);
                        newBadGuy.sprite.location.Y = (float)(random.NextDouble() * 500);
                        break;
                    default:
                        newBadGuy.behaviour = BadGuyCharacter.behaviourTypes.waypoints;
                        break;
                }
            }

            newBadGuy.sprite.orientation = (float)(random.NextDouble() * Math.PI * 2);

            badGuys.Add(newBadGuy);
            return ;
        }

        /// <summary>
        /// Spawns from a map spawn entry; characterId indexes templates and must be in range.
        /// Bouncing enemies get a random heading, and every other behaviour takes the entry's
        /// orientation.
        /// </summary>
        public void spawn(SpawnLocation spawnLocation, List<BadGuyCharacter> templates )
        {
            BadGuyCharacter newBadGuy = new BadGuyCharacter();

            templates[spawnLocation.characterId].copyTo(ref newBadGuy);

            newBadGuy.sprite.location = spawnLocation.location;
            newBadGuy.behaviour = spawnLocation.behaviour;
            newBadGuy.setWalkingAnim();

            
            //this is initial waypoint
            newBadGuy.wayPoints.Add(spawnLocation.location);


            foreach (Vector2 wp in spawnLocation.waypoints)
            { 
                newBadGuy.wayPoints.Add(wp);
            }

            if (newBadGuy.behaviour == BadGuyCharacter.behaviourTypes.bounce)
            {
                Random random = new Random();
                newBadGuy.sprite.orientation = (float)(random.NextDouble() * Math.PI * 2);
            }
            else
            {
                newBadGuy.sprite.orientation = spawnLocation.orientation;
            }

            badGuys.Add(newBadGuy);
            return;
        }

        public void update(Map2D map, PlayerCharacter player, MapCamera camera, GameTime gameTime)
        {
            // Runs backwards so RemoveAt does not shift entries still to be visited. After a
            // removal the method returns, so enemies at lower indices are not updated until the
            // next call.
            for (int lp = badGuys.Count - 1; lp >= 0; lp--)
            {

                //is a DEAD GUY
                if (badGuys[lp].life <= 0)
                {
                    // A dead enemy stays in the list, and keeps being updated, until its current
                    // frame equals the last frame of its dying animation.
                    if (badGuys[lp].currentAnim.currentAnimPosition == badGuys[lp].dyingAnim.endFrame) 
                    {
                        badGuys.RemoveAt(lp);
                        return;
                    }
                }

                badGuys[lp].update(map, player, camera, gameTime);
                // Guns are updated for dead enemies too, for as long as they remain in the list.
                if (badGuys[lp].hasGun)
                {
                    badGuys[lp].gun.update(map, gameTime, badGuys[lp]);
                }
            }

          
        }

        public void draw(SpriteBatch spriteBatch, MapCamera camera, Map2D map)
        {
            // Corpses are drawn in a first pass and living enemies in a second, so living enemies
            // are submitted to the batch after every corpse.
            foreach (BadGuyCharacter badGuy in badGuys)
            {
                if (badGuy.life <= 0)
                {
                    badGuy.draw(spriteBatch, camera, map);
                }
            }
            foreach (BadGuyCharacter badGuy in badGuys)
            {
                if (badGuy.life > 0)
                {
                    badGuy.draw(spriteBatch, camera, map);
                }
            }
        }

        public static void doHurt(int id)
        { }
        public static void kill(int id)
        { }
    }
}
