/*
 * Models one projectile: its flight, acceleration, collision with the map and its hit animation. A
 * Gun supplies the gun type, and update is expected once per frame. While flying, update adjusts
 * speed, steers thrown projectiles, moves through moveBy and counts life down by one. Once
 * hitTarget is set, update only plays hitAnim and then sets life to 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Monogame_networking_test.Map_classes;
using System;
using System.Xml.Serialization;

namespace Monogame_networking_test.Sprite_classes
{
    public class Bullet
    {
        public Vector2 direction;
        public float speed;

        public float acceleration = 0;
        public float minSpeed = 0;

        /// <summary>
        /// Remaining flying updates; it drops by one per flying update and is forced to 0 when the
        /// hit animation ends.
        /// </summary>
        public float life;
        /// <summary>
        /// Set only by the copy constructor. Bullets built with the parameterless constructor keep
        /// 0, which makes every thrown threshold in update 0.
        /// </summary>
        private float startLife;

        /// <summary>
        /// Excluded from XML serialization, so a deserialized bullet starts with its initial value
        /// of false.
        /// </summary>
        [XmlIgnore]
        public bool hitTarget = false;
        public bool hitWall = false;

        public Sprite sprite = new Sprite();
        public AnimDefinition flyAnim = new AnimDefinition();
        public AnimDefinition hitAnim = new AnimDefinition();
        public bool loopFlyAnim = true;

        public SoundEffectInstance sndHitInstance;

        /// <summary>
        /// Frame index used by draw, taken on each update from whichever animation is active.
        /// </summary>
        public int tileId = 0;

        public Bullet()
        {

        }

        Random random = new Random();
        /// <summary>
        /// startLife is taken from the template's life, so the thrown-projectile thresholds in
        /// update scale with it.
        /// </summary>
        public Bullet(Bullet template) 
        {
            this.direction.X = template.direction.X;
            this.direction.Y = template.direction.Y;
            this.speed = template.speed;
            this.acceleration = template.acceleration;
            this.minSpeed = template.minSpeed;
            
            this.life = template.life;
            this.startLife = this.life;
            this.tileId = template.tileId;
            this.loopFlyAnim = template.loopFlyAnim;
            
            this.flyAnim = new AnimDefinition(template.flyAnim);
            this.hitAnim = new AnimDefinition(template.hitAnim);

            this.sprite.copyFrom(template.sprite);
            this.sprite.setSpriteSheet(template.sprite.getSpriteSheet());
        }

        public void update(Map2D map, Gun gun)
        {
            if (hitTarget)
            {
                hitAnim.animate(1, false);
                this.tileId = (int)hitAnim.currentAnimPosition;
                if (hitAnim.currentAnimPosition >= hitAnim.endFrame)
                {
                    life = 0;
                }
            }
            else
            {
                // Acceleration may be negative; speed then falls on each update but never below
                // minSpeed.
                this.speed += acceleration;
                if (this.speed < this.minSpeed)
                {
                    this.speed = this.minSpeed;
                }

                
                //special handling for thrown bullets
                if (gun.gunType == Gun.GunTypes.thrown)
                {
                    // Thrown projectiles wobble, then end. With startLife 140, at life 70, 35 and
                    // 17 (the floor of 17.5), the heading turns by a random angle within ±π/4 and
                    // acceleration triples; once life drops below 10, the projectile counts as a
                    // hit. The equality tests match only when startLife is a whole number, because
                    // life steps down from it by exactly 1.
                    if (life < Math.Floor(startLife / 14f))
                    {
                        hitWall = false;
                        hitTarget = true;
                    }
                    else if (life == Math.Floor(startLife / 2) || 
                                life == Math.Floor(startLife / 4) || 
                                life == Math.Floor(startLife / 8) || 
                                hitWall)
                    {
                        double angle = (0.5 - this.random.NextDouble()) * Math.PI * .5;

                        double oldHeading = Math.Atan2(this.direction.Y, this.direction.X);
                        double newHeading = oldHeading + angle;
                        this.direction.X = (float)Math.Cos(newHeading);
                        this.direction.Y = (float)Math.Sin(newHeading);

                        if (!hitWall)
                        {
                            // Scaling by 3 or 1.5 keeps the sign, so a decelerating projectile
                            // slows harder after each turn.
                            this.acceleration = this.acceleration * 3;
                        }
                        else
                        {
                            this.acceleration = this.acceleration * 1.5f;
                        }
                    }

                    // Spin grows with speed. Non-thrown bullets get their orientation from moveBy
                    // instead.
                    this.sprite.orientation += 0.1f * this.speed;
                }

                


                moveBy(map, this.direction, this.speed, true, gun);

                flyAnim.animate(1, this.loopFlyAnim);
                tileId = (int)flyAnim.currentAnimPosition;
                

                life -= 1;
            }
            return;
        }

        public void draw(SpriteBatch spritebatch, MapCamera camera, Map2D map)
        {
            sprite.drawSprite(spritebatch, camera, map, tileId);
        }

        /// <summary>
        /// Moves the sprite and handles walls. Thrown projectiles test each axis separately, one
        /// previous moveDir step ahead, and reverse that component of direction, so they bounce
        /// instead of stopping; they ignore moveVector and respectWalkable. Other bullets move only
        /// if the destination cell lets bullets pass; otherwise they set hitTarget, so the next
        /// update plays the hit animation.
        /// </summary>
        public void moveBy(Map2D map, Vector2 moveVector, double speedModifier, bool respectWalkable, Gun gun)
        {
            if (gun.gunType == Gun.GunTypes.thrown)
            {
                //test horizontal movement
                if (!map.cellAtMapXY(new Vector2(sprite.location.X + sprite.moveDir.X, sprite.location.Y)).bulletCanPass)
                {
                    this.direction.X = this.direction.X * -1;
                }
                //test vertical movement
                if (!map.cellAtMapXY(new Vector2(sprite.location.X, sprite.location.Y + sprite.moveDir.Y)).bulletCanPass)
                {
                    this.direction.Y = this.direction.Y * -1;
                }

                sprite.moveDir = direction * (float)speedModifier  ;
                sprite.location = sprite.location + sprite.moveDir;
                
            }
            else
            {
                sprite.moveDir = moveVector * (float)speedModifier;

                if (respectWalkable)
                {
                    if (map.cellAtMapXY(sprite.location + sprite.moveDir).bulletCanPass)
                    {
                        sprite.location = sprite.location + sprite.moveDir;
                    }
                    else
                    {
                        hitTarget = true;
                    }
                }
                else
                {

                    sprite.location = sprite.location + sprite.moveDir;
                }
            }

            // Clamps to the map: X to 0..(mapWidth-1)*tileWidth (for example 0..1568 for 50 tiles
            // of width 32), and Y to 0..mapHeight*tileHeight.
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
            else if (sprite.location.Y > map.mapHeight * map.tileHeight)
            {
                sprite.location.Y = map.mapHeight * map.tileHeight;
            }
            
            // When moveDir is zero, Atan2(0,0) gives 0, so a bullet with zero speed faces along
            // +X.
            if (gun.gunType != Gun.GunTypes.thrown)
                sprite.orientation = (float)Math.Atan2(sprite.moveDir.Y, sprite.moveDir.X);
        }


    }
}
