/*
 * Turns each frame's keyboard and mouse state into a Movement for the player: byMouse steers by
 * horizontal mouse motion and the Up and Down keys, and byKeyboard steers by the arrow keys. Both
 * methods start from the Movement returned on the previous call and share the speed field, which
 * carries the current speed from one call to the next. They also share lastKeyState, so a
 * key-press check compares against whichever method ran last. GameControl passes each returned
 * Movement back in on the next call.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Sprite_classes;

namespace The_Mining_Colony_21.Sprite_classes
{
    public class PlayerControls
    {
        /// <summary>
        /// Signed speed along the facing direction, positive forward and negative backward, kept
        /// between calls so byMouse can ramp it up and down.
        /// </summary>
        public float speed = 0.0f;
        public float orientationDelta;
        /// <summary>
        /// Added to or taken from speed once per call; with 1.0 against a walkSpeed of 0.15, one
        /// call already reaches the cap: 0 + 1.0 = 1.0, clamped to 0.15.
        /// </summary>
        public float accelerationWalk = 1.0f;
        public float accelerationRun = 1.0f;

        /// <summary>
        /// Turn per pixel of horizontal mouse motion, in the radians that Math.Cos and Math.Sin
        /// below take; a 50-pixel move turns by 0.5.
        /// </summary>
        public float mouseScale = 0.01f;

        private MouseState lastMouseState;
        private KeyboardState lastKeyState;

        //########################## controls for characters are here ##################################

        public Movement byMouse(KeyboardState keyState, MouseState mouseState, PlayerCharacter player, Movement oldMovement)
        {
            Movement newMovement = oldMovement;

            newMovement.fire = (mouseState.LeftButton == ButtonState.Pressed);
            
           // The turn comes from the mouse delta since the previous call; the first call, with no
           // previous state, turns by nothing.
           if (lastMouseState == new MouseState())
           {
               lastMouseState = mouseState;
           }
           var mouseDeltaX = mouseState.X - lastMouseState.X;
           newMovement.turn = mouseDeltaX * mouseScale;

            // The move uses the orientation after this call's turn, so turning and moving take
            // effect together.
            float currentOrientation = player.sprite.orientation + newMovement.turn;

            if (keyState.IsKeyDown(Keys.Up))
            {
                // run
                if (keyState.IsKeyDown(Keys.RightShift))
                {
                    speed += accelerationRun;
                    newMovement.mode = Movement.WalkMode.run;

                    if (speed >= player.runSpeed)
                    {
                        speed = player.runSpeed;
                    }

                }
                else  // walk
                {
                    speed += accelerationWalk;
                    newMovement.mode = Movement.WalkMode.walk;


                    if (speed >= player.walkSpeed)
                    {
                        speed = player.walkSpeed;
                    }
                }             
             }
            else if (keyState.IsKeyDown(Keys.Down))
            {
                // run
                if (keyState.IsKeyDown(Keys.RightShift))
                {
                    speed -= accelerationRun;
                    newMovement.mode = Movement.WalkMode.run;

                    // Backward speed is clamped at the negative of the cap, so reversing is as
                    // fast as going forward.
                    if (speed <= player.runSpeed * -1.0f)
                    {
                        speed = player.runSpeed * -1.0f;
                    }
                }
                else  // walk
                {
                    speed -= accelerationWalk;
                    newMovement.mode = Movement.WalkMode.walk;

                    if (speed <= player.walkSpeed * -1.0f)
                    {
                        speed = player.walkSpeed * -1.0f;
                    }
                }
            }
            else // not accelerating
            {
                // decelerate forward
                if (speed > 0)
                {
                    // With neither Up nor Down held, speed falls toward zero by accelerationWalk
                    // per call and is clamped so it never crosses zero; from 0.5 it reaches 0 in
                    // one call.
                    speed -= accelerationWalk;

                    if (speed < 0.0f)                           
                    {
                        speed = 0.0f;
                    }
                }
                // decelerate backward
                else if (speed < 0)
                {
                    speed += accelerationWalk;

                    if (speed > 0.0f)
                    {
                        speed = 0.0f;
                    }
                }
            }

            newMovement.speed = speed;
            newMovement.move = new Vector2((float)(speed * Math.Cos(currentOrientation)),
                (float)(speed * Math.Sin(currentOrientation)));

            lastKeyState = keyState;
            lastMouseState = mouseState;

            return newMovement;
        }

        public Movement byKeyboard(KeyboardState keyState, PlayerCharacter player, Movement oldMovement)
        {
            Movement newMovement = oldMovement;

            // Unlike byMouse, nothing carries over: move and turn are rebuilt from the keys held
            // now.
            newMovement.move.X = 0.0f;
            newMovement.move.Y = 0.0f;
            newMovement.turn = 0.0f;
            newMovement.fire = keyState.IsKeyDown(Keys.LeftControl) | keyState.IsKeyDown(Keys.RightControl);
        
            if (keyState.IsKeyDown(Keys.Left))
            {
                newMovement.move.X += -1.0f;
            }
            if (keyState.IsKeyDown(Keys.Right))
            {
                newMovement.move.X += 1.0f;
            }
            if (keyState.IsKeyDown(Keys.Up))
            {
                newMovement.move.Y += -1.0f;
            }
            if (keyState.IsKeyDown(Keys.Down))
            {
                newMovement.move.Y += 1.0f;
            }
            

            // The length check keeps Normalize off a zero vector, which happens with no arrows
            // held or with opposite arrows cancelling, such as Left with Right; turn then stays
            // zero.
            if (newMovement.move.Length() > 0)
            {

                newMovement.move.Normalize();
                // turn is the gap from the current orientation to the move direction, so applying
                // it faces the player where it goes; Up alone gives atan2(-1, 0) = -pi/2.
                newMovement.turn = (float)(Math.Atan2(newMovement.move.Y,
                    newMovement.move.X) - player.sprite.orientation);
            }

            // Speed is set straight to the run or walk cap, with no ramp.
            if (keyState.IsKeyDown(Keys.LeftShift) || keyState.IsKeyDown(Keys.RightShift))
            {
                speed = player.runSpeed;
            }
            else
            {
                speed = player.walkSpeed;
            }

            // change gun with backslash OR numpad 0
            if ( keyState.IsKeyDown(Keys.OemBackslash) && !lastKeyState.IsKeyDown(Keys.OemBackslash) ||
                keyState.IsKeyDown(Keys.NumPad0) && !lastKeyState.IsKeyDown(Keys.NumPad0))
            {
                // Runs only on the call where the key goes down, because lastKeyState still holds
                // the previous call's keys.
                player.changeGun(1);
            } 

            newMovement.speed = speed;
            // Up with Right at walk speed 0.15 becomes (0.106, -0.106), so diagonals are no faster
            // than straight moves.
            newMovement.move *= speed;
                       
            lastKeyState = keyState;

            return newMovement;
        }
    }
}
