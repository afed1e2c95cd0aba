/*
 * Tracks a camera position in map pixels and converts between screen and map coordinates with it.
 * scroll moves the camera along with the player when they come within scrollBorder pixels of a
 * drawArea edge, and both pan methods move it by keys or by a distance; these three keep
 * camLocation between 0 and the map's far edge minus the view, plus a menu height at the bottom.
 * Map2D.update and draw call getFirstSquare and getSquareOffset to choose which cells to visit and
 * how far to shift them on screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Sprite_classes;

namespace Monogame_networking_test.Map_classes
{
    public class MapCamera
    {
        /// <summary>
        /// Top-left corner of the view, in map pixels.
        /// </summary>
        public Vector2 camLocation = Vector2.Zero;
        /// <summary>
        /// Size of the view in whole tiles; it sets both the clamping limits and the cell window
        /// that Map2D walks.
        /// </summary>
        public int tilesWide = 10;
        public int tilesHigh = 5;

        /// <summary>
        /// Distance in pixels from each drawArea edge at which scroll starts moving the camera.
        /// </summary>
        public int scrollBorder = 300;
        public Rectangle drawArea = new Rectangle(0,0,800,800);

        /// <summary>
        /// Converts camLocation to a tile index, then clamps it to 0 and to the last start that
        /// still fits tilesWide and tilesHigh inside the map, with menuHeight raising the Y limit.
        /// The upper clamps run last, so on a map smaller than the view they win and the result can
        /// be negative. With 64-pixel tiles and camLocation (200, 130) the result is (3, 2).
        /// </summary>
        public Vector2 getFirstSquare(Map2D map,int menuHeight)
        {
            // get the top left visible square
            Vector2 firstSquare = new Vector2((int)System.Math.Floor(camLocation.X / map.tileWidth),
                                               (int)System.Math.Floor(camLocation.Y / map.tileHeight));
            
            if (firstSquare.X < 0f)
            {
                firstSquare.X = 0f;
            }
            if (firstSquare.Y < 0f)
            {
                firstSquare.Y = 0f;
            }
            if (firstSquare.X > map.mapWidth-tilesWide)
            {
                firstSquare.X = map.mapWidth-tilesWide;
            }
            if (firstSquare.Y > map.mapHeight-tilesHigh+menuHeight)
            {
                firstSquare.Y = map.mapHeight-tilesHigh+menuHeight;
            }
            return firstSquare;
        }

        /// <summary>
        /// Pixels by which the first visible tile is cut off: camLocation (200, 130) with 64-pixel
        /// tiles gives (8, 2), which draw subtracts from every tile position.
        /// </summary>
        public Vector2 getSquareOffset(Map2D map)
        {
            return new Vector2(camLocation.X % map.tileWidth, camLocation.Y % map.tileHeight);
        }
        /// <summary>
        /// Like Map2D.cellAtMapXY but for a screen point: the camera position is added before
        /// flooring by the tile size. Off-grid points give a fresh empty cell; the bound checks
        /// accept index mapWidth and mapHeight, the extra row and column that clearMap builds.
        /// </summary>
        public MapCell cellAtScreenXY(Map2D map,Point pos)
        {
            MapCell cell;
            int screenX = pos.X;
            int screenY = pos.Y;
            int squareX = (int)System.Math.Floor((screenX + camLocation.X) / map.tileWidth);
            int squareY = (int)System.Math.Floor((screenY + camLocation.Y) / map.tileHeight);
            if (squareY >= 0 && squareY <= map.mapHeight && squareX >= 0 && squareX <= map.mapWidth)
            {
                cell = map.rows[squareY].items[squareX];
            }
            else
            {
                cell = new MapCell();
                // we didn't hit a square at all.
            }
            return cell;

        }
        /// <summary>
        /// Subtracts the camera position and truncates toward zero, so a map point half a pixel
        /// left of the view still maps to screen x 0.
        /// </summary>
        public Point screenXYFromMapPos(Map2D map, Vector2 mapPos)
        {
            int screenX = (int)(mapPos.X - camLocation.X);
            int screenY = (int)(mapPos.Y - camLocation.Y);

            return new Point(screenX, screenY);
            
        }
        public Vector2 mapXYFromScreenPos(Map2D map, Point screenPos)
        {
            float mapX = screenPos.X + camLocation.X;
            float mapY = screenPos.Y + camLocation.Y;
            return new Vector2(mapX, mapY);
        }
        /// <summary>
        /// The comparisons are strict, so a point lying exactly on a drawArea edge counts as not
        /// visible; the map argument is not used.
        /// </summary>
        public bool isVisible(Point screenPos,Map2D map)
        {
            //
            // is the screen position visible on screen?
            //
            bool retVal = false;
            if (screenPos.X > drawArea.Left && screenPos.X < drawArea.Right)
            {
                if (screenPos.Y > drawArea.Top && screenPos.Y < drawArea.Bottom)
                {
                    retVal = true;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Same strict test, after converting the map position to screen coordinates.
        /// </summary>
        public bool isVisible(Vector2 mapPos, Map2D map)
        {
            //
            // is the map position visible on screen?
            //
            bool retVal = false;
            Point screenPos = screenXYFromMapPos(map, mapPos);
            
            if (screenPos.X > drawArea.Left && screenPos.X < drawArea.Right)
            {
                if (screenPos.Y > drawArea.Top && screenPos.Y < drawArea.Bottom)
                {
                    retVal = true;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Moves the camera by the size of the player's moveDir on each axis while the player is
        /// inside the scroll border: with drawArea 800 wide and scrollBorder 300, a screen x above
        /// 500 scrolls right and below 300 scrolls left. The step is an absolute value, so the
        /// direction comes from which border the player is in, not from the sign of moveDir.
        /// </summary>
        public void scroll(Map2D map, Character player, int menuHeight)
        {
            // is the player in scroll mode?
            Point screenPos = screenXYFromMapPos(map, player.sprite.location);
            
            if (screenPos.X > drawArea.Right-scrollBorder)
            {
                camLocation += new Vector2(System.Math.Abs(player.sprite.moveDir.X), 0);
            }
            else if (screenPos.X < drawArea.Left+scrollBorder)
            {
                camLocation -= new Vector2(System.Math.Abs(player.sprite.moveDir.X), 0);
            }
            if (screenPos.Y > drawArea.Bottom-scrollBorder)
            {
                camLocation += new Vector2(0, System.Math.Abs(player.sprite.moveDir.Y));
            }
            else if (screenPos.Y < drawArea.Top+scrollBorder)
            {
                camLocation -= new Vector2(0,System.Math.Abs(player.sprite.moveDir.Y));
            }
            // limit the scroll coordinates to the map size.
            if (camLocation.X<0f)
            {
                camLocation.X = 0f;
            }
            else if (camLocation.X>(map.mapWidth-tilesWide)*map.tileWidth)
            {
                camLocation.X = (map.mapWidth-tilesWide)* map.tileWidth;
            }
            if (camLocation.Y<0f)
            {
                camLocation.Y= 0f;
            }
            else if (camLocation.Y>(map.mapHeight-tilesHigh)*map.tileHeight+menuHeight)
            {
                camLocation.Y = (map.mapHeight-tilesHigh)* map.tileHeight+menuHeight;
            }


        }
        /// <summary>
        /// Places the player scrollBorder pixels in from the top-left corner, but never left of or
        /// above the map.
        /// </summary>
        public void centerOnPlayer(PlayerCharacter player)
        {
            // Only the lower limit is applied here; unlike scroll and pan, nothing keeps the
            // camera from passing the map's far edges.
            camLocation.X = MathHelper.Max(player.sprite.location.X - scrollBorder, 0f);
            camLocation.Y = MathHelper.Max(player.sprite.location.Y - scrollBorder, 0f);
        }
        public void pan(KeyboardState ks, float speedModifier,Level level,int menuPixelHeight)
        {
            // Each held arrow key moves 2 * speedModifier pixels, clamped to the same limits
            // scroll uses; holding opposite keys applies both steps in turn.
            if (ks.IsKeyDown(Keys.Left))
            {
                camLocation.X = MathHelper.Clamp(camLocation.X - (2f * speedModifier), 0f, ((level.map.mapWidth - tilesWide) * level.map.tileWidth));
            }
            if (ks.IsKeyDown(Keys.Right))
            {
                camLocation.X = MathHelper.Clamp(camLocation.X + (2f * speedModifier), 0f, ((level.map.mapWidth - tilesWide) * level.map.tileWidth));
            }
            if (ks.IsKeyDown(Keys.Up))
            {
                camLocation.Y = MathHelper.Clamp(camLocation.Y - (2f * speedModifier), 0f, ((level.map.mapHeight - tilesHigh) * level.map.tileHeight+menuPixelHeight));
            }
            if (ks.IsKeyDown(Keys.Down))
            {
                camLocation.Y = MathHelper.Clamp(camLocation.Y + (2f * speedModifier), 0f, ((level.map.mapHeight - tilesHigh) * level.map.tileHeight+menuPixelHeight));
            }
        }
        /// <summary>
        /// Moves by an arbitrary pixel distance with the same limits as the key-driven pan.
        /// </summary>
        public void pan(Vector2 dist, Level level, int menuPixelHeight)
        {
            camLocation.X = MathHelper.Clamp(camLocation.X + dist.X, 0f, ((level.map.mapWidth - tilesWide) * level.map.tileWidth));
            camLocation.Y = MathHelper.Clamp(camLocation.Y + dist.Y, 0f, ((level.map.mapHeight - tilesHigh) * level.map.tileHeight + menuPixelHeight));
        }
    }
}
