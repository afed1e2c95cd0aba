using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Monogame_networking_test.Map_classes;
using System.Xml.Serialization;


namespace Monogame_networking_test.Sprite_classes
{
    /// <summary>
    /// A spritesheet cut into equal spriteWidth by spriteHeight tiles, spriteSheetWidth tiles per
    /// row, plus a CPU copy of its pixels for collision tests.
    /// </summary>
    public class Sprite
    {
        public enum AnimState { yes, no, looping };

        //used for animation
        protected Texture2D spritesheet;
        public string spriteSheetName;
        public int spriteSheetWidth;
        public int spriteSheetHeight;
        [XmlIgnore]
        public Color[] myPixels;


        public void loadSpriteContent(ContentManager content)
        {
            // An empty name skips loading, leaving spritesheet and myPixels unset; a null name is
            // not equal to "" and is passed to Load.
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
        /// Keeps myPixels sized to the whole sheet so pixel index is y * sheet width + x;
        /// collisionWith depends on this layout.
        /// </summary>
        private void initCollisionTexture()
        {
            if(spritesheet != null)
            {
                Array.Resize(ref myPixels, spritesheet.Height * spritesheet.Width);
                spritesheet.GetData<Color>(myPixels, 0, spritesheet.Height * spritesheet.Width);
            }
            
        }

        public Vector2 location = new Vector2(100, 100);
        public float orientation = 0;//when unmodified, sprite's default looking direction is down
        public Vector2 moveDir = Vector2.Zero;
        public int spriteWidth = 32; //displayed width
        public int spriteHeight = 64; //displayed height

        public Color tintColor = Color.White;

        public float baseHeadingDirection = 0;

        private Rectangle drawDestRectangle = new Rectangle();

        /// <summary>
        /// Shares the template's texture rather than loading it again, then rebuilds the pixel copy
        /// from it.
        /// </summary>
        public void copyFrom(Sprite template)
        {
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
       
        //this requires a map passed in for visibility - the map isn't a part of the camera.
        public void drawSprite(SpriteBatch spriteBatch, MapCamera camera, Map2D map, int tileId)
        {
            // Position is taken from the camera and map together, so the map must be passed even
            // though drawing only needs the camera.
            Point myScreenXY = getScreenPos(camera, map);
            if (isVisible(myScreenXY, camera, map))
            {
                drawDestRectangle.X = myScreenXY.X;
                drawDestRectangle.Y = myScreenXY.Y;
                drawDestRectangle.Width = spriteWidth;
                drawDestRectangle.Height = spriteHeight;
                //draw using baseHeadingDirection to factor in sprites which don't naturally point up
                spriteBatch.Draw(spritesheet, drawDestRectangle, getSourceRectangle(tileId), tintColor,
                    orientation + baseHeadingDirection, new Vector2(spriteWidth / 2f, spriteHeight / 2f), SpriteEffects.None, 0f);
            }
        }
        
        //sprite-specific functions ------
        //check if it's visible/throw it out if not
        public bool isVisible(Point screenPos, MapCamera camera, Map2D map)
        {
            bool visible = false;


            // The area is widened by one sprite size on each side so sprites partly off screen
            // still draw.
            if (screenPos.X > camera.drawArea.Left - spriteWidth && screenPos.X < camera.drawArea.Right + spriteWidth)
            {
                if (screenPos.Y > camera.drawArea.Top - spriteHeight && screenPos.Y < camera.drawArea.Bottom + spriteHeight)
                {
                    visible = true;
                }
            }
            return visible;
        }
        public Point getScreenPos(MapCamera camera, Map2D map)
        {
            //return screen X and Y
            return camera.screenXYFromMapPos(map, location);
        }
       
        /// <summary>
        /// Tiles are numbered row by row; with 8 tiles per row and 32x64 tiles, tile 10 is row 1,
        /// column 2, giving source (64, 64, 32, 64).
        /// </summary>
        public Rectangle getSourceRectangle(int tileId)
        {
            
            int verticalPos = (int)(Math.Floor((double)tileId / (double)spriteSheetWidth) * spriteHeight);
            int horizontalPos = (int)((tileId - Math.Floor((double)tileId / (double)spriteSheetWidth) * spriteSheetWidth) * spriteWidth);

            return new Rectangle(horizontalPos, verticalPos, spriteWidth, spriteHeight);
        }

        /// <summary>
        /// Centred on location, matching the draw origin at the sprite's centre.
        /// </summary>
        public Rectangle boundingBox()
        {            
            return new Rectangle((int)(location.X - spriteWidth/2), (int)(location.Y - spriteHeight / 2), spriteWidth, spriteHeight);
            
        }

        /// <summary>
        /// Uses the smaller side, e.g. 32x64 gives a 32x32 box.
        /// </summary>
        public Rectangle squareBoundingBox()
        {
            int size = MathHelper.Min(spriteHeight, spriteWidth);
            return new Rectangle((int)(location.X - size / 2), (int)(location.Y - size / 2), size, size);
        }
        
        //not very accurate about 45-ish degree rotation but good enough for testing
        public Rectangle rotatedBoundingBox()
        {
            //orientation isn't exactly the rotation in the world at certain angles due to sprite's shape
            if (orientation < Math.PI / 4 || ((orientation > 3 * Math.PI / 4) && (orientation < 5* Math.PI/4)) 
                                       || orientation > 7 * Math.PI / 4) 
         
            {
                return new Rectangle((int)(location.X - spriteWidth / 2), (int)(location.Y - spriteHeight / 2), spriteWidth, spriteHeight);
            }
            {
                return new Rectangle((int)(location.X - spriteHeight / 2), (int)(location.Y - spriteWidth / 2), spriteHeight, spriteWidth);
            }
        }

        /// <summary>
        /// A square with side equal to the diagonal covers the sprite at any rotation: 32x64 gives
        /// a side of about 71.
        /// </summary>
        public Rectangle boundingBoxExtended()
        {
            //test if sprites in any rotation are colliding - regular bounding boxes won't do as they don't regard rotation
            double diagonalSize = Math.Sqrt(spriteWidth * spriteWidth + spriteHeight * spriteHeight);
            double verificationSize = diagonalSize / 2;
            return new Rectangle((int)(location.X - verificationSize), (int)(location.Y - verificationSize), (int)diagonalSize, (int)diagonalSize);


        }
        

        /// <summary>
        /// Assumes the rectangles overlap; otherwise width or height comes out zero or negative.
        /// </summary>
        public Rectangle intersectionRectangle (Rectangle r1, Rectangle r2)
        {
            //gives the overlap rectangle of two sprites
            //bounding box coords
            Rectangle r3 = new Rectangle();
            if (r1.X > r2.X)
            {
                r3.X = r1.X;
            }
            else
            {
                r3.X = r2.X;
            }

            if (r1.Right < r2.Right)
            {
                r3.Width = (r1.Right - r3.X);
            }
            else
            {
                r3.Width = (r2.Right - r3.X);
            }


            if (r1.Y > r2.Y)
            {
                r3.Y = r1.Y;
            }
            else
            {
                r3.Y = r2.Y;
            }

            if (r1.Bottom < r2.Bottom)
            {
                r3.Height = (r1.Bottom - r3.Y);
            }
            else
            {
                r3.Height = (r2.Bottom - r3.Y);
            }
            


            return r3;




        }

        /// <summary>
        /// Same overlap as intersectionRectangle, then shifted so its origin is r1's top-left
        /// corner.
        /// </summary>
        public Rectangle intersectionRectangleRelR1(Rectangle r1, Rectangle r2)
        {
            //gives the overlap rectangle of two sprites
            //coords are relative to r1 (e.g. smaller rect) instead of the absolute coords in the world
            //this is deliberately not thoroughly checked, but works to postprocess intersectionRectangle()
            //to find rotation area for pixel-accurate collision
            Rectangle r3 = new Rectangle();
            if (r1.X > r2.X)
            {
                r3.X = r1.X;
            }
            else
            {
                r3.X = r2.X;
            }

            if (r1.Right < r2.Right)
            {
                r3.Width = (r1.Right - r3.X);
            }
            else
            {
                r3.Width = (r2.Right - r3.X);
            }


            if (r1.Y > r2.Y)
            {
                r3.Y = r1.Y;
            }
            else
            {
                r3.Y = r2.Y;
            }

            if (r1.Bottom < r2.Bottom)
            {
                r3.Height = (r1.Bottom - r3.Y);
            }
            else
            {
                r3.Height = (r2.Bottom - r3.Y);
            }

            r3.X = r3.X - r1.X;
            r3.Y = r3.Y - r1.Y;



            return r3;




        }


        /// <summary>
        /// Bounds are strict, so a difference exactly equal to tolerance is not a match.
        /// </summary>
        public bool isAtLocation(Vector2 location1, Vector2 location2, float tolerance)
        {
            bool atLocation = false;
            if (location1.X - tolerance < location2.X && location1.X + tolerance > location2.X)
            {
                if (location1.Y - tolerance < location2.Y && location1.Y + tolerance > location2.Y)
                {
                    atLocation = true;
                }
            }
            return atLocation;
        }


       

        /// <summary>
        /// Translates to centerOffset, rotates by angle in radians, then translates back.
        /// </summary>
        private Vector2 rotateSpriteVector(Vector2 vector, Vector2 centerOffset, float angle)
        {
            //standard rotation points around the center of the world,
            //this gives a Vector2 rotated by an angle around a point centerOffste
            Vector2 rotatedVector = new Vector2();
            double translatedX = vector.X - centerOffset.X;
            double translatedY = vector.Y - centerOffset.Y;

            double rotatedX = translatedX * Math.Cos(angle) - translatedY * Math.Sin(angle);
            double rotatedY = translatedX * Math.Sin(angle) + translatedY * Math.Cos(angle);

            rotatedX += centerOffset.X;
            rotatedY += centerOffset.Y;


            rotatedVector.X = (float)rotatedX;
            rotatedVector.Y = (float)rotatedY;


            return rotatedVector;

        }

        /// <summary>
        /// Coarse test on extended boxes first, then each opaque pixel of this tile in the overlap
        /// is rotated into world space and back into the opponent's tile to check its alpha. The
        /// first hit returns true.
        /// </summary>
        public bool collisionWith(int myTileId, Sprite opponent, int opponentTileId) {
            //https://stackoverflow.com/questions/2379329/2d-pixel-perfect-rotation-collision-between-a-circle-and-a-rectangle

            //first step is approximate but fast: bounding boxes extended to cover any rotation.

            bool collision = false;

            if (boundingBoxExtended().Intersects(opponent.boundingBoxExtended()))
            {
                Rectangle iR = intersectionRectangleRelR1(boundingBox(), opponent.boundingBoxExtended());

              
                Rectangle mySpriteRect = getSourceRectangle(myTileId);
                Rectangle oSpriteRect = opponent.getSourceRectangle(opponentTileId);

                Color[] opponentPixels = opponent.myPixels;
                int pixelsFound = 0;


                // The loop limits are clamped to this tile's source rectangle so reads never leave
                // the current frame.
                for (int j = mySpriteRect.Top + iR.Y; j <= MathHelper.Clamp(mySpriteRect.Top + iR.Bottom, mySpriteRect.Top, mySpriteRect.Bottom) - 1; j++)
                {
                    for (int i = mySpriteRect.Left + iR.X; i <= MathHelper.Clamp(mySpriteRect.Left + iR.Right,
                        mySpriteRect.Left, mySpriteRect.Right) - 1; i++)
                    {
                        //in iR, only base image area is inspected, ignoring everything outside the actual sprite image
                        //for background removal anti-aliasing
                        if (myPixels[j * spritesheet.Width + i].A > 0)
                        {
                         
                           //get the pixel this sprite's pixel should be tested against


                                Vector2 inRectLocation = new Vector2(i - mySpriteRect.Left, j - mySpriteRect.Top);
                                // Integer division: odd sizes round the centre down.
                                Vector2 spriteCenterOffset = new Vector2(spriteWidth / 2, spriteHeight / 2);

                                //get rotated location
                                //from that, the distance from opponent's center
                                inRectLocation = rotateSpriteVector(inRectLocation, spriteCenterOffset, orientation + baseHeadingDirection);
                                // Converts the rotated point to a row relative to the opponent's
                                // top edge.
                                int testY = (int)(location.Y - spriteHeight / 2 + (inRectLocation.Y - opponent.location.Y + opponent.spriteHeight / 2));

                                // Early row rejection before the inverse rotation: rows further
                                // from the opponent's centre than half its extended box are out.
                                if (Math.Abs(testY - opponent.spriteHeight / 2) < opponent.boundingBoxExtended().Height / 2)
                                {


                                    int testX = (int)(location.X - spriteWidth/2 + (inRectLocation.X - opponent.location.X + opponent.spriteWidth / 2));

                               
                                    Vector2 inOpponent_RectLocation = new Vector2(testX, testY);

                                    Vector2 opponentSpriteCenterOffset = new Vector2(opponent.spriteWidth / 2, opponent.spriteHeight / 2);

                                    //https://gamedev.stackexchange.com/questions/86755/how-to-calculate-corners-of-a-rotated-rectangle-from-n-angle-the-center-point-a
                                    //(essentially) 360 degree rotations in opposite direction: adding orientations  
                                    inOpponent_RectLocation = rotateSpriteVector(inOpponent_RectLocation, opponentSpriteCenterOffset, 
                                    -(opponent.orientation + opponent.baseHeadingDirection));






                                    //now test whether these are actual coords in the opponent's source rectangle, and if any one pixel is showing in the opponent's graphic


                                    if (inOpponent_RectLocation.X + oSpriteRect.Left > oSpriteRect.Left && inOpponent_RectLocation.X +
                                        oSpriteRect.Left < oSpriteRect.Right)
                                    {
                                        if (inOpponent_RectLocation.Y + oSpriteRect.Top > oSpriteRect.Top && inOpponent_RectLocation.Y + 
                                            oSpriteRect.Top < oSpriteRect.Bottom - 1) 
                                        {

                                            int oY = (int)(inOpponent_RectLocation.Y + oSpriteRect.Top);
                                            int oX = (int)(inOpponent_RectLocation.X + oSpriteRect.Left);

                                            // Index into the opponent's full-sheet pixel array,
                                            // which uses the same row layout as myPixels.
                                            int matchId = oY * opponent.spritesheet.Width + oX;


                                            if (matchId < opponentPixels.Length)
                                            {
                                                if (opponentPixels[matchId].A > 0)
                                                {
                                                    return true;
                                                }



                                            }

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
