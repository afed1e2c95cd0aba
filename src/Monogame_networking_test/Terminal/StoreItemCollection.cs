/*
 * Holds the store's item list and the shared arrow texture; loadContent loads the arrow and the
 * picture of each item present at that moment, so pictures of items added later are not loaded by
 * it.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using static Monogame_networking_test.Framework.GameFramework;
using System.Collections.Generic;

namespace Monogame_networking_test.Terminal {
    public class StoreItemCollection {
        string arrowName = "storeArrow";
        public List<StoreItem> items = new List<StoreItem>();
        //unserializable - need to load content here
        public Texture2D arrow;

        public void loadContent(ContentManager content) {
            foreach(StoreItem item in items) {
                item.loadContent(content);
            }
            arrow = content.Load<Texture2D>(arrowName);
        }
    }
}
