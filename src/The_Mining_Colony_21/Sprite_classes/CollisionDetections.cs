using Microsoft.Xna.Framework;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Sprite_classes;
using System.Diagnostics;

namespace The_Mining_Colony_21.Sprite_classes
{
    /// <summary>
    /// class to handle more complex collision detections
    /// Allows us to use budgeting to prioritize processing time for the most important checks.
    /// </summary>
    public class CollisionDetections
    {
        // these keep track of how far we got before moving to the next thing if we have a time budget
        private int nextBadColl = -1;
        /// <summary>
        /// Each cursor is an index to resume from on the next call after a budget overrun, or -1 to
        /// start again from the last element.
        /// </summary>
        private int nextBullet = -1;
        private int nextBaddieBullet = -1;
        private int nextBaddie = -1;    // the one cursor that runs forward: -1 starts at the first baddie
        private int nextBadGuy = -1;

        /// <summary>
        /// Budgets are in milliseconds and are compared against the elapsed time since the start of
        /// each check method.
        /// </summary>
        int playerBudget = 0;
        int bulletBudget = 0;
        int baddieBulletBudget = 0;

        //########################## constructor ########################################
        /// <summary>
        /// separate time budgets, in milliseconds, for the three types of checks.
        /// The values should depend on the machine.
        /// </summary>
        /// <param name="playerCollisionTimeBudget"></param>
        /// <param name="bulletCollisionTimeBudget"></param>
        /// <param name="baddieBulletCollisionTimeBudget"></param>
        public CollisionDetections(int playerCollisionTimeBudget,int bulletCollisionTimeBudget, int baddieBulletCollisionTimeBudget)
        {
            playerBudget = playerCollisionTimeBudget;
            bulletBudget = bulletCollisionTimeBudget;
            baddieBulletBudget = baddieBulletCollisionTimeBudget;
        }

        //###################################### init collision timers ####################
        public void initCollisionTimers()
        {
            // Resetting to -1 makes the next pass of every check begin from the end of its list
            // again.
            nextBadColl = -1;
            nextBullet = -1;
            nextBaddieBullet = -1;
            nextBadGuy = -1;
            nextBaddie = -1;
        }

        //###################################### check collision of player with bullets or enemies ######################
        public void playerCollision(Stopwatch stopWatch, GameTime gameTime, BadGuys badGuys, PlayerCharacter player, Level level, 
            MapCamera camera, ref GameFramework.mode gameMode)
        {
            // The budget is measured from this point, so it covers only this method's own work,
            // not time spent earlier in the frame.
            long lastTime = stopWatch.ElapsedMilliseconds;

            // Baddies are scanned from the highest index down; endAt is either the last baddie or
            // the saved resume point.
            int endAt;
            if (nextBadColl == -1 || nextBadColl > badGuys.badGuys.Count - 1)
            {
                endAt = badGuys.badGuys.Count - 1;
            }
            else
            {
                endAt = nextBadColl;
            }

            // baddies vs player
            for (int i = endAt; i >= 0; i--)
            {
                // check for budget overrun
                if (stopWatch.ElapsedMilliseconds - lastTime > playerBudget)
                {
                    // Index i has not been checked yet, so the next call starts at i and covers
                    // the rest of the list down to 0.
                    nextBadColl = i;    // save this location to pick up again later
                    break;              // get out of the loop and take a break
                }

                // baddies vs player
                if (badGuys.badGuys[i].sprite.isVisible(camera, level.map) && badGuys.badGuys[i].life > 0)
                {
                    if (player.sprite.collisionWith((int)player.currentAnim.currentAnimPosition, badGuys.badGuys[i].sprite,
                        (int)badGuys.badGuys[i].currentAnim.currentAnimPosition))
                    {
                        badGuys.badGuys[i].playerCollision(level.map, player, camera, level.decorations);

                        // Contact damage applies only when hurtOnContact is positive; a zero value
                        // still triggers the contact response above but no hurt or red tint.
                        if (badGuys.badGuys[i].hurtOnContact > 0)
                        {
                            player.sprite.tintColor = Color.Red;

                            // A true result from doHurt ends the game; gameMode is passed by ref
                            // so the caller sees the change.
                            if (player.doHurt(gameTime, badGuys.badGuys[i].hurtOnContact))
                            {
                                gameMode = GameFramework.mode.gameOver;
                            }
                        }
                    }
                }

                // Reached only after index i was fully checked, so the cursor is cleared once the
                // loop completes without an overrun.
                nextBadColl = -1; // done last time
            }
        }

