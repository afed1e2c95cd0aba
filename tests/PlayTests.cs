/*
 * Plays the TEST2 level through Game1, using the startLevel and play helpers from GameTests, and
 * reads private state with field. Each test places the player at a cell centre, holds keys for a
 * number of frames, and then checks the player, the map items, the doors and the game mode. The
 * map is indexed as rows[y].items[x], matching cellCentre(x, y). The Game collection keeps these
 * tests from running in parallel with others in that collection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Sprite_classes;
using Xunit;
using static Monogame_networking_test.Tests.GameTests;

namespace Monogame_networking_test.Tests
{
    /// <summary>
    /// A level of TEST2 started as Start game does, played through GameControl.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        /// <summary>
        /// Cells are 64 pixels square, so cellCentre(8, 7) is (544, 480).
        /// </summary>
        static Vector2 cellCentre(int x, int y) => new Vector2(x * 64 + 32, y * 64 + 32);

        [Fact]
        public void StartPlacesPlayerFromTemplateWithItsLife()
        {
            Game1 game = startLevel();
            {
                PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
                Assert.Equal(GameFramework.mode.game, field<GameFramework>(game, "frameWork").gameMode);
                Assert.Equal(game.level.playerTemplate.sprite.location, player.sprite.location);
                // The player is built from the level's template and starts with 10 life.
                Assert.Equal(10, player.startLife);
                Assert.Single(game.badGuys.badGuys);

                // each start begins afresh
                player.backPack.credits = 500;
                // Setting the mode back to levelBriefing and running one frame starts the level
                // again, and the test expects the credits back at 0 and the single bad guy not to
                // be added a second time.
                field<GameFramework>(game, "frameWork").gameMode = GameFramework.mode.levelBriefing;
                game.RunOneFrame();
                Assert.Equal(0, field<PlayerCharacter>(game, "localPlayer").backPack.credits);
                Assert.Single(game.badGuys.badGuys);
            }
        }

        [Fact]
        public void KeyboardMovesPlayerShiftRunsAndWallsStopIt()
        {
            Game1 game = startLevel();
            {
                PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
                play(game, 10, Keys.Right);
                float walked = player.sprite.location.X - game.level.playerTemplate.sprite.location.X;
                // Ten frames holding Right should cover between 10 and 60 pixels, and holding
                // LeftShift for the same ten frames should cover more than twice that.
                Assert.InRange(walked, 10, 60);
                float start = player.sprite.location.X;
                play(game, 10, Keys.Right, Keys.LeftShift);
                Assert.True(player.sprite.location.X - start > 2 * walked);

                player.sprite.location = cellCentre(8, 7);
                // Holding Down for 120 frames with shift from (544, 480) stays above y 576, so
                // something in row 9 stops the player.
                play(game, 120, Keys.Down, Keys.LeftShift);
                Assert.True(player.sprite.location.Y < 9 * 64);
                play(game, 200, Keys.Left);
                // Walking left stops the player 16 to 18 pixels to the right of x 64, which is the
                // right edge of column 0.
                Assert.InRange(player.sprite.location.X, 64 + 16, 64 + 18);
            }
        }

        [Fact]
        public void MouseUpWalksAlongHeadingAndDownWalksBack()
        {
            Game1 game = startLevel();
            {
                // With mouse control, Up and Down move along the sprite's orientation instead of
                // along the screen axes.
                field<GameFramework>(game, "frameWork").controlType = GameFramework.controlTypes.mouse;
                PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
                player.sprite.location = cellCentre(10, 6);
                Vector2 start = player.sprite.location;
                play(game, 10, Keys.Up);
                Vector2 heading = new Vector2((float)Math.Cos(player.sprite.orientation), (float)Math.Sin(player.sprite.orientation));
                Vector2 walked = player.sprite.location - start;
                Assert.True(walked.Length() > 10);
                // A dot product above 0.99 times the length means the walk stayed within about 8
                // degrees of the heading, since acos 0.99 is about 8.1 degrees.
                Assert.True(Vector2.Dot(walked, heading) > 0.99f * walked.Length());

                start = player.sprite.location;
                play(game, 10, Keys.Down);
                walked = player.sprite.location - start;
                Assert.True(Vector2.Dot(walked, heading) < -0.99f * walked.Length());

                // released, the player comes to a stop
                play(game, 2);
                start = player.sprite.location;
                play(game, 5);
                Assert.Equal(start, player.sprite.location);
            }
        }

        [Fact]
        public void DoorOpensWhenWalkedIntoAndLetsThePlayerThrough()
        {
            Game1 game = startLevel();
            {
                PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
                // The door sits at column 6, row 9, directly below the player's start cell at (6,
                // 8).
                MapDoor door = game.level.map.rows[9].items[6].item.door;
                player.sprite.location = cellCentre(6, 8);
                play(game, 10, Keys.Down);
                Assert.Equal(MapDoor.doorState.opening, door.state);
                play(game, 100, Keys.Down);
                // y 640 is the top of row 10, so the player has gone past the door's row.
                Assert.True(player.sprite.location.Y > 10 * 64);
            }
        }

        [Fact]
        public void LockedDoorNeedsAKeyOfItsColour()
        {
            Game1 game = startLevel();
            {
                PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
                MapDoor door = game.level.map.rows[9].items[16].item.door;
                player.sprite.location = cellCentre(16, 8);
                play(game, 30, Keys.Down);
                // With no key, the door stays locked and the player is held above y 576, the top
                // of the door's row.
                Assert.Equal(MapDoor.doorState.locked, door.state);
                Assert.True(player.sprite.location.Y < 9 * 64);

                player.backPack.keysRed = 1;
                play(game, 2, Keys.Down);
                // One press with a red key uses up that key and starts the door opening.
                Assert.Equal(0, player.backPack.keysRed);
                Assert.Equal(MapDoor.doorState.opening, door.state);
            }
        }

        [Fact]
        public void PickupsGoIntoTheBackpackAndOffTheMap()
        {
            Game1 game = startLevel();
            {
                PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
                player.sprite.location = cellCentre(7, 3);
                play(game, 30, Keys.Right);
                // Walking right from (7, 3) picks up the item in cell (8, 3), which adds 100
                // credits.
                Assert.Equal(100, player.backPack.credits);
                Assert.False(game.level.map.rows[3].items[8].hasItem);

                // at full life the health stays on the map
                player.sprite.location = cellCentre(3, 3);
                play(game, 30, Keys.Right);
                // The health item at (4, 3) is left in place while life is full, and taken once
                // life is below it, bringing life back to 10.
                Assert.True(game.level.map.rows[3].items[4].hasItem);

                player.life = 5;
                player.sprite.location = cellCentre(3, 3);
                play(game, 30, Keys.Right);
                Assert.Equal(10, player.life);
                Assert.False(game.level.map.rows[3].items[4].hasItem);

                // with no pickup sound the armour is still taken once and leaves the map
                player.sndPickupItem = null;
                player.backPack.armourLevel = 0;
                player.sprite.location = cellCentre(5, 3);
                play(game, 30, Keys.Right);
                Assert.Equal(10, player.backPack.armourLevel);
                Assert.False(game.level.map.rows[3].items[6].hasItem);

                int clips = player.gun.clipsLevel;
                player.sprite.location = cellCentre(11, 3);
                play(game, 30, Keys.Right);
                // The item at (12, 3) adds one clip to the gun.
                Assert.Equal(clips + 1, player.gun.clipsLevel);
                Assert.False(game.level.map.rows[3].items[12].hasItem);
            }
        }

        [Fact]
        public void SwitchesToggleTheirDoorAndEndTheLevel()
        {
            Game1 game = startLevel();
            {
                PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
                GameFramework frameWork = field<GameFramework>(game, "frameWork");
                player.sprite.location = cellCentre(9, 6);
                // Standing on the switch at (9, 6) for a frame without LeftControl leaves its door
                // at (6, 9) closed, and one frame with LeftControl starts it opening.
                play(game, 1);
                Assert.Equal(MapDoor.doorState.closed, game.level.map.rows[9].items[6].item.door.state);
                play(game, 1, Keys.LeftControl);
                Assert.Equal(MapDoor.doorState.opening, game.level.map.rows[9].items[6].item.door.state);

                // Reaching cell (20, 15) ends the level as soon as the player arrives.
                player.sprite.location = cellCentre(20, 15);
                play(game, 1);
                Assert.Equal(GameFramework.mode.levelFinished, frameWork.gameMode);
            }
        }

        [Fact]
        public void TerminalSellsForCreditsAndRefusesWhenShort()
        {
            Game1 game = startLevel();
            {
                PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
                GameFramework frameWork = field<GameFramework>(game, "frameWork");
                player.sprite.location = cellCentre(3, 6);
                // LeftControl at (3, 6) opens the terminal, after which the tests call the
                // terminal's own update directly instead of running game frames.
                play(game, 1, Keys.LeftControl);
                Assert.Equal(GameFramework.mode.inGameTerminal, frameWork.gameMode);

                // Each step is one update call, and every key press is followed by an empty state,
                // so each key is released before the next one.
                Keys[][] buyGun = { new[] { Keys.Enter }, new Keys[0], new[] { Keys.Up }, new Keys[0], new[] { Keys.Enter }, new Keys[0] };
                void terminal(Keys[][] steps)
                {
                    foreach (Keys[] keys in steps)
                    {
                        game.level.terminal.update(new KeyboardState(keys), ref frameWork.gameMode, game.level, player);
                    }
                }
                terminal(buyGun);
                // The player starts this level with no credits, so the gun purchase is refused.
                Assert.Empty(player.backPack.guns);

                player.backPack.credits = 60;
                // The cursor is still on the gun, so a single Enter buys it: 60 credits less 50
                // leaves the 10 checked below.
                terminal(new[] { new[] { Keys.Enter } });
                Assert.Single(player.backPack.guns);
                Assert.True(player.hasGun);
                Assert.Equal(10, player.backPack.credits);

                // supplies: bullets for 5 credits when the clip is not full, then Exit to the game
                player.gun.ammoLevel = 0;
                // This sequence goes to the supplies menu, buys bullets, and then moves right
                // three times to Exit, back to the game.
                Keys[][] buyBullets = { new Keys[0], new[] { Keys.Down }, new Keys[0], new[] { Keys.Enter }, new Keys[0],
                    new[] { Keys.Down }, new Keys[0], new[] { Keys.Enter }, new Keys[0], new[] { Keys.Right }, new Keys[0], new[] { Keys.Right }, new Keys[0], new[] { Keys.Right }, new Keys[0],
                    new[] { Keys.Up }, new Keys[0], new[] { Keys.Enter }, new Keys[0] };
                terminal(buyBullets);
                Assert.Equal(5, player.gun.ammoLevel);
                // The bullets cost 5 credits, taking the player's 10 credits down to 5 and the
                // ammo from 0 to 5.
                Assert.Equal(5, player.backPack.credits);
            }
        }
    }
}
