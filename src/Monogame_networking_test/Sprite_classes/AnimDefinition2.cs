/*
 * Tracks a fractional frame position that advances by animSpeed times a caller's modifier and, on
 * reaching endFrame, either stops there or wraps.
 */
namespace Monogame_networking_test.Sprite_classes
{
    public class AnimDefinition2
    {
        public int startFrame;
        public int endFrame;

        public double currentAnimPosition;
        public double animSpeed;

        public AnimDefinition2(int startFrame, int endFrame, double animSpeed)
        {
            this.startFrame = startFrame;
            this.endFrame = endFrame;
            this.animSpeed = animSpeed;
            currentAnimPosition = startFrame;
        }

        public AnimDefinition2()
        {
        }
        /// <summary>
        /// Example: startFrame 0, endFrame 2, speed 0.07, modifier 1 reaches 2.03 after 29 calls,
        /// which clamps to 2, or when looping resets to 0.
        /// </summary>
        public void animate(double speedModifier, bool looping)
        {
            currentAnimPosition += animSpeed * speedModifier;
           

            if (currentAnimPosition >= endFrame)
            {
                if (looping)
                {
                    currentAnimPosition = 0;
                }
                else
                {
                    currentAnimPosition = endFrame;
                }
               
            }
        }
    }

}