        //###################################### check collision of bullets with baddies or player ######################
        public void bulletCollision(Stopwatch stopWatch, GameTime gameTime, BadGuys badGuys, PlayerCharacter player, MapCamera camera, Level level,
            ref GameFramework.mode gameMode)
        {
            long lastTime = stopWatch.ElapsedMilliseconds;

            // bullets
            if (player.hasGun)
            {

                // With no bullets or no baddies there is nothing to test, and the resume cursors
                // are left as they were.
                if (player.gun.bullets.Count > 0 && badGuys.badGuys.Count > 0)
                {
                        // The scan resumes at the saved bullet, or at the last one still there.
                        int firstBullet = player.gun.bullets.Count - 1;
                        if (nextBullet != -1 && nextBullet < firstBullet)
                        {
                            firstBullet = nextBullet;
                        }
                        for (int i = firstBullet; i >= 0; i--)
                        {
                            // check for budget overrun
                            if (stopWatch.ElapsedMilliseconds - lastTime > bulletBudget)
                            {
                                nextBullet = i;
                                break;
                            }


                            // The inner scan resumes at nextBadGuy if the previous bullet ran out
                            // of time partway through the baddie list.
                            int firstBadGuy;
                            if (nextBadGuy == -1 || nextBadGuy > badGuys.badGuys.Count - 1)
                            {
                                firstBadGuy = badGuys.badGuys.Count - 1;
                            }
                            else
                            {
                                firstBadGuy = nextBadGuy;
                            }

                            for (int j = firstBadGuy; j >= 0; j--)
                            {
                                // check for budget overrun
                                if (stopWatch.ElapsedMilliseconds - lastTime > bulletBudget)
                                {
                                    nextBadGuy = j;
                                    break;
                                }

                                // baddies vs player's gun
                                if (badGuys.badGuys[j].life > 0)
                                {
                                    // A bullet that already hit is ignored unless the gun's
                                    // explosion keeps doing damage after impact.
                                    if (player.gun.bullets[i].hitTarget && !player.gun.explosionDoesDamage)
                                    {   // bullet already hit target and doesn't damage
                                    }
                                    else if (player.gun.bullets[i].sprite.collisionWith(player.gun.bullets[i].tileId, badGuys.badGuys[j].sprite,
                                        (int)badGuys.badGuys[j].currentAnim.currentAnimPosition))
                                    {
                                        // A thrown weapon hurts a baddie only once hitTarget is
                                        // already set; on first contact it is marked hitWall
                                        // instead.
                                        if (player.gun.gunType != Gun.GunTypes.thrown
                                            || player.gun.gunType == Gun.GunTypes.thrown && player.gun.bullets[i].hitTarget)
                                        {
                                            player.gun.bullets[i].hitTarget = true;

                                            badGuys.badGuys[j].doHurt(gameTime, player.gun.damage, level, player, camera);
                                        }
                                        else if (player.gun.gunType == Gun.GunTypes.thrown && player.gun.bullets[i].hitTarget == false)
                                        {  // thrown item hits a wall, so must be picked up again after bouncing away
                                            player.gun.bullets[i].hitWall = true;
                                        }

                                        // A bullet stops at the first baddie it touches, so one
                                        // bullet never damages two baddies in the same pass; the
                                        // next bullet scans all baddies again.
                                        nextBadGuy = -1;
                                        break;
                                    }
                                }

                                nextBadGuy = -1;
                            }
                            // player's gun vs player (friendly fire on)
                            if (player.gun.friendlyFire)
                            {
                                // Same rules as against baddies: an already-hit bullet hurts again
                                // only if the explosion does damage.
                                if (player.gun.bullets[i].hitTarget && !player.gun.explosionDoesDamage)
                                {   // bullet already hit target and doesn't damage
                                }
                                else if (player.gun.bullets[i].sprite.collisionWith(player.gun.bullets[i].tileId, player.sprite, (int)player.currentAnim.currentAnimPosition))
                                {
                                    if (player.gun.gunType != Gun.GunTypes.thrown
                                        || player.gun.gunType == Gun.GunTypes.thrown && player.gun.bullets[i].hitTarget)
                                    {
                                        player.gun.bullets[i].hitTarget = true;

                                        if (player.doHurt(gameTime, player.gun.damage))
                                        {
                                            gameMode = GameFramework.mode.gameOver;
                                        }
                                    }
                                }
                            }

                            nextBullet = -1; // done last time
                        }
                }
            }
        }

        ////#############################################  bad guy's bullets collision ##########################
        public void badGuysBulletsCollision(Stopwatch stopWatch, GameTime gameTime, BadGuys badGuys, PlayerCharacter player, 
            ref GameFramework.mode gameMode)
        {
            // One budget is shared by all baddies' bullets; it is measured from here, not per
            // baddie.
            long lastTime = stopWatch.ElapsedMilliseconds;

            // baddie's bullets vs player, resuming at the baddie and bullet where the budget last
            // ran out
            int firstBaddie = 0;
            if (nextBaddie != -1 && nextBaddie < badGuys.badGuys.Count)
            {
                firstBaddie = nextBaddie;
            }
            for (int b = firstBaddie; b < badGuys.badGuys.Count; b++)
            {
                BadGuyCharacter baddie = badGuys.badGuys[b];
                if (baddie.hasGun)
                {
                    if (baddie.gun.bullets.Count > 0)
                    {
                        int firstBullet = baddie.gun.bullets.Count - 1;
                        if (b == nextBaddie && nextBaddieBullet != -1 && nextBaddieBullet < firstBullet)
                        {
                            firstBullet = nextBaddieBullet;
                        }
                        for (int i = firstBullet; i >= 0; i--)
                        {
                            // check for budget overrun
                            if (stopWatch.ElapsedMilliseconds - lastTime > baddieBulletBudget)
                            {
                                nextBaddie = b;
                                nextBaddieBullet = i;
                                return;
                            }

                            // baddie's gun vs player
                            if (player.life > 0)
                            {
                                // bullet already hit target and doesn't damage
                                if (baddie.gun.bullets[i].hitTarget && !baddie.gun.explosionDoesDamage)
                                {
                                    // Skips only this bullet; later bullets from the same gun are
                                    // still tested.
                                    continue;
                                }
                                else if (baddie.gun.bullets[i].sprite.collisionWith(baddie.gun.bullets[i].tileId, player.sprite, (int)player.currentAnim.currentAnimPosition))
                                {
                                    baddie.gun.bullets[i].hitTarget = true;

                                    if (player.doHurt(gameTime, baddie.gun.damage))
                                    {
                                        gameMode = GameFramework.mode.gameOver;
                                    }
                                }
                            }
                        }

                        // Runs after each baddie's bullet loop that the budget did not cut short.
                        nextBaddieBullet = -1; // done last time
                    }
                }
                nextBaddie = -1; // done last time
            }
        }


    }
}
