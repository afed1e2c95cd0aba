/*
 * Data for one enemy spawn point: position, facing, waypoints, behaviour, character id, how many
 * times it respawns and what triggers it. By default it spawns once, on load.
 */
using Microsoft.Xna.Framework;
using Monogame_networking_test.Sprite_classes;
using System.Collections.Generic;

namespace Monogame_networking_test.Map_classes
{
    public class SpawnLocation
    {
        public Vector2 location = new Vector2();
        public List<Vector2> waypoints = new List<Vector2>();
        public int respawnTimes = 1;
        public BadGuyCharacter.behaviourTypes behaviour;
        public int characterId;
        public float orientation;
        public enum spawnTriggers
        {
            load = 0, vicinity = 1, objectBroken = 2
        };
        public spawnTriggers trigger = spawnTriggers.load;
        public object trigObject;
    }
}
