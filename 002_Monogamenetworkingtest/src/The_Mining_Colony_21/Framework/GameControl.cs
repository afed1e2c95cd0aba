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

        public void update(GameFramework frameWork, Level level, MapCamera camera, PlayerCharacter localPlayer, GameTime gameTime)
        {
            // This runs every frame, so it overrides any walkSpeed set elsewhere before the
            // controls read it.
            localPlayer.walkSpeed = 0.15f;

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
