using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace Monogame_networking_test.Terminal {
    /// <summary>
    /// Shop entry shared by guns and supplies; typeIndex is the item's position in its definition
    /// list.
    /// </summary>
    public class StoreItem {
        public enum ItemTypes { gun, supply }
        public int price;

        /// <summary>
        /// Textures cannot be serialized, so picture is rebuilt from pictureName by loadContent.
        /// </summary>
        [XmlIgnore]
        public Texture2D picture;

        //For this to work when loading from a xml-file
        //you must mannualy call the load-function for
        //this class and its parent class StoreItemCollection
        //as this object is likely mannualy created
        //and not deserialized
        public string pictureName;
        public string name = "";
        public string description = "";
        public ItemTypes itemType;
        public int typeIndex;
        public bool canBuy = true;
        
        public StoreItem() {
        
        }
        /// <summary>
        /// Copies every field, including the loaded picture reference.
        /// </summary>
        public StoreItem(StoreItem template) {
            price = template.price;
            picture = template.picture;
            pictureName = template.pictureName;
            name = template.name;
            description = template.description;
            itemType = template.itemType;
            typeIndex = template.typeIndex;
            canBuy = template.canBuy;
        }
        public void loadContent(ContentManager content) {
            picture = content.Load<Texture2D>(pictureName);
        }
    }
}
