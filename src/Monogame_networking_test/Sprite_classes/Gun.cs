/*
 * Weapon carried by a Character. update places the gun sprite from its owner's location and
 * orientation, advances its bullets and removes spent ones, and completes a pending reload. fire
 * is gated by fireRate and by reloading; it spawns a bullet at the nozzle with a swinging spread
 * and spends a round, or starts a reload or plays a click when the clip is empty. A gun gets its
 * sounds from loadContent, or from an already loaded template through the copy constructor, which
 * makes fresh sound instances.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Terminal;

namespace Monogame_networking_test.Sprite_classes
{
    public class Gun
    {
        /// <summary>
        /// fire plays the fire sound only for projectile and beam; thrown and bounce fire without
        /// it.
        /// </summary>
        public enum GunTypes:Int32
        {
            projectile = 1,
            beam = 2,
            thrown = 3,
            bounce = 4
        }

        public Sprite sprite = new Sprite(); //sprite to draw the gun

        public GunTypes gunType = GunTypes.projectile;
        public Vector2 nozzleOffset; //offset gun sprite so the nozzle shows up where the gun sprite is.
        public Vector2 gunOffset; //offset gun sprite on player's character during shooting.
        public Vector2 idleGunOffset = new Vector2(0, 0); //offset gun sprite on player's character while not shooting.
        public float idleOrientation; //offset gun sprite angle while not shooting.

        public float spreadAngle = 0; //maximal angle in rad by which the direction of a shot changes in either direction, producing a spread when firing a burst.
        /// <summary>
        /// Current spread offset in radians added to the owner's orientation; fire moves it by
        /// spreadAngle/5 on each shot.
        /// </summary>
        private float currentDirection = 0; //helper variable 
        /// <summary>
        /// Sign of the next spread step, +1 or -1.
        /// </summary>
        private float spreadDirection = 1f; //helper variable

        public List<Bullet> bullets = new List<Bullet>();
        public Bullet bulletParameters = new Bullet();
        public double fireRate = 200;//ms between last fire and next fire possible
        public double reloadTime = 3000;//sluggishness in ms to reload a clip if available.
        /// <summary>
        /// True from the empty-clip trigger pull in fire until update finishes the reload; while
        /// set it blocks firing and shows the idle pose.
        /// </summary>
        private bool reloading = false;
        /// <summary>
        /// Game time of the last trigger pull that passed the rate check, including pulls that only
        /// started a reload or clicked. It starts both the fire cooldown and the reload timer, and
        /// its start value of 0 allows the first shot once game time reaches fireRate.
        /// </summary>
        private double lastFiredAt = 0;

        private SoundEffect sndFire;
        private SoundEffectInstance sndFireInstance;
        
        private SoundEffect sndHit;
        private SoundEffectInstance sndHitInstance;
        
        private SoundEffect sndClick;
        private SoundEffectInstance sndClickInstance;
        
        private SoundEffect sndReload;
        private SoundEffectInstance sndReloadInstance;
        
        public string sndFireName = "sndGun1";
        /// <summary>
        /// With this empty default no hit sound is loaded, and bullets get no hit instance.
        /// </summary>
        public string sndHitName = "";
        public string sndClickName = "sndGunClick";
        public string sndReloadName = "sndGunReload";

        public float damage = 1;
        public bool explosionDoesDamage;

        public bool friendlyFire = false; //whether bullets of that gun can damage characters.


        /// <summary>
        /// Spare clips; one is spent each time a reload completes.
        /// </summary>
        public int clipsLevel;
        public int maxClips;
        public int clipSize;
        /// <summary>
        /// Rounds left in the current clip.
        /// </summary>
        public int ammoLevel;

        public int tileId;

        public StoreItem storeInfo = new StoreItem();

        public Gun()
        {

        }

        /// <summary>
        /// Copies the settings but not the bullet list, reload state, last fire time or spread
        /// position, which start fresh. Sound names are not copied, so loadContent on the copy
        /// would use the default names.
        /// </summary>
        public Gun(Gun template)
        {
            ammoLevel = template.ammoLevel;
            bulletParameters = new Bullet(template.bulletParameters);
            clipSize = template.clipSize;
            clipsLevel = template.clipsLevel;
            maxClips = template.maxClips;
            damage = template.damage;
            fireRate = template.fireRate;
            explosionDoesDamage = template.explosionDoesDamage;
            gunOffset.X = template.gunOffset.X;
            gunOffset.Y = template.gunOffset.Y;
            nozzleOffset.X = template.nozzleOffset.X;
            nozzleOffset.Y = template.nozzleOffset.Y;
            idleOrientation = template.idleOrientation;
            idleGunOffset.X = template.idleGunOffset.X;
            idleGunOffset.Y = template.idleGunOffset.Y;
            spreadAngle = template.spreadAngle;
            reloadTime = template.reloadTime;
            gunType = template.gunType;
            friendlyFire = template.friendlyFire;
            tileId = template.tileId;

            sprite.copyFrom(template.sprite);

            // A copy uses the template's loaded effects but creates its own instances, so stopping
            // one gun's reload sound leaves the others alone.
            if(template.sndClick != null)
            {
                sndClick = template.sndClick;
                sndClickInstance = sndClick.CreateInstance();
            }
            if (template.sndFire != null)
            {
                sndFire = template.sndFire;
                sndFireInstance = sndFire.CreateInstance();
            }
            if (template.sndHit != null)
            {
                sndHit = template.sndHit;
                sndHitInstance = sndHit.CreateInstance();
            }
            if (template.sndReload != null)
            {
                sndReload = template.sndReload;
                sndReloadInstance = sndReload.CreateInstance();
            }

            storeInfo = new StoreItem(template.storeInfo);
        }

        public void loadContent(ContentManager content, Character owner)
        {
            // Each sound loads only when its name is non-empty. An empty name leaves that effect
            // null, and fire and update check for null before playing.
            if(sndFireName != "")
            {
                sndFire = content.Load<SoundEffect>(sndFireName);
                sndFireInstance = sndFire.CreateInstance();
            }
            if (sndHitName != "")
            {
                sndHit = content.Load<SoundEffect>(sndHitName);
                sndHitInstance = sndHit.CreateInstance();
            }
            if (sndClickName != "")
            {
                sndClick = content.Load<SoundEffect>(sndClickName);
                sndClickInstance = sndClick.CreateInstance();
            }
            if (sndReloadName != "")
            {
                sndReload = content.Load<SoundEffect>(sndReloadName);
                sndReloadInstance = sndReload.CreateInstance();
            }

            sprite.loadSpriteContent(content);

            if (bulletParameters.sprite.spriteSheetName != "")
            {
                bulletParameters.sprite.setSpriteSheet(content.Load<Texture2D>(bulletParameters.sprite.spriteSheetName));
            }
        }

        public void update(Map2D map, GameTime gameTime, Character owner)
        {
            // getGunPosition rotates gunOffset by the gun sprite's orientation before the next
            // lines reassign it, so this position uses the previous frame's angle.
            sprite.location = getGunPosition(owner);
            sprite.orientation = owner.sprite.orientation;
            // Within fireRate ms after a shot the gun points along that shot's spread direction;
            // otherwise, or while reloading, it takes the idle angle and offset.
            if ((gameTime.TotalGameTime.TotalMilliseconds - this.fireRate >= this.lastFiredAt)||reloading)
            {
                sprite.orientation += this.idleOrientation;
                sprite.location = sprite.location + this.idleGunOffset;
            }
            else
            {
                sprite.orientation += this.currentDirection;
            }

            
            // Looping backwards means RemoveAt cannot skip the element that shifts into the
            // removed slot.
            for (int i = bullets.Count - 1; i >= 0; i--)
            {
                this.bullets[i].update(map, this);
                if(bullets[i].hitTarget)
                {
                    if(sndHit != null)
                    {
                        bullets[i].sndHitInstance.Play();
                    }
                }
                // A bullet is removed once its life is 0 or less.
                if(bullets[i].life <= 0)
                {
                    this.bullets.RemoveAt(i);
                }
            }

            if(reloading)
            {
                // The reload finishes reloadTime ms after the pull that started it: an empty clip
                // at 5000 ms with the default 3000 refills at 8000 ms.
                if (gameTime.TotalGameTime.TotalMilliseconds - this.reloadTime >= this.lastFiredAt)
                {
                    this.clipsLevel--;
                    // The clip is refilled to clipSize, and one spare clip was spent on the line
                    // above.
                    this.ammoLevel = this.clipSize;
                    this.reloading = false;
                    if(this.sndReload != null)
                    {
                        sndReloadInstance.Stop();
                    }
                }
            }
        }

        public void draw(SpriteBatch spritebatch, MapCamera camera, Map2D map)
        {
            // The gun sprite is drawn only when it has a sprite sheet, using tileId as its frame;
            // bullets are drawn either way.
            if(sprite.spriteSheetName != "")
            {
                sprite.drawSprite(spritebatch, camera, map, tileId);
            }
            foreach (Bullet bullet in bullets)
            {
                bullet.draw(spritebatch, camera, map);
            }
        }

        public Vector2 getGunPosition(Character owner)
        {
            // The Z rotation turns the offset by the gun's angle. For example, offset (10, 0) at
            // orientation π/2 becomes about (0, 10) before the owner's location is added.
            return owner.sprite.location + Vector2.Transform(this.gunOffset, Matrix.CreateRotationZ(this.sprite.orientation));
        }

        public Vector2 getNozzlePosition(Character owner)
        {
            return owner.sprite.location + Vector2.Transform(this.nozzleOffset, Matrix.CreateRotationZ(this.sprite.orientation));
        }

        public void fire(GameTime gameTime, Character owner)
        {
            // Both the cooldown and a running reload block the trigger, and a blocked pull leaves
            // lastFiredAt unchanged.
            if((gameTime.TotalGameTime.TotalMilliseconds - this.fireRate >= this.lastFiredAt) && !reloading)
            {
                // This is set before the ammo check, so empty pulls that reload or click also
                // restart the cooldown.
                this.lastFiredAt = gameTime.TotalGameTime.TotalMilliseconds;

                if(ammoLevel > 0)
                {
                    Bullet bullet = new Bullet(this.bulletParameters);
                    // The owner's last measured displacement is added, so bullets fired while
                    // moving travel faster.
                    bullet.speed += owner.currentSpeed;


                    // With spreadAngle 0.5 the step is 0.1. The offsets climb until one exceeds
                    // 0.5, the sign flips, and they fall until one drops below -0.5. The shot that
                    // crosses a bound still uses that value, so offsets can reach one step past
                    // spreadAngle. A spreadAngle of 0 keeps every shot straight.
                    currentDirection += spreadAngle/5 * spreadDirection;
                    if (currentDirection > spreadAngle || currentDirection < spreadAngle * -1)
                    {
                        spreadDirection *= -1;
                    }
                    
                    
                    // Cosine and sine of one angle already form a unit vector, and Atan2 below
                    // gives the bullet sprite the same direction.
                    bullet.direction.X = (float)Math.Cos(owner.sprite.orientation + currentDirection);
                    bullet.direction.Y = (float)Math.Sin(owner.sprite.orientation + currentDirection);
                    bullet.direction.Normalize();
                    bullet.sprite.orientation = (float)Math.Atan2(bullet.direction.Y, bullet.direction.X);
                    bullet.sprite.location = getNozzlePosition(owner);

                    if(sndHit != null)
                    {
                        // update plays this instance when the bullet reports a hit.
                        bullet.sndHitInstance = sndHit.CreateInstance();
                    }

                    bullets.Add(bullet);

                    if(gunType == GunTypes.projectile)
                    {
                        if(sndFire != null)
                        {
                            sndFire.Play();
                        }
                    }
                    else if(gunType == GunTypes.beam)
                    {
                        if(sndFire != null)
                        {
                            sndFire.Play();
                        }
                    }
                    // Only a shot that spawns a bullet spends a round.
                    ammoLevel--;
                }
                else if(clipsLevel > 0)
                {
                    // An empty clip with a spare clip starts the reload, which update completes.
                    this.reloading = true;
                    if(this.sndReload != null)
                    {
                        sndReloadInstance.Play();
                    }
                }
                else if(sndClick != null)
                {
                    // With no clips left, the pull only plays the click, if it is loaded.
                    sndClick.Play();
                }
            }
        }
    }
}
