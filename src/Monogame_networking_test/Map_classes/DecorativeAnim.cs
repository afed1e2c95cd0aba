/*
 * Wraps a Sprite set up as a grid of equal tiles together with an animation definition. draw shows
 * the tile whose index is the definition's current position truncated to an int, and update steps
 * that position, looping only in the looping state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Monogame_networking_test.Sprite_classes;


namespace Monogame_networking_test.Map_classes
{
    public class DecorativeAnim
    {
        public Sprite sprite;
        public AnimDefinition definition = new AnimDefinition();
        public Sprite.AnimState playing = Sprite.AnimState.no;

        public enum decorationDrawOrder {belowPlayer, AbovePlayer };
        public decorationDrawOrder drawOrder = decorationDrawOrder.AbovePlayer;
        /// <summary>
        /// Leaves sprite null, so one must be assigned before draw.
        /// </summary>
        public DecorativeAnim()
        {

        }
        /// <summary>
        /// With tileSheetWidth 16 and 64x64 tiles, position 18.6 draws tile 18: row 18/16 = 1,
        /// column 2, giving source rectangle (128, 64, 64, 64).
        /// </summary>
        public DecorativeAnim(Texture2D tileSheet, int tileSheetWidth, int tileSheetHeight, int tileWidth, int tileHeight)
        {
            sprite = new Sprite();
            sprite.setSpriteSheet(tileSheet);
            sprite.spriteSheetWidth = tileSheetWidth;
            sprite.spriteSheetHeight = tileSheetHeight;
            sprite.spriteWidth = tileWidth;
            sprite.spriteHeight = tileHeight;
        }
        public void update(double speedModifier)
        {
            definition.animate(speedModifier, playing == Sprite.AnimState.looping);
        }
        public void draw(SpriteBatch spriteBatch, MapCamera camera, Map2D map)
        {
            sprite.drawSprite(spriteBatch, camera, map, (int)definition.currentAnimPosition);
        }


    }
}
