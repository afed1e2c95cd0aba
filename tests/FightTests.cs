using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Sprite_classes;
using Xunit;
using static Monogame_networking_test.Tests.GameTests;

namespace Monogame_networking_test.Tests
{
    /// <summary>
    /// Enemies, shooting and game over on TEST2, whose bad guy walks between two waypoints and
    /// hurts on contact.
    /// </summary>
    [Collection("Game")]
    public class FightTests
    {
        static PlayerCharacter armed(Game1 game)
        {
            PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
            player.backPack.guns.Add(new Gun(game.level.gunDefinitions.guns[0]));
            player.gun = player.backPack.guns[0];
            player.hasGun = true;
            return player;
        }

        [Fact]
        public void BadGuyFollowsItsWaypoints()
        {
            Game1 game = startLevel();
            BadGuyCharacter badGuy = game.badGuys.badGuys[0];
            Vector2 start = badGuy.sprite.location;
            play(game, 100);
            Assert.Equal(start.X + 100, badGuy.sprite.location.X, 1);
            Assert.Equal(start.Y, badGuy.sprite.location.Y, 1);
            play(game, 300);
            Assert.Equal(0, badGuy.headingTo);
        }

        [Fact]
        public void BulletsHurtThenKillABadGuyWhichIsRemovedAfterDying()
        {
            Game1 game = startLevel();
            PlayerCharacter player = armed(game);
            BadGuyCharacter badGuy = game.badGuys.badGuys[0];
            player.sprite.location = new Vector2(badGuy.sprite.location.X - 150, badGuy.sprite.location.Y);
            player.sprite.orientation = 0;

            play(game, 1, Keys.LeftControl);
            Assert.Equal(9, player.gun.ammoLevel);
            play(game, 15);
            Assert.Equal(1, badGuy.life);
            Assert.Equal(badGuy.woundedAnim.startFrame, (int)badGuy.currentAnim.currentAnimPosition);

            play(game, 1, Keys.LeftControl);
            play(game, 15);
            Assert.True(badGuy.life <= 0);
            Assert.Contains(badGuy, game.badGuys.badGuys);
            play(game, 30);
            Assert.Empty(game.badGuys.badGuys);
        }

        [Fact]
        public void ContactHurtsArmourThenHealthWithImmunityBetweenHitsUntilGameOver()
        {
            Game1 game = startLevel();
            PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
            BadGuyCharacter badGuy = game.badGuys.badGuys[0];
            void touch(int frames)
            {
                for (int i = 0; i < frames; i++)
                {
                    player.sprite.location = badGuy.sprite.location;
                    play(game, 1);
                }
            }
            touch(1);
            Assert.Equal(4, player.backPack.armourLevel);
            touch(20);
            Assert.Equal(4, player.backPack.armourLevel);
            touch(15);
            Assert.Equal(3, player.backPack.armourLevel);

            player.backPack.armourLevel = 0;
            player.life = 1.5f;
            touch(40);
            Assert.Equal(0.5f, player.life);
            Assert.Equal(GameFramework.mode.game, field<GameFramework>(game, "frameWork").gameMode);
            touch(40);
            Assert.Equal(GameFramework.mode.gameOver, field<GameFramework>(game, "frameWork").gameMode);
        }

        [Fact]
        public void EmptyClipReloadsFromTheClips()
        {
            Game1 game = startLevel();
            PlayerCharacter player = armed(game);
            player.gun.ammoLevel = 0;
            player.gun.clipsLevel = 1;
            play(game, 1, Keys.LeftControl);
            play(game, 150);
            Assert.Equal(0, player.gun.ammoLevel);
            play(game, 50);
            Assert.Equal(player.gun.clipSize, player.gun.ammoLevel);
            Assert.Equal(0, player.gun.clipsLevel);
        }
    }
}
