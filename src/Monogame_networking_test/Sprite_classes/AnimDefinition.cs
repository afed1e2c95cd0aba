using System;

namespace Monogame_networking_test.Sprite_classes {
    /// <summary>
    /// Frame range animation; frames play up when endFrame is greater than startFrame and down
    /// otherwise.
    /// </summary>
    public class AnimDefinition {
        public int startFrame { get; set; }
        public int endFrame { get; set; }
        public double animSpeed { get; set; }
        public double currentAnimPosition = 0.0;


        float direction;

        /// <summary>
        /// The parameterless form leaves direction at 0, which animate treats as playing upward.
        /// </summary>
        public AnimDefinition() {

        }

        public AnimDefinition(int startFrameValue, int endFrameValue, double animSpeedValue) {
            startFrame = startFrameValue;
            endFrame = endFrameValue;
            animSpeed = animSpeedValue;
            if (endFrame > startFrame) {
                direction = 1.0f;
            }
            else {
                direction = -1.0f;
            }
        }
        public AnimDefinition(AnimDefinition template) {
            startFrame = template.startFrame;
            endFrame = template.endFrame;
            animSpeed = template.animSpeed;
            currentAnimPosition = template.currentAnimPosition;
            if (endFrame > startFrame) {
                direction = 1.0f;
            }
            else {
                direction = -1.0f;
            }
        }
        /// <summary>
        /// The position is fractional; e.g. speed 0.25 moves one frame every four calls. The sign
        /// of speedModifier is ignored.
        /// </summary>
        public void animate(double speedModifier, bool loopAnim) {
            if (direction >= 0) {
                //make sure startPos is never overrided - if the state has changed it must start at the new postion and not where it previously ended
                if (currentAnimPosition < startFrame) {
                    currentAnimPosition = startFrame;
                }
                currentAnimPosition += animSpeed * Math.Abs(speedModifier);
                if (currentAnimPosition > endFrame) {
                    if (loopAnim) {
                        // Looping wraps to startFrame and drops any overshoot; e.g. end 5 at 5.2
                        // goes to start, not start + 0.2.
                        currentAnimPosition = startFrame;
                    }
                    else {
                        currentAnimPosition = endFrame;
                    }
                }
            }
            else {
                //make sure startPos is never overrided - if the state has changed it must start at the new postion and not where it previously ended
                if (currentAnimPosition > startFrame) {
                    currentAnimPosition = startFrame;
                }
                currentAnimPosition -= animSpeed * Math.Abs(speedModifier);
                if (currentAnimPosition < endFrame) {
                    if (loopAnim) {
                        currentAnimPosition = startFrame;
                    }
                    else {
                        currentAnimPosition = endFrame;
                    }
                }
            }
        }
    }
}
