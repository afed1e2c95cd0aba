/*
 * Holds one snapshot of an entity's motion: map location, movement vector, orientation and the
 * time it was received; set copies every field from another snapshot so an existing instance is
 * overwritten in place.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Monogame_networking_test.Sprite_classes;
using Monogame_networking_test.Networking_classes;

namespace Monogame_networking_test.Networking_classes
{
    class PositionData
    {
            public Vector2 location = new Vector2(0, 0);
            public Vector2 movement = new Vector2(0, 0);
            public float orientation = 0;
            public double receivedAt = 0;

        /// <summary>
        /// Vector2 is a struct, so after this call the two snapshots share no state.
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
