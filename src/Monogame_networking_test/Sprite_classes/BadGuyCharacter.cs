/*
 * Drives one enemy: per-frame movement chosen by its behaviour value, damage and death handling,
 * and cloning from a template. BadGuys creates each enemy by calling copyTo on a template, then
 * calls update once per frame. update picks a wounded or normal speed and hands off to one private
 * move routine; all of them steer through the inherited moveBy and share the sprite's orientation
 * and this instance's Random. doHurt and playerCollision are the entry points for damage, and both
 * can end in blowMine for mines, which zeroes life so later hits and updates treat the enemy as
 * dead.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Monogame_networking_test.Map_classes;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Monogame_networking_test.Sprite_classes
{
    public class BadGuyCharacter : Character
    {
        /// <summary>
        /// Base distance per move in map units. update scales it by woundedSpeedMod once life is at
        /// or below half of startLife, but the chase branches of moveAmbushing and
        /// moveBounceAndChase read it unscaled.
        /// </summary>
        public float walkSpeed = 1.5f;
        /// <summary>
        /// Selects which private move routine update runs each frame. The numeric values start at
        /// 1, so a default-initialised field (0) matches no case and the enemy does nothing until a
        /// behaviour is assigned.
        /// </summary>
        public enum behaviourTypes
        {
            waypoints = 1,
            bounce = 2,
            stationary = 3,
            ambushing = 4,
            nonmoving = 5,
            bounceAndChase = 6
        }
        public behaviourTypes behaviour;

        public enum spawnBehaviour
        {
            random = 1,
            playerOnTop = 2,
            follower = 3
        }

        /// <summary>
        /// Route for the waypoints behaviour, visited in order and wrapping back to the start; both
        /// BadGuys.spawn overloads put the spawn location first. moveWaypoints indexes it directly,
        /// so it must not be empty while that behaviour runs.
        /// </summary>
        public List<Vector2> wayPoints = new List<Vector2>();
        /// <summary>
        /// Index into wayPoints of the current target; only nextWaypoint changes it, and it wraps
        /// so it stays in range.
        /// </summary>
        public int headingTo = 0;
        public float hurtOnContact = 0;
        public bool alignToGrid = false;

        /// <summary>
        /// Fills a freshly constructed enemy from this template. The gun and animation definitions
        /// are rebuilt through their copy constructors, so the clone gets its own objects with
        /// their own frame positions. Sound names, pitches and instances are assigned as they stand
        /// before initSnd runs on the clone. wayPoints, headingTo and location are not copied; the
        /// spawn methods set them afterwards.
        /// </summary>
        public void copyTo(ref BadGuyCharacter newBadGuy)
        {
            newBadGuy.gun = new Gun(gun);
            newBadGuy.life = this.life;
            newBadGuy.startLife = this.startLife;

            newBadGuy.sndDiesName = sndDiesName;
            newBadGuy.sndDies = sndDies;
            newBadGuy.sndHurtName = sndHurtName;
            newBadGuy.sndHurt = sndHurt;
            newBadGuy.sndRunName = sndRunName;
            newBadGuy.sndRunPitch = sndRunPitch;
            newBadGuy.sndRun = sndRun;
            newBadGuy.sndWalkName = sndWalkName;
            newBadGuy.sndWalkPitch = sndWalkPitch;
            newBadGuy.sndWalk = sndWalk;
            newBadGuy.hasGun = hasGun;
            // initSnd runs only after every sound field above has been assigned, so it sees the
            // copied names and instances.
            newBadGuy.initSnd();

            newBadGuy.hurtOnContact = this.hurtOnContact;
            newBadGuy.alignToGrid = this.alignToGrid;
            newBadGuy.walkAnim = new AnimDefinition(this.walkAnim);
            newBadGuy.walkSpeed = this.walkSpeed;
            newBadGuy.woundedAnim = new AnimDefinition(this.woundedAnim);
            newBadGuy.woundedSpeedMod = this.woundedSpeedMod;
            // Starts the clone's current animation at the walk animation's first frame.
            newBadGuy.currentAnim.currentAnimPosition = this.walkAnim.startFrame;
            newBadGuy.dyingAnim = new AnimDefinition(this.dyingAnim);
            newBadGuy.behaviour = this.behaviour;
            
            
            newBadGuy.sprite.copyFrom(this.sprite);
        }

        /// <summary>
        /// Applies damage and returns true only on the hit that takes life to zero or below. A mine
        /// explodes instead of playing the death sound. An enemy already dead takes no more hits.
        /// </summary>
        public bool doHurt(GameTime gameTime, float amount, Level level, PlayerCharacter player, MapCamera camera)
        {
            // Guard for hits after death. Without it a corpse would lose more life, replay sounds
            // and return true again, so a caller counting kills would count one death several
            // times.
            if (life <= 0)
            {
                return false;
            }
            life -= amount;
            if (life <= 0)
            {
                // Mines (nonmoving) die through blowMine, which also leaves a decoration at the
                // spot. Every other behaviour just plays the death sound and the dying animation.
                if (behaviour == behaviourTypes.nonmoving)
                {
                    blowMine(level.map,player,camera,level.decorations);
                }
                else 
                {
                    sndDiesInstance.Play();
                    setDyingAnim();
                }

                
                return true;
            }
            else if (life <= startLife / 2)
            {
                // Wounded means life at or below half of startLife. Example: with startLife 10, a
                // 6-point hit leaves 4, so the wounded animation starts and the hurt sound plays.
                // A 4-point hit leaves 6 and takes the last branch, which plays the sound only.
                // The wounded animation is set again on every wounding hit, not only the first.
                setWoundedAnim();
                sndHurtInstance.Play();
                return false;
            }
            else
            {
                sndHurtInstance.Play();
                return false;
            }

            
        }

        /// <summary>
        /// Source for all random steering in this instance; each enemy has its own generator.
        /// </summary>
        Random random = new Random();
        
        public void update(Map2D map, PlayerCharacter player,  MapCamera camera, GameTime gameTime)
        {
            if (life > 0)
            {
                float speed;
                // Example: walkSpeed 1.5 and woundedSpeedMod 0.5 give 0.75 per move once wounded.
                // Only the waypoints, bounce and bounceAndChase routines receive this speed.
                if (life <= startLife / 2)
                {
                    speed = this.walkSpeed * woundedSpeedMod;
                }
                else
                {
                    speed = this.walkSpeed;
                }

                // A behaviour outside the six listed values matches no case, leaving the enemy
                // idle for the frame.
                switch (behaviour)
                {
                    case behaviourTypes.waypoints:
                        moveWaypoints(map,speed, camera);
                        break;
                    case behaviourTypes.bounce:
                        moveBounce(map, speed, camera);
                        break;
                    case behaviourTypes.stationary:
                        moveStationary(map, player, camera, gameTime);
                        break;
                    case behaviourTypes.ambushing:
                        moveAmbushing(map, player, camera);
                        break;
                    case behaviourTypes.nonmoving:
                        moveFixed(map, player, camera);
                        break;
                    case behaviourTypes.bounceAndChase:
                        moveBounceAndChase(map, speed, camera, player);
                        break;
                }
            }
            else
            {
                // Dead enemies only keep animating. BadGuys.update removes one when its current
                // frame equals dyingAnim.endFrame, so this call is what lets that removal happen.
                animate(1);
            }
        }

        /// <summary>
        /// Only mines react to touching the player; other behaviours ignore contact here.
        /// </summary>
        public void playerCollision(Map2D map, PlayerCharacter player, MapCamera camera, DecorationCollection decorations)
        {
            switch (this.behaviour)
            {
                case behaviourTypes.nonmoving:
                    {
                        blowMine(map, player, camera, decorations);
                        break;
                    }
            }
        }

        

        

        /// <summary>
        /// Wanders in a straight line with occasional drift and reflects off walls. About one call
        /// in ten (NextDouble above 0.9) nudges the heading by a random amount between -0.125 and
        /// +0.125 radians.
        /// </summary>
        private void moveBounce(Map2D map, float speed, MapCamera camera)
        {
            //turn around sometimes
            if (random.NextDouble() > .9)
            {
                sprite.orientation += (float)((random.NextDouble() - .5) * .25);
            }

            Vector2 moveVector = new Vector2((float)(Math.Cos(sprite.orientation) * speed),
                (float)(Math.Sin(sprite.orientation) * speed));
            // Normalising discards the speed factor used above, leaving a unit direction; moveBy
            // receives the speed separately.
            moveVector.Normalize();

            // When moveBy reports a blocked move, the points one speed-step away are probed in the
            // order right, left, up, down, and only the first unwalkable one flips a component.
            // Example: heading (1,0) with a wall to the right becomes (-1,0), and Atan2 sets
            // orientation to π. If none of the four is unwalkable, the heading stays as it was.
            if (!moveBy(map, moveVector, speed, true, speed, camera))
            {
                if (!map.cellAtMapXY(new Vector2(sprite.location.X + speed, sprite.location.Y)).walkable)
                {
                    moveVector.X = moveVector.X * -1;
                }
                else if (!map.cellAtMapXY(new Vector2(sprite.location.X - speed, sprite.location.Y)).walkable)
                {
                    moveVector.X = moveVector.X * -1;
                }
                else if (!map.cellAtMapXY(new Vector2(sprite.location.X, sprite.location.Y - speed)).walkable)
                {
                    moveVector.Y = moveVector.Y * -1;
                }
                else if (!map.cellAtMapXY(new Vector2(sprite.location.X, sprite.location.Y + speed)).walkable)
                {
                    moveVector.Y = moveVector.Y * -1;
                }
                sprite.orientation = (float)Math.Atan2(moveVector.Y, moveVector.X);
            }
        }

        /// <summary>
        /// Walks toward wayPoints[headingTo]. Arriving within speed/2 of it, or failing to move,
        /// advances to the next point, so a blocked leg is skipped instead of stalling.
        /// </summary>
        private void moveWaypoints(Map2D map, float speed, MapCamera camera)
        {
            if (sprite.isAtLocation(sprite.location, wayPoints[headingTo], speed / 2))
            {
                nextWaypoint();
            }

            Vector2 startPoint = new Vector2(sprite.location.X, sprite.location.Y);
            Vector2 moveVector = new Vector2(wayPoints[headingTo].X - sprite.location.X,
                wayPoints[headingTo].Y - sprite.location.Y);
            moveVector.Normalize();

            if (!moveBy(map, moveVector, speed, true, speed / 2, camera))
            {
                nextWaypoint();
            }
        }

        /// <summary>
        /// Turns toward the player and, if armed, calls gun.fire on every update while the player
        /// is closer than 200 map units; gun.fire decides whether a shot actually leaves.
        /// </summary>
        private void moveStationary(Map2D map, PlayerCharacter player, MapCamera camera, GameTime gameTime)
        {
            //always face the player
            Vector2 moveVector = new Vector2(player.sprite.location.X - sprite.location.X,
                                             player.sprite.location.Y - sprite.location.Y);
            moveVector.Normalize();
            // Speed 0 and no walkability check, so the call is made only for what moveBy does
            // besides travelling.
            moveBy(map, moveVector, 0, false, 0, camera);

            //fire away
            if (hasGun)
            {
                float distance = (sprite.location - player.sprite.location).Length();
                if (distance < 200)
                {
                    gun.fire(gameTime, this);
                }
            }

        }

        private void moveFixed(Map2D map, PlayerCharacter player, MapCamera camera)
        {
            //always play idle
            animate(1);
        }

        /// <summary>
        /// Ends a mine. Life is set to 0 directly rather than through doHurt, so later doHurt calls
        /// return false and BadGuys.update treats it as dead. A decoration with the belowPlayer
        /// draw order is added at the mine's location.
        /// </summary>
        private void blowMine(Map2D map, PlayerCharacter player, MapCamera camera, DecorationCollection decorations)
        {
            this.life = 0;
            this.setDyingAnim();
            this.sndDiesInstance.Play();

          
            decorations.add( this.sprite.location , 81, 81, 0, Sprite.AnimState.no, DecorativeAnim.decorationDrawOrder.belowPlayer);
            
        }

        /// <summary>
        /// Does nothing while the player is 200 or more units away. Closer than that, the enemy
        /// faces the player with the same random drift as moveBounce and advances at unwounded
        /// walkSpeed. Within 20 units it stops (speed 0), switches to the attack animation and
        /// passes a move rate of 1 instead of 0 to moveBy.
        /// </summary>
        private void moveAmbushing(Map2D map, PlayerCharacter player, MapCamera camera)
        {
            //if the bad guy is within a certain distance to the player, try to attack
            float distance = (sprite.location - player.sprite.location).Length();
            float speed = walkSpeed;
            float moveRate; 
            if (distance < 200)
            {
                if (distance < 20)
                {
                    speed = 0;
                    moveRate = 1;
                    setAttackAnim();
                }
                else
                {
                    moveRate = 0;
                    setWalkingAnim();
                }
                sprite.orientation = (float)Math.Atan2(player.sprite.location.Y - sprite.location.Y,
                                          player.sprite.location.X - sprite.location.X);

                
                //turn around sometimes
                if (random.NextDouble() > .9)
                {
                    sprite.orientation += (float)((random.NextDouble() - .5) * .25);
                }

                Vector2 moveVector = new Vector2((float)(Math.Cos(sprite.orientation) * walkSpeed),
                    (float)(Math.Sin(sprite.orientation) * walkSpeed));
                moveVector.Normalize();

                moveBy(map, moveVector, speed, true, 0, camera, moveRate);
                
            }
            
        }

        /// <summary>
        /// Combines the two patterns. Inside 200 units it chases as moveAmbushing does, but stores
        /// the rate in currentAnim.animSpeed before passing it to moveBy. Outside that range it
        /// bounces at the wounded-adjusted speed it was given.
        /// </summary>
        private void moveBounceAndChase(Map2D map, float speed, MapCamera camera, PlayerCharacter player)
        {
            //if the bad guy is within a certain distance to the player, try to attack
            float distance = (sprite.location - player.sprite.location).Length();
            float chaseSpeed = walkSpeed;
            if (distance < 200)
            {
                if (distance < 20)
                {
                    chaseSpeed = 0;
                    currentAnim.animSpeed = 1;
                    setAttackAnim();
                }
                else
                {
                    currentAnim.animSpeed = 0;
                    setWalkingAnim();
                }
                sprite.orientation = (float)Math.Atan2(player.sprite.location.Y - sprite.location.Y,
                                          player.sprite.location.X - sprite.location.X);


                //turn around sometimes
                if (random.NextDouble() > .9)
                {
                    sprite.orientation += (float)((random.NextDouble() - .5) * .25);
                }

                Vector2 moveVector = new Vector2((float)(Math.Cos(sprite.orientation) * walkSpeed),
                    (float)(Math.Sin(sprite.orientation) * walkSpeed));
                moveVector.Normalize();

                // The chase always uses walkSpeed, so a wounded enemy chases at full speed but
                // bounces at the reduced one.
                moveBy(map, moveVector, chaseSpeed, true, 0, camera, (float)currentAnim.animSpeed);

            }
            else
            {
                //do the bounce
                //turn around sometimes
                if (random.NextDouble() > .9)
                { 
                         sprite.orientation += (float)((random.NextDouble() - .5) * .25);
                }

                Vector2 moveVector = new Vector2((float)(Math.Cos(sprite.orientation) * speed),
                    (float)(Math.Sin(sprite.orientation) * speed));
                moveVector.Normalize();

                // Same four-way probe and single-component reflection as moveBounce.
                if (!moveBy(map, moveVector, speed, true, speed, camera))
                {
                    if (!map.cellAtMapXY(new Vector2(sprite.location.X + speed, sprite.location.Y)).walkable)
                    {
                        moveVector.X = moveVector.X * -1;
                    }
                    else if (!map.cellAtMapXY(new Vector2(sprite.location.X - speed, sprite.location.Y)).walkable)
                    {
                        moveVector.X = moveVector.X * -1;
                    }
                    else if (!map.cellAtMapXY(new Vector2(sprite.location.X, sprite.location.Y - speed)).walkable)
                    {
                        moveVector.Y = moveVector.Y * -1;
                    }
                    else if (!map.cellAtMapXY(new Vector2(sprite.location.X, sprite.location.Y + speed)).walkable)
                    {
                        moveVector.Y = moveVector.Y * -1;
                    }
                    sprite.orientation = (float)Math.Atan2(moveVector.Y, moveVector.X);
                }

                
            }
        }

        /// <summary>
        /// Advances headingTo and wraps past the last index; for example, with four waypoints, 3
        /// becomes 0.
        /// </summary>
        private void nextWaypoint()
        {
            headingTo++;
            if (headingTo > wayPoints.Count - 1)
                headingTo = 0;
        }


    }
}
