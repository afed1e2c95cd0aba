/*
 * Holds a tile map as a list of rows of cells and updates and renders it through a MapCamera.
 * loadContent must run before drawing, since it loads the tile set, the font and the two door
 * sounds that door items receive on update. assignItemTileSet supplies the item sheet that doors
 * and items are drawn from. Each frame, update lets the items in the camera's window of cells act,
 * and draw paints a window of cells tile by tile, overlaying doors, items and, in edit mode, text
 * labels. drawFloorMap paints the whole map as a small overview with a player marker.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Sprite_classes;

namespace Monogame_networking_test.Map_classes
{
    public class Map2D
    {

        /// <summary>
        /// Excluded from XML serialization; loadContent loads it again from tileSetName.
        /// </summary>
        [XmlIgnore]
        public Texture2D tileSet;
        public int tileSetWidth = 10; // width of tileset in tiles on this map
        public int tileSetHeight = 10;// height of tileset in tiles on this map
        public int tileWidth = 64; // width of one tile on this map in pixels
        public int tileHeight = 64; // height of one tile on this map in pixels
        public string tileSetName = "gfx/space-blks-1.043";

        /// <summary>
        /// The outer list is rows (y) and each inner list is cells (x), so a cell is read as
        /// rows[y].items[x].
        /// </summary>
        private List<MapRow> _rows = new List<MapRow>();
        public int mapWidth; // dimensions in map squares
        public int mapHeight;

        private string spriteFontName = "SpriteFontSmall";
        private SpriteFont spriteFont;

        public int unlockedDoorTile = 160;
        public int verticalUnlockedDoorTile = 162;

        public int lastTargetId = 0;

        private SoundEffect doorSnd;
        private SoundEffectInstance doorSndInstance;
        private SoundEffect oneWayDoorSnd;
        [XmlIgnore]
        public SoundEffectInstance oneWayDoorSndInstance;

        /// <summary>
        /// Content asset names that loadContent loads; unlike the loaded objects they are plain
        /// strings and are serialized with the map.
        /// </summary>
        public string doorSndName = "sndSlideDoor";
        public string oneWayDoorSndName = "sndOneWayDoor";

        public Map2D()
        {
            for (int r = 0; r <= rows.Count-1; r++)
            {
                for (int t=0; t <= rows[r].items.Count-1; t++)
                {
                    rows[r].items[t] = new MapCell();
                }
            }
        }

        /// <summary>
        /// Set by assignItemTileSet; draw reads its itemTileSet and item tile sizes for every door
        /// and item, so it must be assigned before any such cell is drawn.
        /// </summary>
        private ItemCollection itemDefinitions;
        public void assignItemTileSet(ItemCollection items)
        {
            itemDefinitions = items;
        }
        public void loadContent(ContentManager content)
        {
            // Each name field must match an asset the ContentManager can load; each sound gets a
            // single reusable instance that door items later play and stop.
            tileSet = content.Load<Texture2D>(tileSetName);
            doorSnd = content.Load<SoundEffect>(doorSndName);
            doorSndInstance = doorSnd.CreateInstance();
            oneWayDoorSnd = content.Load<SoundEffect>(oneWayDoorSndName);
            oneWayDoorSndInstance = oneWayDoorSnd.CreateInstance();
            spriteFont = content.Load<SpriteFont>(spriteFontName);
        }
        /// <summary>
        /// Replaces the grid with mapHeight + 1 rows of mapWidth + 1 cells, all with the given tile
        /// and walkability; with mapWidth 3 and mapHeight 2 that is 3 rows of 4 cells. The bound
        /// checks in cellAtMapXY and MapCamera.cellAtScreenXY accept index mapWidth and mapHeight,
        /// which this extra row and column cover.
        /// </summary>
        public void clearMap(int tileId=10, bool walkable=false)
        {
            _rows.Clear();
            for (int r = 0; r <= mapHeight; r++)
            {
                MapRow row = new MapRow();
                for (int i = 0; i <= mapWidth; i++)
                {
                    MapCell cell = new MapCell();
                    cell.tile = tileId;
                    cell.walkable = walkable;
                    row.items.Add(cell);
                }
                _rows.Add(row);
            }
        }
        /// <summary>
        /// A public get/set property, so XmlSerializer reads and writes the grid through it while
        /// _rows itself stays private.
        /// </summary>
        public List<MapRow> rows
        {
            get { return _rows; }
            set { _rows = value; }
        }
        /// <summary>
        /// Counts the cells of the first row only, so it relies on all rows having the same width;
        /// an empty grid gives 0.
        /// </summary>
        public int getWidth()
        {
            if (_rows.Count > 0)
            {
                return _rows[0].getWidth();
            }
            else
                return 0;
        }
        /// <summary>
        /// After clearMap this is mapHeight + 1, not mapHeight.
        /// </summary>
        public int getHeight()
        {
            return _rows.Count;
        }
        public Rectangle getSourceRectangle(int tileId)
        {
            Rectangle r = new Rectangle();
            // tileId / tileSetWidth is integer division, so it counts whole rows.
            // With tileId 23 and 10 tiles per row, this gives row 2, so y = 128 for 64-pixel
            // tiles.
            int row = tileId / tileSetWidth * tileHeight;
            // This is tileId modulo tileSetWidth times the tile width: tileId 23 with 10 tiles per
            // row gives column 3, so x = 192 for 64-pixel tiles.
            int col = (tileId - tileId / tileSetWidth * tileSetWidth) * tileWidth;
            r.Location = new Point(col, row);
            r.Width = tileWidth;
            r.Height = tileHeight;
            return r;
        }
        /// <summary>
        /// Converts a position in map pixels to the cell under it by flooring each axis by the tile
        /// size: (130, 70) with 64-pixel tiles gives column 2, row 1. A position off the grid
        /// yields a fresh empty cell rather than null, so callers can read it but nothing written
        /// to it is kept; MapDoor compares the result with its own cell, which can only match for
        /// an in-grid hit.
        /// </summary>
        public MapCell cellAtMapXY(Vector2 pos)
        {
            MapCell cell;
            //
            // X and Y in map coordinates
            // 
            int squareX = (int)Math.Floor(pos.X / tileWidth);
            int squareY = (int)Math.Floor(pos.Y / tileHeight);
            if (squareY >= 0 && squareY <= mapHeight && squareX >= 0 && squareX <= mapWidth)
            {
                cell = rows[squareY].items[squareX];
            }
            else
            {
                cell = new MapCell();
                // we didn't hit a square at all.
            }
            return cell;

        }
        /// <summary>
        /// Lets the item in each cell of the camera window act, passing it the shared door sound
        /// instances. The window starts at camera.getFirstSquare and spans tilesWide + 1 columns
        /// and tilesHigh + 1 rows; items outside it are not updated this frame, so their doors keep
        /// their state until they come into view.
        /// </summary>
        public void update(MapCamera camera, PlayerCharacter player, BadGuys badGuys, int menuHeight, Level level)
        {
            // get the top left visible square, accounting for the area taken up by the menu
            Vector2 firstSquare = camera.getFirstSquare(this, tileHeight * menuHeight);
            int horizSquare = (int)firstSquare.X;
            int vertSquare = (int)firstSquare.Y;
            for (int y = 0; y <= camera.tilesHigh; y++)
            {
                for (int x = 0; x <= camera.tilesWide; x++)
                {
                    //
                    // This should be the current square to work with.
                    //
                    MapCell cell = rows[y + vertSquare].items[x + horizSquare];
                    
                    if (cell.hasItem)
                    {
                        cell.item.update(level,cell, player, badGuys, doorSndInstance, oneWayDoorSndInstance);
                    }
                
                }
            }
           
        }
        /// <summary>
        /// Paints the camera window: for each cell the base tile, then either its door or its item.
        /// Every screen position is the cell index times the tile size minus the scroll offset.
        /// Edit mode adds text labels and tints, while game mode draws doors according to their
        /// type and animation position.
        /// </summary>
        public void draw(SpriteBatch spriteBatch, MapCamera camera, int menuHeight, GameFramework.mode gameMode)
        {
            int squareWidth = tileWidth;
            int squareHeight = tileHeight;
            //
            // Determine how much of a square can show on each edge, so we can adjust each square when we draw it.
            // 
            Vector2 squareOffset = camera.getSquareOffset(this);
            int horizScrollOffset = (int)squareOffset.X;
            int vertScrollOffset = (int)squareOffset.Y;
            // get the top left visible square, accounting for the area taken up by the menu
            Vector2 firstSquare = camera.getFirstSquare(this,menuHeight);
            int horizSquare = (int)firstSquare.X;
            int vertSquare = (int)firstSquare.Y;

            // draw the tiles
            MapCell cell;
            Color color;
            // The <= draws one row and one column past the whole tiles; with a nonzero scroll
            // offset the view is shifted left and up, and this extra tile fills the far edges. The
            // row count is reduced by menuHeight.
            for (int y = 0; y <= camera.tilesHigh-menuHeight; y++)
            {
                for (int x = 0; x <= camera.tilesWide; x++)
                {
                    //
                    // This should be the current square to work with.
                    //
                    cell = rows[y + vertSquare].items[x + horizSquare];
                    //
                    // draw the tile
                    //
                    if (cell.walkable || !(gameMode == GameFramework.mode.edit))
                    {
                        color = Color.White;
                    }
                    else
                    {
                        color = Color.Red;
                    }

                    // getSourceRectangle picks the tile's area in tileSet; the destination is
                    // always one full map tile.
                    spriteBatch.Draw(tileSet, new Rectangle((x * squareWidth)- horizScrollOffset, (y*squareHeight)- vertScrollOffset, tileWidth, tileHeight), getSourceRectangle(cell.tile),color);

                    // Door cells take this branch and never draw an item sprite.
                    if (rows[y + vertSquare].items[x + horizSquare].hasItem && rows[y + vertSquare].items[x + horizSquare].item.hasDoor)
                    {
                        // item is a door, draw that instead of an item using itemTileSet
                        if (gameMode == GameFramework.mode.edit)
                        {
                            if ((rows[y + vertSquare].items[x + horizSquare].item.door.orientation == MapDoor.doorOrientation.horizontal))
                            {
                                spriteBatch.DrawString(spriteFont, "Horizontal", new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset), Color.Wheat);
                                spriteBatch.DrawString(spriteFont, "door", new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset+10), Color.Wheat);
                                if (rows[y + vertSquare].items[x + horizSquare].item.door.state == MapDoor.doorState.locked)
                                {
                                    spriteBatch.DrawString(spriteFont, "Locked", new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset+20), Color.Wheat);
                                    spriteBatch.DrawString(spriteFont, rows[y + vertSquare].items[x + horizSquare].item.door.key.ToString(), new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset+30), Color.Wheat);
                                }
                                else
                                {
                                    spriteBatch.DrawString(spriteFont, rows[y + vertSquare].items[x + horizSquare].item.door.state.ToString(), new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset+30), Color.Wheat);
                                }
                            }
                                else if (rows[y + vertSquare].items[x + horizSquare].item.door.orientation == MapDoor.doorOrientation.vertical)
                            {
                                spriteBatch.DrawString(spriteFont, "Vertical", new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset), Color.Wheat);
                                spriteBatch.DrawString(spriteFont, "door", new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset+10), Color.Wheat);
                                if (rows[y + vertSquare].items[x+ horizSquare].item.door.state == MapDoor.doorState.locked)
                                {
                                    spriteBatch.DrawString(spriteFont, "Locked", new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset+20), Color.Wheat);
                                    spriteBatch.DrawString(spriteFont, rows[y + vertSquare].items[x + horizSquare].item.door.key.ToString(), new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset+30), Color.Wheat);
                                }
                                else
                                {
                                    spriteBatch.DrawString(spriteFont, rows[y + vertSquare].items[x + horizSquare].item.door.state.ToString(), new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset+30), Color.Wheat);
                                }  
                            }
                        }
                        else if (gameMode == GameFramework.mode.game)
                        {
                            MapDoor door = rows[y + vertSquare].items[x + horizSquare].item.door;
                            // A one-way door is drawn only while it is not open; an open one
                            // leaves just the floor tile visible.
                            if (door.type == MapDoor.doorType.oneWay)
                            {
                                if (door.state != MapDoor.doorState.open)
                                {
                                    Rectangle sourceRect = getSourceRectangle(door.tile);
                                    float rotation = 0f;
                                    // Horizontal one-way doors reuse the same sprite turned a
                                    // quarter turn.
                                    if (door.orientation == MapDoor.doorOrientation.horizontal)
                                    {
                                        rotation = (float)(Math.PI / 2);// 90 degrees
                                    }
                                    // The rotation origin is the tile centre, so the destination
                                    // is moved by half a tile to keep the rotated sprite on its
                                    // cell.
                                    spriteBatch.Draw(itemDefinitions.itemTileSet,
                                         new Rectangle((x * squareWidth) - horizScrollOffset + (squareWidth / 2), (y * squareHeight) - vertScrollOffset + (squareHeight / 2), tileWidth, tileHeight),
                                         sourceRect,
                                         color,
                                         rotation, new Vector2(tileWidth / 2, tileHeight / 2), SpriteEffects.None, 0f);
                                }
                            }
                            else
                            {


                                // Slide doors are drawn as two halves cut from the door's tile in
                                // itemTileSet: getSourceRectangle gives the tile's corner, and
                                // sourceRectangle1 and sourceRectangle2 give areas inside it that
                                // shrink as currentAnimPosition grows.
                                Rectangle sourceRect = getSourceRectangle(door.tile);

                                Vector2 sourceOffset = new Vector2(sourceRect.X, sourceRect.Y);
                                sourceRect = door.sourceRectangle1();
                                sourceRect.X = sourceRect.X + (int)sourceOffset.X;
                                sourceRect.Y = sourceRect.Y + (int)sourceOffset.Y;


                                // The first half is anchored to the top-left corner of the cell.
                                spriteBatch.Draw(itemDefinitions.itemTileSet,
                                     new Rectangle((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset, door.width(), door.height()),
                                     sourceRect,
                                     color);

                                sourceRect = getSourceRectangle(door.tile);
                                sourceOffset = new Vector2(sourceRect.X, sourceRect.Y);
                                sourceRect = door.sourceRectangle2();
                                sourceRect.X = sourceRect.X + (int)sourceOffset.X;
                                sourceRect.Y = sourceRect.Y + (int)sourceOffset.Y;


                                // The second half is anchored to the far edge: for a horizontal
                                // door at animation position 16, width() is 16, so it starts 48
                                // pixels in and shows source x 32 to 47, while the first half
                                // shows source x 16 to 31 at the left, so the halves slide apart.
                                spriteBatch.Draw(itemDefinitions.itemTileSet,
                                     new Rectangle((x * squareWidth) - horizScrollOffset + (squareWidth - door.width()), (y * squareHeight) - vertScrollOffset + (squareHeight - door.height()), door.width(), door.height()),
                                     sourceRect,
                                     color);

                            }
                        }
                    }
                    else
                    {
                        // Cells with an item but no door draw that item from itemTileSet.
                        if (rows[y + vertSquare].items[x + horizSquare].hasItem)
                        { 
                            // item is NOT a door, and is in fact an item, draw that
                            Rectangle sourceRect = getSourceRectangle(rows[y + vertSquare].items[x + horizSquare].item.tile);
                            // In edit mode an item whose first switch target is 999999 is tinted
                            // gold and also labelled with its nextLevelName further down.
                            if (gameMode == GameFramework.mode.edit)
                            {
                                if ((cell.item.switchable.targets != null) && (cell.item.switchable.targets.Count > 0 && cell.item.switchable.targets[0] == 999999))
                                { 
                                    color = Color.Gold;
                                }
                            }
                            // Area switches are hidden during play and shown only in edit mode;
                            // every other item is drawn in every mode.
                            if (((!cell.item.switchable.isSwitch) || (cell.item.switchable.type != Switchable.switchTypes.area) || (gameMode == GameFramework.mode.edit)))
                            {
                                // Items are spaced by the item sheet's tile size but drawn at the
                                // map tile size, tinted with the color chosen above.
                                spriteBatch.Draw(itemDefinitions.itemTileSet,
                                   new Rectangle((x * itemDefinitions.itemTileWidth) - horizScrollOffset, (y * itemDefinitions.itemTileHeight) - vertScrollOffset, tileWidth, tileHeight),
                                   sourceRect,
                                   color);

                                if (gameMode == GameFramework.mode.edit)
                                {
                            if ((cell.item.switchable.targets != null) && (cell.item.switchable.targets.Count > 0 && cell.item.switchable.targets[0] == 999999))
                                    { 
                                        spriteBatch.DrawString(spriteFont, "To level " + cell.item.switchable.nextLevelName, new Vector2((x * squareWidth) - horizScrollOffset, (y * squareHeight) - vertScrollOffset+20), Color.Wheat);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A 1x1 texture created on the first drawFloorMap call and kept for later calls.
        /// </summary>
        Texture2D texture;
        /// <summary>
        /// Draws the whole map at 8 pixels per cell, centred on screenPos, inside a one-cell
        /// LawnGreen border, with a red mark for the player.
        /// </summary>
        public void drawFloorMap(SpriteBatch spriteBatch, MapCamera camera,GraphicsDevice graphicsDevice,Point screenPos, Vector2 playerPos)
        {
            int squareWidth = 8;
            int squareHeight = 8;

            // Moves screenPos from the centre to the top-left corner: a 40 by 30 map is 320 by 240
            // pixels, so the corner lies 160 pixels left of and 120 pixels above the given point.
            screenPos.X = (int)(screenPos.X - mapWidth * squareWidth / 2f);
            screenPos.Y = (int)(screenPos.Y - mapHeight * squareHeight / 2f);

            // An opaque white 1x1 texture, made on the first call, is tinted as solid blocks.
            if (texture == null)
            {
                texture = new Texture2D(graphicsDevice, 1, 1, false, SurfaceFormat.Color);
                texture.SetData(new[] { Color.White });
            }

            Color edgeColor = Color.LawnGreen;
            
            // The left and right border columns run from row -1 to mapHeight, so they also fill
            // the four corners.
            for (int i = -1; i <= mapHeight; i++)
            {
                spriteBatch.Draw(texture,new Rectangle((squareWidth*-1)+screenPos.X, (i*squareHeight+screenPos.Y),squareWidth, squareHeight),new Rectangle(0, 0, 1, 1), edgeColor);
                spriteBatch.Draw(texture, new Rectangle((mapWidth * squareWidth) + screenPos.X, (i * squareHeight) + screenPos.Y, squareWidth, squareHeight), new Rectangle(0, 0, 1, 1), edgeColor);
            }
            // The top and bottom border rows cover only the map's own columns, since the corners
            // were drawn by the loop above.
            for (int i = 0; i <= mapWidth-1; i++)
            {
                spriteBatch.Draw(texture, new Rectangle(i * squareWidth + screenPos.X, (squareHeight * -1) + screenPos.Y, squareWidth, squareHeight), new Rectangle(0, 0, 1, 1), edgeColor);
                spriteBatch.Draw(texture, new Rectangle(i * squareWidth + screenPos.X, (mapHeight * squareHeight)+ screenPos.Y, squareWidth, squareHeight), new Rectangle(0, 0, 1, 1), edgeColor);
            }
            MapCell cell;
            // Tiles are scaled from tileSet down into 8-pixel cells and tinted LawnGreen like the
            // border.
            for (int y = 0; y <= mapHeight-1; y++)
            {
                for (int x = 0; x <= mapWidth-1; x++)
                {
                    //
                    // This should be the current square to work with.
                    //
                    cell = rows[y].items[x];
                    //
                    // draw the tile
                    //
                    spriteBatch.Draw(tileSet,
                        new Rectangle((x * squareWidth)+screenPos.X, (y * squareHeight) + screenPos.Y, squareWidth, squareHeight),
                        getSourceRectangle(cell.tile),edgeColor);

                    

                }
            }
            // A player exactly at the map origin (0, 0) gets no marker.
            if (playerPos.Length() != 0f)
            {
                // Both operands are ints, so this is integer division: 64-pixel tiles give a
                // factor of 8, and a player at (640, 320) lands 80 and 40 pixels from the corner.
                float pixelFactorX = tileWidth / squareWidth;
                float pixelFactorY = tileHeight / squareHeight;

                spriteBatch.Draw(texture, new Rectangle((int)((playerPos.X / pixelFactorX) + screenPos.X), (int)((playerPos.Y / pixelFactorY) + screenPos.Y), 2,2), new Rectangle(0, 0, 2, 2), Color.Red);

            }

        }
    }
}
