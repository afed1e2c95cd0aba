/*
 * Bundles what one playable level needs: the map, player and enemy templates, spawn points, gun
 * and item definitions, decorations, terminal, briefing and ambient sounds. loadContent must run
 * first, since initGame copies the loaded player template, takes the first gun definition and
 * prepares the ambience instances loadContent created. update is then called each frame to step
 * the map, decorations and ambient sound, and draw is called once per decoration layer. addBadGuys
 * fills badGuyTemplates with hard-coded enemies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Sprite_classes;
using Monogame_networking_test.Terminal;
using Microsoft.Xna.Framework.Audio;

namespace Monogame_networking_test.Map_classes
{
    public class Level
    {

        public Map2D map = new Map2D();
      

        public PlayerCharacter playerTemplate;
        public List<BadGuyCharacter> badGuyTemplates = new List<BadGuyCharacter>();
        public List<SpawnLocation> spawnLocations = new List<SpawnLocation>();

        public GunCollection gunDefinitions = new GunCollection();
        public InGameTerminal terminal = new InGameTerminal();
        public ItemCollection itemDefinitions = new ItemCollection();

        public string mapName = "map.lvl";
        public DecorationCollection decorations = new DecorationCollection();



        public string speechLevelCleared;
        public string briefingText;

        /// <summary>
        /// Decides on each update whether the random ambience sound starts.
        /// </summary>
        Random _rand = new Random();


        private string _sndAmbienceName;
        /// <summary>
        /// Content asset name of the looping background sound; null or empty means the level has
        /// none and its instance stays null.
        /// </summary>
        public string sndAmbienceName
        {
            get { return _sndAmbienceName; }
            set { _sndAmbienceName = value; }
        }
        SoundEffect _sndAmbience;
        SoundEffectInstance _sndAmbienceInstance;

        private string _sndAmbienceRandomName;
        /// <summary>
        /// Asset name of the occasional one-shot sound; null or empty disables it.
        /// </summary>
        public string sndAmbienceRandomName
        {
            get { return _sndAmbienceRandomName; }
            set { _sndAmbienceRandomName = value; }
        }
        SoundEffect _sndAmbienceRandom;
        SoundEffectInstance _sndAmbienceRandomInstance;


        public Message briefingMessage;
        public Level()
        {
            map = new Map2D();
        }

        public void loadContent(ContentManager content, MapCamera camera)
        {
            map.loadContent(content);

            if (playerTemplate != null)
            {
                playerTemplate.loadPlayerContent(content);
            }
            foreach (BadGuyCharacter badGuy in badGuyTemplates)
            {
                badGuy.loadContent(content);
            }
            // Item definitions are loaded before being given to the map, so the map receives them
            // with their content in place.
            itemDefinitions.loadContent(content);
            map.assignItemTileSet(itemDefinitions);
            gunDefinitions.loadContent(content);
            terminal.loadContent(content);

            if (_sndAmbienceName != null && _sndAmbienceName != "")
            {
                _sndAmbience = content.Load<SoundEffect>(_sndAmbienceName);
                _sndAmbienceInstance = _sndAmbience.CreateInstance();
            }

            if (_sndAmbienceRandomName != null && _sndAmbienceRandomName != "")
            {
                _sndAmbienceRandom = content.Load<SoundEffect>(_sndAmbienceRandomName);
                _sndAmbienceRandomInstance = _sndAmbienceRandom.CreateInstance();
            }
            // With an empty tile sheet name the decoration sheet and explosion sound stay
            // unloaded, and a later DecorationCollection.add throws on the null sound.
            if (decorations.tileSheetName != "")
            {
                decorations.loadContent(content);
            }

            // The briefing uses a fixed background asset and font; only its text comes from the
            // level.
            briefingMessage = new Message(briefingText, "terminal_HUD_bkg800x600_1-02", "SpriteFont1");
            briefingMessage.loadContent(content, camera);
        }

        public void initGame(PlayerCharacter player, BadGuys badGuys, MapCamera camera)
        {
            // Needs playerTemplate set and gunDefinitions holding at least one gun; the player
            // starts with hasGun false even though a copy of the first gun is assigned.
            player.copyFrom(playerTemplate);
            //instead of instantiating it, copy it so it can be overwritten later
            player.gun = new Gun(gunDefinitions.guns[0]);
            player.hasGun = false;
            player.setWalkingAnim();
            // Each call spawns every load-triggered spawn point once and lowers its respawnTimes
            // by one, so running initGame twice on the same level spawns them again and lowers the
            // count twice.
            foreach (SpawnLocation spawn in spawnLocations)
            {
                //spawn every spawner set up to "load" anew
                //(entities in basic .lvl loading are automatically spawned with load trigger set up)
                if (spawn.trigger == SpawnLocation.spawnTriggers.load)
                {
                    badGuys.spawn(spawn, badGuyTemplates);
                    spawn.respawnTimes--;
                }
                if (camera.isVisible(camera.screenXYFromMapPos(map, spawn.location), map))
                {
                    //not sure what could be spawned this way, but space is left open for future functionality
                }

            }

            //center on player (uses map size
            camera.centerOnPlayer(player);


            //sounds
            //needs to be set here instead of when we load this level. For level progress save files
            //to only play the current level sound
            if (_sndAmbienceInstance != null)
            {
                // Play then Pause leaves the looping ambience ready but silent; update resumes it
                // each frame through ambientSounds.
                _sndAmbienceInstance.IsLooped = true;
                _sndAmbienceInstance.Play();
                _sndAmbienceInstance.Pause();
            }
            if (_sndAmbienceRandomInstance != null)
            {
                // Not looped, so each trigger in ambientSounds plays the random sound once.
                _sndAmbienceRandomInstance.IsLooped = false;
            }

        }
        public void update(MapCamera camera, PlayerCharacter player, BadGuys BadGuys, int menuHeight)
        {
            map.update(camera, player, BadGuys, menuHeight, this);
            decorations.update();
            ambientSounds(true);
        }
        /// <summary>
        /// With play true, resumes the looping sound and starts the random one with a chance of
        /// about 0.0008 per call; at 60 updates a second that averages one start per 1250 updates,
        /// roughly every 21 seconds. With play false both instances pause.
        /// </summary>
        private void ambientSounds(bool play)
        {
            if (play)
            {
                if (_sndAmbienceInstance != null)
                {
                    _sndAmbienceInstance.Resume();
                }
                if (_sndAmbienceRandomInstance != null)
                {
                    if (_rand.NextDouble() > 0.9992f)
                    {
                        _sndAmbienceRandomInstance.Play();
                    }
                }
            }
            else
            {
                if (_sndAmbienceInstance != null)
                {
                    _sndAmbienceInstance.Pause();
                }
                if (_sndAmbienceRandomInstance != null)
                {
                    _sndAmbienceRandomInstance.Pause();
                }
            }
        }
        public void draw(SpriteBatch spriteBatch, MapCamera camera, DecorativeAnim.decorationDrawOrder drawOrder)
        {
            decorations.draw(spriteBatch, camera, map, drawOrder);
        }
        

        /// <summary>
        /// Builds two hard-coded enemy templates that walk the same six waypoints and start on the
        /// first. Frames index an 8-tile-wide sheet at the Sprite default 32x64 tile size, so walk
        /// frames 0 to 2 sit in row 0, wounded 16 to 18 in row 2, and dying 32 to 47 fill rows 4
        /// and 5; frame 16 is source rectangle (0, 128, 32, 64).
        /// </summary>
        public void addBadGuys()
        {
            BadGuyCharacter badGuy1 = new BadGuyCharacter();

            badGuy1.sndWalkName = "step_cloth1";
            badGuy1.sndWalkPitch = 1;
            badGuy1.sndRunName = "step_cloth2";
            badGuy1.sndHurtName = "sndPlayerHurt";
            badGuy1.sndDiesName = "sndPlayerDies";

            badGuy1.sprite.spriteSheetName = "scorpionSpriteSheet";
            badGuy1.sprite.spriteSheetWidth = 8;
            badGuy1.sprite.spriteSheetHeight = 6;
            // Adds a quarter turn to orientation when drawing and in pixel collision.
            badGuy1.sprite.baseHeadingDirection = (float)Math.PI / 2;

            //body/turret
            badGuy1.walkAnim = new AnimDefinition(0, 2, 0.07f);
            badGuy1.woundedAnim = new AnimDefinition(16, 18, 0.07f);
            badGuy1.dyingAnim = new AnimDefinition(32, 47, 0.15f);


            badGuy1.walkSpeed = 1;
            badGuy1.woundedSpeedMod = 0.5f;
            badGuy1.behaviour = BadGuyCharacter.behaviourTypes.waypoints;
            badGuy1.wayPoints.Add(new Vector2(100, 300));
            badGuy1.wayPoints.Add(new Vector2(100, 150));
            badGuy1.wayPoints.Add(new Vector2(200, 350));
            badGuy1.wayPoints.Add(new Vector2(400, 350));
            badGuy1.wayPoints.Add(new Vector2(400, 400));
            badGuy1.wayPoints.Add(new Vector2(550, 400));
            badGuy1.life = 2;
            badGuy1.sprite.location = badGuy1.wayPoints[0];


            //gun
            badGuy1.gun.sprite.spriteSheetName = "gun1";
            // A 1x1 sheet holds a single frame, tile 0.
            badGuy1.gun.sprite.spriteSheetWidth = 1;
            badGuy1.gun.sprite.spriteSheetHeight = 1;



            // The second Add below inserts the same object again, not a copy, so both entries
            // share all state.
            badGuyTemplates.Add(badGuy1);

            //add the exact same thing twice        
            badGuyTemplates.Add(badGuy1);




            BadGuyCharacter badGuy2 = new BadGuyCharacter();

            //moving turret
            badGuy2.sndWalkName = "step_cloth1";
            badGuy2.sndWalkPitch = 1;
            badGuy2.sndRunName = "step_cloth2";
            badGuy2.sndHurtName = "sndPlayerHurt";
            badGuy2.sndDiesName = "sndPlayerDies";

            badGuy2.sprite.spriteSheetName = "scorpionSpriteSheet";
            badGuy2.sprite.spriteSheetWidth = 8;
            badGuy2.sprite.spriteSheetHeight = 6;
            badGuy2.sprite.baseHeadingDirection = (float)Math.PI / 2;

            //body/turret
            badGuy2.walkAnim = new AnimDefinition(16, 18, 0.07);
            badGuy2.currentAnim.currentAnimPosition = 18;
            // walkAnim above and woundedAnim use the same frames 16 to 18, so this enemy shows the
            // wounded frames while walking.
            badGuy2.woundedAnim = new AnimDefinition(16, 18, 0.07);
            badGuy2.dyingAnim = new AnimDefinition(32, 47, 0.15);


            badGuy2.walkSpeed = 1;
            badGuy2.woundedSpeedMod = 0.5f;
            badGuy2.behaviour = BadGuyCharacter.behaviourTypes.waypoints;
            badGuy2.wayPoints.Add(new Vector2(100, 300));
            badGuy2.wayPoints.Add(new Vector2(100, 150));
            badGuy2.wayPoints.Add(new Vector2(200, 350));
            badGuy2.wayPoints.Add(new Vector2(400, 350));
            badGuy2.wayPoints.Add(new Vector2(400, 400));
            badGuy2.wayPoints.Add(new Vector2(550, 400));
            badGuy2.life = 2;
            badGuy2.sprite.location = badGuy2.wayPoints[0];


            //gun
            badGuy2.gun.sprite.spriteSheetName = "gun1";
            badGuy2.gun.sprite.spriteSheetWidth = 1;
            badGuy2.gun.sprite.spriteSheetHeight = 1;

 
            badGuyTemplates.Add(badGuy2);
        }

        

    }

}
