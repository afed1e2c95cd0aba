/*
 * Makes a map item act as a switch that drives other items by target id. operated handles a press:
 * if the timer has run out, it flips state and then either ends the level or opens or closes every
 * targeted door and blows up targeted terminals, after which it starts the timer. update, called
 * once per item update, shows the on tile while the timer counts down and resets to off when it
 * reaches zero.
 */
using Monogame_networking_test.Framework;
using System.Collections.Generic;

namespace Monogame_networking_test.Map_classes
{
    public class Switchable
    {
        public enum switchTypes { button, area };

        public bool isSwitch;
        public switchTypes type = switchTypes.button;
        public List<int> targets = new List<int>();
        public bool state = false;
        /// <summary>
        /// Number of update calls the switch stays on after a press; operated ignores presses
        /// during that time.
        /// </summary>
        private int setTime = 200;
        private int switchTimer = 0;

        public int tileIdOn;
        public int tileIdOff;
        public int tileId;

        public string nextLevelName;

        public void update(Level level)
        {
            if (switchTimer > 0)
            {
                tileId = tileIdOn;
                switchTimer -= 1;
            }
            else
            {
                tileId = tileIdOff;
                // Because state is cleared here, a press after the timer runs out flips state from
                // false to true, provided update has run with the timer at zero.
                state = false;
            }
        }

        public GameFramework.mode operated(Level level, GameStory story)
        {
            GameFramework.mode nextMode = GameFramework.mode.noChange;

            if (switchTimer <= 0)
            {
                state = !state;
                if (targets.Count > 0)
                {
                    // A first target of 999999 ends the level instead of toggling: a non-empty
                    // nextLevelName becomes the story's next level, and the timer is not started.
                    if (targets[0] == 999999)
                    {
                        if (nextLevelName != "")
                            story.nextLevel = nextLevelName;
                        return GameFramework.mode.levelFinished;
                    }
                    else
                        toggle(level);

                    // Set only when there are targets; with an empty list, the press just flips
                    // state and the next update clears it.
                    switchTimer = setTime;
                }
            }

            return nextMode;
        }

        /// <summary>
        /// Scans every cell inside mapHeight by mapWidth. Slide doors move toward open or closed
        /// unless already there, other doors snap to the end state with autoClose off, and targeted
        /// items without a door are blown up only if they are terminals.
        /// </summary>
        private void toggle(Level level)
        {
            for (int i = 0; i <= level.map.mapHeight - 1; i++)
            {
                for (int j = 0; j <= level.map.mapWidth - 1; j++)
                {
                    MapCell cell = level.map.rows[i].items[j];
                    if (cell.hasItem)
                    {
                        if (targets.Contains(cell.item.targetId))
                        {
                            if (cell.item.hasDoor)
                            {
                                if (cell.item.door.type == MapDoor.doorType.slide)
                                {
                                    if (state)
                                    {
                                        if (cell.item.door.state != MapDoor.doorState.open)
                                            cell.item.door.state = MapDoor.doorState.opening;
                                    }
                                    else
                                    {
                                        if (cell.item.door.state != MapDoor.doorState.closed)
                                            cell.item.door.state = MapDoor.doorState.closing;
                                    }
                                }
                                else
                                {
                                    if (state)
                                    {
                                        cell.item.door.state = MapDoor.doorState.open;
                                        cell.item.door.autoClose = false;
                                    }
                                    else
                                    {
                                        cell.item.door.state = MapDoor.doorState.closed;
                                        cell.item.door.autoClose = false;
                                    }
                                }
                            }
                            else
                            {
                                if (cell.item.isTerminal)
                                {
                                    cell.item.blowTerminal(level);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
