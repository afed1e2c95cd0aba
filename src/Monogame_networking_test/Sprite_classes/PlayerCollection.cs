/*
 * Keeps a template player and one PlayerCharacter per network client. add builds each new player
 * from the client's IP and ID and copies the template's look, life and sound names. Only the
 * template loads content. The copied sprite shares the template's texture reference, so load the
 * template before adding players. draw renders every listed player in turn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Monogame_networking_test.Map_classes;
using System.Collections.Generic;
using System.Net;

namespace Monogame_networking_test.Sprite_classes
{
    public class PlayerCollection
    {
        public PlayerCharacter templatePlayer = new PlayerCharacter();
        public List<PlayerCharacter> players = new List<PlayerCharacter>();

        public void add(IPAddress ip, long ID)
        { 
            PlayerCharacter newPlayer = new PlayerCharacter();
            newPlayer.clientIP = ip;
            newPlayer.uniqueID = ID;
            newPlayer.copyFrom(templatePlayer);
            players.Add(newPlayer);
        }

        public void loadContent(ContentManager content)
        {
            templatePlayer.loadContent(content);
        }

        public void draw(SpriteBatch spriteBatch, MapCamera camera, Map2D map)
        {
            foreach (PlayerCharacter player in players)
            {
                player.draw(spriteBatch, camera, map, false);
            }
        }
    }
}
