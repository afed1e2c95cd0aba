using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Sprite_classes;
using Microsoft.Xna.Framework;
using Monogame_networking_test.Framework;

//#################################### program control ############################################################################################

namespace The_Mining_Colony_21.Framework
{
    public class GameControl
    {
        private Movement p1Move = new Movement();

        public void update(GameFramework frameWork, Level level, MapCamera camera, PlayerCharacter localPlayer, GameTime gameTime, GameStory story, BadGuys badGuys)
        {
            // This runs every frame, so it overrides any walkSpeed and runSpeed set elsewhere
            // before the controls read them. They are pixels per millisecond, since the player's
            // update scales the move by the time since the last frame.
            localPlayer.walkSpeed = 0.15f;
            localPlayer.runSpeed = 0.5f;

            if (frameWork.controlType == GameFramework.controlTypes.mouse)
            {
                //p1move object keeps track of running speed between frames
                p1Move = localPlayer.controls.byMouse(frameWork.keyState, frameWork.mouseState, localPlayer, p1Move);
            }
            else if (frameWork.controlType == GameFramework.controlTypes.keyboard)
            {
                p1Move = localPlayer.controls.byKeyboard(frameWork.keyState, localPlayer, p1Move);
            }

            localPlayer.update(frameWork.keyState, gameTime, p1Move, level.map, camera);

            // Doors in the way open, items underfoot are taken or used, and the map's doors and
            // switches run their timers.
            localPlayer.checkDoor(level.map);
            GameFramework.mode itemMode = localPlayer.checkItem(level, frameWork.keyState, p1Move, story);
            if (itemMode != GameFramework.mode.noChange)
            {
                frameWork.gameMode = itemMode;
            }
            level.update(camera, localPlayer, badGuys, 0);

            // The player's gun fires on Movement.fire and moves its bullets; the bad guys move.
            if (p1Move.fire && localPlayer.hasGun)
            {
                localPlayer.gun.fire(gameTime, localPlayer);
            }
            localPlayer.gun.update(level.map, gameTime, localPlayer);
            badGuys.update(level.map, localPlayer, camera, gameTime);

            // Menu and editor switches fire only on the frame the key goes down, not while it is
            // held.
            if (!frameWork.lastKeyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape) &&
                frameWork.keyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                frameWork.gameMode = GameFramework.mode.mainMenu;
            }

            if (!frameWork.lastKeyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Tab) &&
                frameWork.keyState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Tab))
            {
                frameWork.gameMode = GameFramework.mode.edit;
            }

            camera.scroll(level.map, localPlayer, 0);
        }
    }
}
