/*
 * Keeps the list of connected players and draws them all; each player is built from templatePlayer
 * and tagged with its client address.
 */
using System.Collections.Generic;
using System.Net;
using Microsoft.Xna.Framework.Content;
using Monogame_networking_test.Map_classes;

namespace Monogame_networking_test.Sprite_classes
{
    public class PlayerCollection
    {
        public PlayerCharacter templatePlayer = new PlayerCharacter();
        public List<PlayerCharacter> players = new List<PlayerCharacter>();

        /// <summary>
        /// A new player takes the template's walk and current animations and its sprite through
        /// copyFrom, so the template must be set up first.
        /// </summary>
        public void add(IPAddress ip)
        {
            PlayerCharacter temp = new PlayerCharacter();
            temp.clientIP = ip;
            temp.copyFrom(this.templatePlayer);
            players.Add(temp);
        }
        /// <summary>
        /// Loads content for the template only; players made by add get no loadContent call here.
        /// </summary>
        public void loadContent(ContentManager content)
        {
            this.templatePlayer.loadContent(content);
        }

        public void draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, MapCamera camera, Map2D map)
        {
            foreach (PlayerCharacter temp in this.players)
            {
                temp.draw(spriteBatch, camera, map, false);
            }
        }
    }
}
