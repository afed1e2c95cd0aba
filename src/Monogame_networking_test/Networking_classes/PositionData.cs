/*
 * Stores one networked character's position, velocity and heading, with the local game time when
 * it arrived, so that two snapshots can be interpolated.
 */
using Microsoft.Xna.Framework;

namespace Monogame_networking_test.Networking_classes
{
    class PositionData
    {
        public Vector2 location = new Vector2();
        public Vector2 movement = new Vector2();
        public float orientation = 0;
        public double receivedAt = 0;

        /// <summary>
        /// Overwrites all four fields with those of p, so a snapshot can be moved from one slot
        /// into another.
        /// </summary>
        public void set(PositionData p)
        {
            location = p.location;
            movement = p.movement;
            orientation = p.orientation;
            receivedAt = p.receivedAt;
        }
    }
}
