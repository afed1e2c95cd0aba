/*
 * Represents a textured object centered on a map location, drawn as one equally sized frame from a
 * sprite sheet and rotated by its orientation. Drawing culls against the camera's draw area.
 * Several bounding boxes serve map and broad-phase checks. collisionWith refines a box overlap
 * into a per-pixel test, using myPixels, a copy of the texture data. myPixels is filled whenever a
 * texture is set through loadSpriteContent, setSpriteSheet or copyFrom, so one of these must run
 * before drawing or collision.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Monogame_networking_test.Map_classes;
using System;

using System.Linq;
using System.Xml.Serialization;

namespace Monogame_networking_test.Sprite_classes
{
    public class Sprite
    {
        public enum AnimState
        {
            yes,   // fixed anim animates - kind of bullet
            no,    // static - dead body
            looping //gives the effect of an alive living being
        }
        /// <summary>
        /// The sprite's center in map coordinates. The bounding boxes are centered on it, and
        /// drawing uses a center origin.
        /// </summary>
        public Vector2 location = new Vector2( 100,100 );
        public float orientation = 0; //in radians

        /// <summary>
        /// PlayerCharacter adds this to location to find the cell ahead of the player.
        /// </summary>
        public Vector2 moveDir = Vector2.Zero;
        public int spriteWidth = 32;
        public int spriteHeight = 64;

        public Color tintColor = Color.White; 

        protected Texture2D spritesheet;
        public string spriteSheetName;
        /// <summary>
        /// spriteSheetWidth is the number of frames per row, not pixels, as getSourceRectangle uses
        /// it.
        /// </summary>
        public int spriteSheetWidth;
        public int spriteSheetHeight;
        /// <summary>
        /// Row-major copy of the whole texture, indexed as y * texture width + x.
        /// </summary>
        [XmlIgnore]
        public Color[] myPixels;

        //the base heading (for the texture) compared to East in radians
        public float baseHeadingDirection = 0f;

        /// <summary>
        /// Reused for every draw call rather than created each frame.
        /// </summary>
        private Rectangle drawDestRectangle = new Rectangle();

        /// <summary>
        /// An empty name leaves the current texture and pixels unchanged.
        /// </summary>
        public void loadSpriteContent(ContentManager content)
        {
            if(spriteSheetName != "")
            {
                spritesheet = content.Load<Texture2D>(spriteSheetName);
                initCollisionTexture();
            }
        }

        public void setSpriteSheet(Texture2D newSpriteSheet)
        {
            spritesheet = newSpriteSheet;
            initCollisionTexture();
        }

        public Texture2D getSpriteSheet()
        {
            return spritesheet;
        }

        /// <summary>
        /// Sizes myPixels to the full texture and copies its colors in. With no texture, myPixels
        /// is left as it was.
        /// </summary>
        private void initCollisionTexture()
        {
            if (spritesheet != null)
            {
                Array.Resize(ref myPixels, spritesheet.Height * spritesheet.Width);
                spritesheet.GetData(myPixels, 0, spritesheet.Height * spritesheet.Width);
            }
        }

        /// <summary>
        /// Shares the template's texture reference but re-reads the pixels into this sprite's own
        /// array. orientation and moveDir are not copied.
        /// </summary>
        public void copyFrom(Sprite template)
        {
            //copy the current frame points to the location
            location = template.location;

            baseHeadingDirection = template.baseHeadingDirection;
            spriteHeight = template.spriteHeight;
            spriteWidth = template.spriteWidth;
            spriteSheetHeight = template.spriteSheetHeight;
            spriteSheetWidth = template.spriteSheetWidth;
            spriteSheetName = template.spriteSheetName;
            spritesheet = template.spritesheet;
            tintColor = template.tintColor;
            initCollisionTexture();
        }

        /// <summary>
        /// The origin at the frame's center makes the sprite rotate about its location. The drawn
        /// rotation is orientation plus baseHeadingDirection.
        /// </summary>
        public void drawSprite(SpriteBatch spriteBatch, MapCamera camera, Map2D map, int tileId)
        {
            Point screenPos = getScreenPos(camera, map);

            if (isVisible(screenPos, camera, map))
            {
                drawDestRectangle.X = screenPos.X;
                drawDestRectangle.Y = screenPos.Y;
                drawDestRectangle.Width = spriteWidth;
                drawDestRectangle.Height = spriteHeight;

                spriteBatch.Draw(
                    this.spritesheet,
                    drawDestRectangle,
                    getSourceRectangle(tileId),
                    tintColor,
                    orientation + baseHeadingDirection,
                    new Vector2(((float)spriteWidth) / 2, ((float)spriteHeight) / 2), SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Visible when the screen position lies strictly inside the draw area widened by one
        /// sprite size on every side. Example: with a draw area left edge of 0 and a width of 32, X
        /// must be above -32.
        /// </summary>
        public bool isVisible(Point screenPos, MapCamera camera, Map2D map)
        {
            bool visible = false;

            if (screenPos.X > camera.drawArea.Left - spriteWidth && screenPos.X < camera.drawArea.Right + spriteWidth)
            {
                if (screenPos.Y > camera.drawArea.Top - spriteHeight && screenPos.Y < camera.drawArea.Bottom + spriteHeight)
                {
                    visible = true;
                }
            }

            return visible;
        }

        public bool isVisible(MapCamera camera, Map2D map)
        {
            bool visible = false;
            Point screenPos = camera.screenXYFromMapPos(map, location);

            if (screenPos.X > camera.drawArea.Left-spriteWidth && screenPos.X < camera.drawArea.Right+spriteWidth)
            {
                if (screenPos.Y > camera.drawArea.Top - spriteHeight && screenPos.Y < camera.drawArea.Bottom + spriteHeight)
                {
                    visible = true;
                }
            }

            return visible;
        }

        /// <summary>
        /// margin widens the accepted area further on every side.
        /// </summary>
        public bool isVisible(MapCamera camera, Map2D map, Point margin)
        {
            bool visible = false;
            Point screenPos = camera.screenXYFromMapPos(map, location);

            if (screenPos.X > camera.drawArea.Left - (spriteWidth+margin.X) && screenPos.X < camera.drawArea.Right + (spriteWidth + margin.X))
            {
                if (screenPos.Y > camera.drawArea.Top - (spriteHeight + margin.Y) && screenPos.Y < camera.drawArea.Bottom + (spriteHeight + margin.Y))
                {
                    visible = true;
                }
            }

            return visible;
        }

        public Point getScreenPos(MapCamera camera, Map2D map)
        {
            return camera.screenXYFromMapPos(map, location);
        }

        /// <summary>
        /// The frame's row is tileId / framesPerRow rounded down, and its column is the remainder.
        /// Example: 4 frames per row, 32x64 frames and tileId 6 give row 1 and column 2, so the
        /// rectangle is (64, 64, 32, 64).
        /// </summary>
        public Rectangle getSourceRectangle(int tileId)
        {
            int spriteIndex_y = (int)(Math.Floor((double)tileId / (double)spriteSheetWidth) * spriteHeight);
            int spriteIndex_x = (int)(tileId - Math.Floor((double)tileId / (double)spriteSheetWidth) * spriteSheetWidth) * (spriteWidth);

            return new Rectangle(spriteIndex_x, spriteIndex_y, spriteWidth, spriteHeight);
        }

        /// <summary>
        /// Axis-aligned and ignores orientation. Half sizes use integer division.
        /// </summary>
        public Rectangle boundingBox()
        {
            return new Rectangle((int)(location.X - spriteWidth/2), (int)(location.Y - spriteHeight/ 2), spriteWidth, spriteHeight);
        }

        /// <summary>
        /// A square with the sprite's smaller side, centered on location.
        /// </summary>
        public Rectangle squareBoundingBox()
        {
            int smallest = MathHelper.Min(spriteHeight, spriteWidth);
            return new Rectangle((int)(location.X - smallest / 2), (int)(location.Y - smallest/ 2), smallest, smallest);
        }

        /// <summary>
        /// Swaps width and height when orientation is nearer vertical, that is between pi/4 and
        /// 3pi/4 or between 5pi/4 and 7pi/4, boundaries included. Example: a 32x64 sprite at pi/2
        /// gives a 64x32 box.
        /// </summary>
        public Rectangle rotatedBoundingBox()
        {
            //expect to be from 0 to 2PI
            
            if (orientation < Math.PI/4 || (orientation > 3* Math.PI / 4 && orientation < 5*Math.PI/4) || orientation > 7 * Math.PI / 4)
            {
                return new Rectangle((int)(location.X - spriteWidth / 2), (int)(location.Y - spriteHeight / 2), spriteWidth, spriteHeight);
            }
            else
                return new Rectangle((int)(location.X - spriteHeight / 2), (int)(location.Y - spriteWidth / 2), spriteHeight, spriteWidth);
        }

        // the sqrt of height and width of the sprite, so it can rotate whichever direction and not go outside the rectangle
        public Rectangle boundingBoxExtended()
        {
            // Example: 32x64 gives sqrt(5120), about 71.55, so the box is 71x71, starting about
            // 35.78 up and left of location before truncation.
            double diagDecimal = Math.Sqrt(spriteWidth * spriteWidth + spriteHeight * spriteHeight);
            double radAdj = diagDecimal/2;
            return new Rectangle((int)(location.X - radAdj), (int)(location.Y - radAdj), (int)diagDecimal, (int)diagDecimal);
        }

        /// <summary>
        /// Returns the overlap of two rectangles. If they do not overlap, the width or height comes
        /// out zero or negative.
        /// </summary>
        public Rectangle intersectionRectangle(Rectangle r1, Rectangle r2)
        {
            Rectangle r = new Rectangle();

            if (r1.X > r2.X)
                r.X = r1.X;
            else
                r.X = r2.X;
            if (r1.Right < r2.Right)
                r.Width = r1.Right - r.X;
            else
                r.Width = r2.Right - r.X;
            if (r1.Y > r2.Y)
                r.Y = r1.Y;
            else
                r.Y = r2.Y;
            if (r1.Bottom < r2.Bottom)
                r.Height = r1.Bottom-r.Y;
            else
                r.Height = r2.Bottom - r.Y;


            return r;
        }
        /// <summary>
        /// Same overlap, but given relative to r1's top-left corner. Example: r1 (10,10,20,20) and
        /// r2 (20,15,20,20) give (10,5,10,15).
        /// </summary>
        public Rectangle intersectionRectangleRelR1(Rectangle r1, Rectangle r2)
        {
            Rectangle r = new Rectangle();

            if (r1.X > r2.X)
                r.X = r1.X;
            else
                r.X = r2.X;
            if (r1.Right < r2.Right)
                r.Width = r1.Right - r.X;
            else
                r.Width = r2.Right - r.X;
            if (r1.Y > r2.Y)
                r.Y = r1.Y;
            else
                r.Y = r2.Y;
            if (r1.Bottom < r2.Bottom)
                r.Height = r1.Bottom - r.Y;
            else
                r.Height = r2.Bottom - r.Y;

            r.X = r.X - r1.X;
            r.Y = r.Y - r1.Y;
            return r;
        }

        /// <summary>
        /// Tests a square, not a circle, with strict bounds on both axes, so a tolerance of 0 never
        /// matches.
        /// </summary>
        public bool isAtLocation(Vector2 location1, Vector2 location2, float tolerance)
        {
            bool isAt = false;

            if (location1.X - tolerance < location2.X && location1.X + tolerance > location2.X)
            {
                if(location1.Y - tolerance < location2.Y && location1.Y + tolerance > location2.Y)
                {
                    isAt = true;
                }
            }

            return isAt;
        }

        /// <summary>
        /// Applies the standard 2D rotation about centerOffset by angle radians. With the screen's
        /// Y axis pointing down, a positive angle turns clockwise as seen.
        /// </summary>
        private Vector2 rotateSpriteVector(Vector2 vector, Vector2 centerOffset, float angle)
        {
            Vector2 newVect = new Vector2();

            double Xnew = vector.X - centerOffset.X;
            double Ynew = vector.Y - centerOffset.Y;
            double X = Xnew * Math.Cos(angle) - Ynew * Math.Sin(angle);
            double Y = Xnew * Math.Sin(angle) + Ynew * Math.Cos(angle);

            X += centerOffset.X;
            Y += centerOffset.Y;

            newVect.X = (float)X;
            newVect.Y = (float)Y;

            return newVect;
        }

        /// <summary>
        /// Extended boxes reject distant pairs cheaply. Then each opaque pixel of this frame inside
        /// the overlap is rotated into map space by this sprite's rotation and moved into the
        /// opponent's coordinates. It is then unrotated by the opponent's rotation, and the
        /// opponent's pixel there is checked. Returns true on the first pair of pixels that are
        /// both opaque.
        /// </summary>
        public bool collisionWith(int myTileId, Sprite opponent, int opponentTileId)
        {
            bool collision = false;

            if (boundingBoxExtended().Intersects(opponent.boundingBoxExtended()))
            {
                Rectangle iRectangle = intersectionRectangleRelR1(boundingBox(), opponent.boundingBoxExtended());
                Rectangle myRectangle = getSourceRectangle(myTileId);
                Rectangle opponentRectangle = opponent.getSourceRectangle(opponentTileId);
                Color[] opponentPixels = opponent.myPixels;

                // Loops start at the frame's top-left plus the overlap offset, and the end is
                // clamped inside the frame. The -1 is there because the bounds use <=.
                for (int y = myRectangle.Top + iRectangle.Y; y <= MathHelper.Clamp(myRectangle.Top + iRectangle.Bottom, myRectangle.Top, myRectangle.Bottom)-1; y++)
                {
                    for (int x = myRectangle.Left + iRectangle.X; x <= MathHelper.Clamp(myRectangle.Left + iRectangle.Right, myRectangle.Left, myRectangle.Right)-1; x++)
                    {
                        // Any pixel with alpha above zero counts as solid.
                        if (myPixels[(y) * spritesheet.Width + (x)].A > 0)
                        {
                            //will have to subract 1 from spritheight to account for non-even radius (drawing is from the center)
                            Vector2 pos1 = new Vector2(x - myRectangle.Left, y - myRectangle.Top);
                            Vector2 posOffset1 = new Vector2(spriteWidth / 2, spriteHeight / 2);
                            //rotate the pixel coordinates by the orientation of the sprite's texture
                            pos1 = rotateSpriteVector(pos1, posOffset1, orientation+baseHeadingDirection);

                            //upper left of bounding box updated for orientation
                            int newTest1Y = (int)(location.Y - spriteHeight / 2 + (pos1.Y - opponent.location.Y + opponent.spriteHeight / 2));
                            // Quick reject for points whose vertical distance from the opponent's
                            // center exceeds half the opponent's extended box.
                            if (Math.Abs(newTest1Y - opponent.spriteHeight / 2) < opponent.boundingBoxExtended().Height / 2)
                            {
                                //will have to subtract 1 from sprite width to account for even radius (drawing is from the center)
                                int newTest1X = (int)(location.X - spriteWidth / 2 + (pos1.X - opponent.location.X + opponent.spriteWidth / 2));
                                //get updated coordinates based on first stage rotation
                                Vector2 pos2 = new Vector2(newTest1X, newTest1Y);
                                //get offset for opponent
                                Vector2 posOffset2 = new Vector2(opponent.spriteWidth / 2, opponent.spriteHeight / 2);

                                // Undoing the opponent's full rotation about its center maps the
                                // point into the opponent's unrotated frame.
                                pos2 = rotateSpriteVector(pos2, posOffset2, (opponent.orientation+opponent.baseHeadingDirection)*-1);

                                // The point must lie strictly inside the opponent's frame, which
                                // stops one row short of the bottom.
                                if (pos2.X + opponentRectangle.Left > opponentRectangle.Left && pos2.X + opponentRectangle.Left < opponentRectangle.Right && pos2.Y + opponentRectangle.Top > opponentRectangle.Top && pos2.Y + opponentRectangle.Top < opponentRectangle.Bottom-1)
                                {
                                    int opponentX = (int)(pos2.X + opponentRectangle.Left);
                                    int opponentY = (int)(pos2.Y + opponentRectangle.Top);
                                    int i = opponentY * opponent.spritesheet.Width + opponentX;
                                    // Keeps the computed index within the opponent's pixel array.
                                    if (i < opponentPixels.Length)
                                    {
                                        if (opponentPixels[i].A > 0)
                                            return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return collision;
        }
    }
}
