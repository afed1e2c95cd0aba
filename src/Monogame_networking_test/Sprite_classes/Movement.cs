/*
 * Movement command for Character.moveBy: the step added to the location, the turn added to the
 * orientation, walk or run sound, and animation rate.
 */
using Microsoft.Xna.Framework;

namespace Monogame_networking_test.Sprite_classes
{
    public class Movement
    {
        public enum WalkMode
        {
            walk = 1, run = 2
        }
        public Vector2 move = Vector2.Zero;
        public float turn = 0f;
        public WalkMode mode = WalkMode.walk;
        public float speed = 0f;
        public bool fire = false;
    }
}
