/*
 * Player-controlled character that either moves from the keyboard or follows a remote player from
 * received byte messages. update applies arrow-key movement scaled by the milliseconds since the
 * last call. netUpdate stores each received state as the newer of two snapshots. refresh, called
 * every frame, then blends the sprite between those two snapshots. serverNetUpdate instead writes
 * a received state straight into the sprite, and loadPlayerContent must run before any sound here
 * is used.
 */
using System;
using System.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Networking_classes;

namespace Monogame_networking_test.Sprite_classes
{
    [Serializable]
    public class PlayerCharacter : Character
    {
        /// <summary>
        /// Game time in ms of the previous update call; it starts at 0, so the first call's deltaT
        /// is the whole elapsed game time.
        /// </summary>
        private double lastUpdated;
        private double lastRefreshed;

        public PlayerBackpack backPack = new PlayerBackpack();

        public IPAddress clientIP;

        /// <summary>
        /// Older of the two received snapshots that refresh blends between; nextPosition holds the
        /// newer one.
        /// </summary>
        private PositionData lastPosition = new PositionData();
        private PositionData nextPosition = new PositionData();

        public string sndPickupCreditName { get; set; }
        public SoundEffect sndPickupCredit { get; set; }
        public SoundEffectInstance sndPickupCreditInstance { get; set; }
        public SoundEffect sndPickupItem { get; set; }
        public SoundEffectInstance sndPickupItemInstance { get; set; }
        public string sndPickupItemName { get; set; }

        public bool playerPassingDoor { get; set; }
        public bool lastPlayerPassingDoor { get; set; }

        public void loadPlayerContent(ContentManager content)
        {
            // The pickup sounds are optional: each loads only when its name is non-null and
            // non-empty, while loadContent loads the four base sounds without such a check.
            if(sndPickupCreditName != null && sndPickupCreditName != "")
            {
                sndPickupCredit = content.Load<SoundEffect>(sndPickupCreditName);
                sndPickupCreditInstance = sndPickupCredit.CreateInstance();
            }

            if (sndPickupItemName != null && sndPickupItemName != "")
            {
                sndPickupItem = content.Load<SoundEffect>(sndPickupItemName);
                sndPickupItemInstance = sndPickupItem.CreateInstance();
            }

            loadContent(content);
        }

        public void update(KeyboardState keyboardState, GameTime gameTime)
        {
            float deltaT = (float)(gameTime.TotalGameTime.TotalMilliseconds - lastUpdated);

            // Units per millisecond on each axis. Holding Right for a 16 ms frame moves 1.6 units.
            // Left and Right together cancel out, and a diagonal moves about 1.41 times as far as
            // a straight step.
            float speed = 0.1f;
            Vector2 moveVector = Vector2.Zero;

            if (keyboardState.IsKeyDown(Keys.Left))
            {
                moveVector.X -= speed;
            }

            if (keyboardState.IsKeyDown(Keys.Right))
            {
                moveVector.X += speed;
            }

            if(keyboardState.IsKeyDown(Keys.Up))
            {
                moveVector.Y -= speed;
            }

            if(keyboardState.IsKeyDown(Keys.Down))
            {
                moveVector.Y += speed;
            }

            sprite.location += moveVector*(deltaT);

            sprite.moveDir = moveVector;
            // Facing changes only while a key moves the player, so standing still keeps the last
            // orientation.
            if (moveVector != Vector2.Zero)
            {
                sprite.orientation = (float)Math.Atan2(moveVector.Y, moveVector.X);
            }

            lastUpdated = gameTime.TotalGameTime.TotalMilliseconds;
        }

        public void copyFrom(PlayerCharacter template)
        {
            walkAnim = template.walkAnim;
            currentAnim = template.currentAnim;
            sprite.copyFrom(template.sprite);
        }

        public void netUpdate(byte[] buffer, GameTime gameTime, int cnt)
        {
            // Five 4-byte floats are read at offsets 1, 5, 9, 13 and 17, so 21 bytes is the
            // minimum; a null or shorter buffer is ignored and neither snapshot changes.
            if (buffer == null || buffer.Length < 21)
            {
                return;
            }

            lastReceivedUpdate = gameTime.TotalGameTime.TotalMilliseconds;
            // The previous target moves into lastPosition before nextPosition is overwritten, so
            // refresh always has the two latest updates to blend.
            lastPosition.set(nextPosition);

            nextPosition.receivedAt = gameTime.TotalGameTime.TotalMilliseconds;
            
            // X is shifted by 100 units per cnt, so cnt 2 adds 200.
            nextPosition.location.X = BitConverter.ToSingle(buffer, 1) + 100 * cnt;
            nextPosition.location.Y = BitConverter.ToSingle(buffer, 5);
            nextPosition.movement.X = BitConverter.ToSingle(buffer, 9);
            nextPosition.movement.Y = BitConverter.ToSingle(buffer, 13);
            nextPosition.orientation = BitConverter.ToSingle(buffer, 17);
        }

        /// <summary>
        /// Reads the same byte offsets as netUpdate, but the values replace the sprite state at
        /// once with no interpolation.
        /// </summary>
        public void serverNetUpdate(byte[] buffer, GameTime gameTime, int cnt)
        {
            if (buffer == null || buffer.Length < 21)
            {
                return;
            }

            sprite.location.X = BitConverter.ToSingle(buffer, 1);
            sprite.location.Y = BitConverter.ToSingle(buffer, 5);
            sprite.moveDir.X = BitConverter.ToSingle(buffer, 9);
            sprite.moveDir.Y = BitConverter.ToSingle(buffer, 13);
            sprite.orientation = BitConverter.ToSingle(buffer, 17);
        }

        public void refresh(GameTime gameTime)
        {
            // Example: snapshots received at 1000 and 1100 ms, with the time now 1150 ms, give
            // timeOffset 50, timeFrame 100 and step 0.5. That places the sprite halfway from the
            // older snapshot to the newer one, so the sprite trails the received data by about one
            // update interval.
            float timeOffset = (float)(gameTime.TotalGameTime.TotalMilliseconds - nextPosition.receivedAt);
            float timeFrame = (float)(nextPosition.receivedAt - lastPosition.receivedAt);

            float step = (float)(timeOffset / timeFrame);

            // Past step 1 the sprite stays where it was. A zero timeFrame, as before the first
            // update or when two updates arrive in the same frame, makes the division give
            // infinity or NaN, and neither passes this test.
            if (step <= 1)
            {
                sprite.location = Vector2.Lerp(lastPosition.location, nextPosition.location, step);
                sprite.moveDir = Vector2.Lerp(lastPosition.movement, nextPosition.movement, step);
                sprite.orientation = lastPosition.orientation + (nextPosition.orientation - lastPosition.orientation) * step;
            }
        }
    }
}
