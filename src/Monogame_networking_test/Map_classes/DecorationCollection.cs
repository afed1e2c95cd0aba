/*
 * Keeps the map's short one-off or looping animations, all cut from one shared tile sheet.
 * loadContent must run before add, since add hands the loaded sheet to each new animation and
 * plays the explosion sound. update advances or removes animations each frame. draw renders only
 * those on the requested layer, so a caller draws below-player and above-player effects in
 * separate passes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Monogame_networking_test.Sprite_classes;
using System.Xml.Serialization;



namespace Monogame_networking_test.Map_classes
{
    public class DecorationCollection
    {
        public List<DecorativeAnim> anims = new List<DecorativeAnim>();

        /// <summary>
        /// These names and sizes go unchanged to every animation add creates; tileSheetWidth and
        /// tileSheetHeight count tiles, tileWidth and tileHeight are pixels.
        /// </summary>
        public string tileSheetName = "decorative-1.011";
        [XmlIgnore]
        public Texture2D tileSheet;


        public int tileSheetWidth = 16;
        public int tileSheetHeight = 12;
        public int tileWidth = 64;
        public int tileHeight = 64;

        public string sndExplosionName;
        [XmlIgnore]
        public SoundEffect sndExplosion;
        

        public void loadContent(ContentManager Content)
        {
            tileSheet = Content.Load<Texture2D>(tileSheetName);
            sndExplosion = Content.Load<SoundEffect>(sndExplosionName);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries not yet visited. Only an animation in
        /// the yes state whose position has reached endFrame is removed; looping and no animations
        /// stay. The end check runs before the advance, so one that reaches its end frame is
        /// removed on the following update.
        /// </summary>
        public void update()
        {
            //remove all anims that have played and stopped
            for (int i = anims.Count-1; i >= 0; i--)
            {
                //bool play or not: keep on playing if position not at end frame
                if ((anims[i].definition.currentAnimPosition >= anims[i].definition.endFrame) && (anims[i].playing == Sprite.AnimState.yes))
                {
                    anims.RemoveAt(i);
                }
                else
                {
                    //updating time-based movement here so they're updated independently of camera position 
                    anims[i].update(1.0f);
                }
            }
        }

        public void draw(SpriteBatch spriteBatch, MapCamera camera, Map2D map, DecorativeAnim.decorationDrawOrder drawOrder)
        {
            foreach (var a in anims)
            {
                if (a.drawOrder == drawOrder)
                {
                    a.draw(spriteBatch, camera, map);
                }
            }
        }


        public void add(Vector2 location, int startFrame, int endFrame, double animSpeed,  Sprite.AnimState playing)
        {
            add(location, startFrame, endFrame, animSpeed, playing, DecorativeAnim.decorationDrawOrder.AbovePlayer);
        }
        public void add(Vector2 location, int startFrame, int endFrame, double animSpeed, Sprite.AnimState playing, DecorativeAnim.decorationDrawOrder drawOrder)
        {
            DecorativeAnim anim = new DecorativeAnim( tileSheet,  tileSheetWidth,  tileSheetHeight,  tileWidth,  tileHeight);
            anim.playing = playing;
            anim.definition = new AnimDefinition(startFrame, endFrame, animSpeed);
            anim.sprite.location = location;
            anim.drawOrder = drawOrder;
            anims.Add(anim);

            // Every added animation plays the explosion sound, whatever its frames.
            sndExplosion.Play();
        }
    }

}
