/*
 * Holds a level's gun definitions plus the layout of one gun tile set. loadContent loads that set
 * by name, then each gun's own content and store info. Level.initGame copies guns[0] as the
 * player's gun.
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
    public class GunCollection
    {
        public List<Gun> guns = new List<Gun>();


        //used for file save
        public int tileSetWidth = 10;
        public int tileSetHeight = 10;
        public int tileWidth = 64;
        public int tileHeight = 64;
        public string tileSetName = "gunTiles";

        /// <summary>
        /// Only tileSetName is written to XML, so this texture stays null until loadContent runs.
        /// </summary>
        [XmlIgnore]
        public Texture2D tileSet;
        /// <summary>
        /// Each gun gets a null second argument when its content loads.
        /// </summary>
        public void loadContent(ContentManager content)
        {
            tileSet = content.Load<Texture2D>(tileSetName);
            foreach (var gun in guns)
            {
                
                gun.loadContent(content, null);
                gun.storeInfo.loadContent(content);
            }
        }


        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild this collection from a
        /// file.
        /// </summary>
        public GunCollection()
        {

        }
    }
}
