/*
 * Holds the map item definitions and the layout of their shared tile set. Level.loadContent calls
 * loadContent and then hands this collection to the map through assignItemTileSet, so itemTileSet
 * must already be loaded by then.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace Monogame_networking_test.Map_classes
{
    public class ItemCollection
    {
       
        public List<MapItem> itemDefinitions = new List<MapItem>();

        //used for file save
        public int itemTileSetWidth = 10;
        public int itemTileSetHeight = 10;
        public int itemTileWidth = 64;
        public int itemTileHeight = 64;
        public string itemTileSetName = "mapItems-1.043";

        /// <summary>
        /// Excluded from XML and rebuilt from itemTileSetName, so it is null until loadContent
        /// runs.
        /// </summary>
        [XmlIgnore]
        public Texture2D itemTileSet;

        /// <summary>
        /// Loads the shared tile set and each definition's store info.
        /// </summary>
        public void loadContent(ContentManager content)
        {
            itemTileSet = content.Load<Texture2D>(itemTileSetName);
            foreach (MapItem item in itemDefinitions)
            {
                // Every definition needs a non-null storeInfo, or this loop throws.
                item.storeInfo.loadContent(content);
            }
        }

      
        public ItemCollection()
        {

        }
    }
}
