/*
 * Tests for enemies, shooting and game over. Each test starts TEST2 afresh on the shared game,
 * then advances it with GameTests.play in 16 ms frames, sometimes with Keys.LeftControl held,
 * which fires the gun. State is then read straight from the player, the first bad guy and the gun.
 * armed equips the player with the level's first gun definition. One test calls
 * CollisionDetections.bulletCollision directly, to check a single pass with two bullets placed by
 * hand.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Sprite_classes;
using The_Mining_Colony_21.Sprite_classes;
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
            // A new Gun is built from guns[0] for each call, so settings changed on player.gun do
            // not affect the level's definitions. Firing also needs hasGun to be set.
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
            // The precision argument compares to one decimal place: 100 frames move the bad guy
            // 100 pixels along X, one pixel per frame, toward its second waypoint.
            Assert.Equal(start.X + 100, badGuy.sprite.location.X, 1);
            Assert.Equal(start.Y, badGuy.sprite.location.Y, 1);
            play(game, 300);
            // After 400 frames in total, the bad guy has turned back toward waypoint 0.
            Assert.Equal(0, badGuy.headingTo);
        }

        [Fact]
        public void BulletsHurtThenKillABadGuyWhichIsRemovedAfterDying()
        {
            Game1 game = startLevel();
            PlayerCharacter player = armed(game);
            BadGuyCharacter badGuy = game.badGuys.badGuys[0];
            // The player stands 150 pixels to the left of the bad guy, and orientation 0 aims the
            // shot along +X at it.
            player.sprite.location = new Vector2(badGuy.sprite.location.X - 150, badGuy.sprite.location.Y);
            player.sprite.orientation = 0;

            play(game, 1, Keys.LeftControl);
            // One frame with LeftControl held fires exactly one round.
            Assert.Equal(9, player.gun.ammoLevel);
            play(game, 15);
            Assert.Equal(1, badGuy.life);
            // The animation position is checked as a whole number, because the wounded animation
            // starts at a whole frame.
            Assert.Equal(badGuy.woundedAnim.startFrame, (int)badGuy.currentAnim.currentAnimPosition);

            play(game, 1, Keys.LeftControl);
            play(game, 15);
            Assert.True(badGuy.life <= 0);
            // A dead bad guy stays in the list while it is dying.
            Assert.Contains(badGuy, game.badGuys.badGuys);
            // a dying bad guy is not killed again
            Assert.False(badGuy.doHurt(new GameTime(), 1, game.level, player, field<MapCamera>(game, "camera")));
            play(game, 30);
            // Thirty frames later, the dying bad guy has been removed.
            Assert.Empty(game.badGuys.badGuys);
        }

        [Fact]
        public void ContactHurtsArmourThenHealthWithImmunityBetweenHitsUntilGameOver()
        {
            Game1 game = startLevel();
            PlayerCharacter player = field<PlayerCharacter>(game, "localPlayer");
            BadGuyCharacter badGuy = game.badGuys.badGuys[0];
            // The player is moved onto the bad guy before every frame, so the contact lasts even
            // while the bad guy walks.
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
            // Twenty more frames of contact cost nothing, because the player is still immune after
            // the first hit.
            Assert.Equal(4, player.backPack.armourLevel);
            touch(15);
            // By 36 frames the immunity has ended, and a second hit takes one more armour point.
            Assert.Equal(3, player.backPack.armourLevel);

            player.backPack.armourLevel = 0;
            player.life = 1.5f;
            touch(40);
            // With no armour, each hit takes one unit of health: 1.5 drops to 0.5 within 40
            // frames, and the game goes on.
            Assert.Equal(0.5f, player.life);
            Assert.Equal(GameFramework.mode.game, field<GameFramework>(game, "frameWork").gameMode);
            touch(40);
            // The next hit takes health to -0.5, which switches the mode to gameOver.
            Assert.Equal(GameFramework.mode.gameOver, field<GameFramework>(game, "frameWork").gameMode);
        }

        [Fact]
        public void AFriendlyFireHitOnThePlayerLeavesTheOtherBulletsChecked()
        {
            Game1 game = startLevel();
            PlayerCharacter player = armed(game);
            player.gun.friendlyFire = true;
            BadGuyCharacter badGuy = game.badGuys.badGuys[0];
            player.sprite.location = badGuy.sprite.location + new Vector2(0, 200);
            player.gun.fire(new GameTime(TimeSpan.FromSeconds(1), TimeSpan.Zero), player);
            // Two shots fired at 1 s and 2 s of game time give bullets[0] and bullets[1].
            player.gun.fire(new GameTime(TimeSpan.FromSeconds(2), TimeSpan.Zero), player);
            player.gun.bullets[0].sprite.location = badGuy.sprite.location;
            player.gun.bullets[1].sprite.location = player.sprite.location;

            GameFramework.mode mode = GameFramework.mode.game;
            field<CollisionDetections>(game, "collision").bulletCollision(field<Stopwatch>(game, "stopWatch"), new GameTime(TimeSpan.FromSeconds(2), TimeSpan.Zero),
                game.badGuys, player, field<MapCamera>(game, "camera"), game.level, ref mode);
            // bullets[1] sits on the player and bullets[0] on the bad guy. One call has to
            // register both: the friendly-fire hit and the damage to the bad guy.
            Assert.True(player.gun.bullets[1].hitTarget);
            Assert.True(badGuy.life < badGuy.startLife);
        }

        [Fact]
        public void PixelCollisionFollowsTheDrawnSprites()
        {
            Game1 game = startLevel();
            Sprite player = field<PlayerCharacter>(game, "localPlayer").sprite;
            Sprite badGuy = game.badGuys.badGuys[0].sprite;
            player.location = new Vector2(640, 640);
            player.orientation = badGuy.orientation = 0;

            // turned a quarter by its base heading, the player lies across the bad guy's left edge
            player.baseHeadingDirection = MathHelper.PiOver2;
            badGuy.location = player.location + new Vector2(40, 0);
            Assert.True(player.collisionWith(0, badGuy, 0));

            // a small sprite overlapping the right edge of a larger one
            player.baseHeadingDirection = 0;
            Sprite bullet = game.level.gunDefinitions.guns[0].bulletParameters.sprite;
            // The bullet sprite from the definition sits 17 pixels right of the player's centre,
            // across the larger sprite's right edge.
            bullet.location = player.location + new Vector2(17, 0);
            Assert.True(player.collisionWith(0, bullet, 0));
        }

        [Fact]
        public void FiredBulletSlowsToItsMinimumSpeed()
        {
            Game1 game = startLevel();
            PlayerCharacter player = armed(game);
            player.gun.bulletParameters.acceleration = -0.5f;
            player.gun.bulletParameters.minSpeed = 1;
            player.sprite.location = new Vector2(10 * 64 + 32, 6 * 64 + 32);
            player.sprite.orientation = 0;
            play(game, 1, Keys.LeftControl);
            play(game, 25);
            // With acceleration -0.5 per frame, 25 frames are enough to slow the bullet to
            // minSpeed, where it then stays.
            Assert.Equal(1, player.gun.bullets[0].speed);
        }

        [Fact]
        public void EmptyClipReloadsFromTheClips()
        {
            Game1 game = startLevel();
            PlayerCharacter player = armed(game);
            player.gun.ammoLevel = 0;
            player.gun.clipsLevel = 1;
            // Firing with an empty clip starts a reload. Ammo is still 0 after 150 more frames and
            // full after 200, which uses up the one spare clip.
            play(game, 1, Keys.LeftControl);
            play(game, 150);
            Assert.Equal(0, player.gun.ammoLevel);
            play(game, 50);
            Assert.Equal(player.gun.clipSize, player.gun.ammoLevel);
            Assert.Equal(0, player.gun.clipsLevel);
        }
    }
}
