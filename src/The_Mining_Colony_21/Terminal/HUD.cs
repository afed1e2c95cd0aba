/*
 * Draws the in-game heads-up display for one player, plus the game-over and level-finished
 * banners. loadContent must run first, because every draw method uses the textures and font it
 * loads. draw lays everything out from the horizontal centre of camera.drawArea: a top panel,
 * ammunition and clips when the player has a gun, key and credit counts, and health and armour
 * bars scaled against startLife.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Monogame_networking_test;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Terminal;
using Monogame_networking_test.Main_menu;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Sprite_classes;

namespace The_Mining_Colony_21.Terminal
{
    public class HUD
    {
        Texture2D topBKG;
        Texture2D bullet;
        Texture2D clip;
        SpriteFont spriteFont;
        Texture2D healthBar;
        Texture2D healthGreen;
        Texture2D healthRed;
        Texture2D armourBar;
        Texture2D armourBlue;
        public void loadContent(ContentManager content)
        {
            topBKG = content.Load<Texture2D>("gfx/top_HUD_bkg600x86");
            bullet = content.Load<Texture2D>("gfx/bullet");
            clip = content.Load<Texture2D>("gfx/clip");
            healthBar = content.Load<Texture2D>("gfx/healthBar");
            healthGreen = content.Load<Texture2D>("gfx/healthGreen");
            healthRed = content.Load<Texture2D>("gfx/healthRed");
            // The armour frame reuses the health frame texture; only the fill differs.
            armourBar = content.Load<Texture2D>("gfx/healthBar");
            armourBlue = content.Load<Texture2D>("gfx/healthBlue");

            spriteFont = content.Load<SpriteFont>("fonts/SpriteFont1");
        }

        /// <summary>
        /// All positions are offsets from centerX, so the HUD stays centred for any view width; the
        /// top panel is centred using its own width.
        /// </summary>
        public void draw(SpriteBatch spriteBatch, MapCamera camera, PlayerCharacter player1, double FPS, bool showFPS)
        {
            int centerX = (camera.drawArea.Width / 2);
            spriteBatch.Draw(topBKG, new Rectangle(
                (camera.drawArea.Width - topBKG.Width) / 2,
                0,
                topBKG.Width,
                topBKG.Height),
                Color.White);

            spriteBatch.DrawString(spriteFont, "P1", new Vector2((centerX - 275), 21), Color.Wheat);

            if (player1.hasGun == true)
            {
                // Guns with clips larger than 15 show a "Fuel" figure, ammoLevel divided by
                // clipSize, instead of one icon per round.
                if (player1.gun.clipSize > 15)
                {
                    spriteBatch.DrawString(spriteFont, "Fuel " + (player1.gun.ammoLevel / player1.gun.clipSize).ToString(), new Vector2(centerX - 250, 5), Color.Wheat);
                }
                else
                {
                    // Draws one bullet icon per remaining round, 8 pixels apart; with ammoLevel 0
                    // none are drawn.
                    for (int ammo = 0; ammo <= player1.gun.ammoLevel - 1; ammo++)
                    {
                        spriteBatch.Draw(bullet, new Vector2(centerX - 250 + (ammo * 8), 5), Color.White);
                    }
                }
                // Spare clips are drawn edge to edge, spaced by the clip texture's width.
                for (int clips = 0; clips <= player1.gun.clipsLevel - 1; clips++)
                {
                    spriteBatch.Draw(clip, new Vector2(centerX - 240 + (clips * clip.Width), 40), Color.White);
                }
            }

            spriteBatch.DrawString(spriteFont, "Keys ", new Vector2(centerX - 80, 10), Color.Wheat);
            // Yellow, blue and red key counts are printed 20 pixels apart, each in its matching
            // colour.
            spriteBatch.DrawString(spriteFont, player1.backPack.keysYellow.ToString(), new Vector2(centerX - 30, 10), Color.Yellow);
            spriteBatch.DrawString(spriteFont, player1.backPack.keysBlue.ToString(), new Vector2(centerX - 10, 10), Color.Blue);
            spriteBatch.DrawString(spriteFont, player1.backPack.keysRed.ToString(), new Vector2(centerX + 10, 10), Color.Red);
            spriteBatch.DrawString(spriteFont, "Credits " + player1.backPack.credits.ToString(), new Vector2(centerX - 80, 40), Color.Wheat);

            Vector2 healthPos = new Vector2(centerX + 90, 6);
            spriteBatch.Draw(healthBar, healthPos, Color.White);
            // The fill is inset 23 by 9 pixels inside the frame and is 22 pixels tall.
            healthPos = healthPos + new Vector2(23, 9);
            // The fill width is the texture width scaled by life over startLife. For example, a
            // 200-pixel texture with startLife 100 and life 50 gives 100 pixels.
            Rectangle healthProgress = new Rectangle((int)healthPos.X, (int)healthPos.Y,(int)(healthGreen.Width / player1.startLife * player1.life) , 22);
            // The fill switches to the red texture once the ratio life / startLife is no longer
            // above 0.2.
            if (player1.life / player1.startLife > 0.2)
            {
                spriteBatch.Draw(healthGreen, healthProgress, Color.White);
            }
            else
            {
                spriteBatch.Draw(healthRed, healthProgress, Color.White);
            }

            // Armour progress bar
            if (player1.backPack.armourLevel > 0)
            {
                Vector2 armourPos = new Vector2(centerX + 90, 40);
                spriteBatch.Draw(armourBar, armourPos, Color.White);
                armourPos = armourPos + new Vector2(23, 9);
                // Armour is also divided by startLife, so the armour and health bars share one
                // pixel scale.
                Rectangle armourProgress = new Rectangle((int)armourPos.X, (int)armourPos.Y, (int)(armourBlue.Width / player1.startLife * player1.backPack.armourLevel), 22);
                spriteBatch.Draw(armourBlue, armourProgress, Color.White);
            }

        }


        /// <summary>
        /// Stretches the red health fill into a 200 by 50 panel, placed from the centre of
        /// backBufferSize rather than from the camera.
        /// </summary>
        public void drawGameOver(SpriteBatch spriteBatch, Point backBufferSize)
        {
            spriteBatch.Draw(healthRed, new Rectangle((int)(backBufferSize.X * 0.5) - 120, (int)(backBufferSize.Y * 0.5) - 50 , 200, 50), Color.White);
            spriteBatch.DrawString(spriteFont, "Game Over", new Vector2((int)(backBufferSize.X * 0.5) - 75, (int)(backBufferSize.Y * 0.5) - 40), Color.Wheat);
        }

        /// <summary>
        /// Uses the same panel layout with the green fill, and draws two lines of text.
        /// </summary>
        public void drawLevelFinished(SpriteBatch spriteBatch, Point backBufferSize)
        {
            spriteBatch.Draw(healthGreen, new Rectangle((int)(backBufferSize.X * 0.5) - 120, (int)(backBufferSize.Y * 0.5) - 50, 200, 50), Color.White);
            spriteBatch.DrawString(spriteFont, "Level finished!", new Vector2((int)(backBufferSize.X * 0.5) - 100, (int)(backBufferSize.Y * 0.5) - 50), Color.Wheat);
            spriteBatch.DrawString(spriteFont, "Well done.", new Vector2((int)(backBufferSize.X * 0.5) - 75, (int)(backBufferSize.Y * 0.5) - 35), Color.Wheat);
        }
    }
}
