/*
 * Holds lists of menu items with their images, fonts and XACT audio, and turns gamepad or keyboard
 * input into a selected list, a hovered item and a chosen item. The caller runs Update each frame
 * with the elapsed seconds, then Draw. While a direction is held, Update moves the selection at
 * most once per updateRate milliseconds. It also recomputes each item's HOVER or NORMAL state,
 * plays an item's select cue when it enters hover, and records a confirm press as the chosen
 * index. The name lookups and the enable, disable and text setters all work on the same
 * menuItemLists that Update and Draw read, and Unload releases the audio objects and content.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AUX_LIBRARY;

namespace GUI_ELEMENTS
{
    public class MENU_MANAGER
    {
        /// <summary>
        /// Created from the game's service container; Unload calls its Unload, so any assets loaded
        /// through it are released with this manager.
        /// </summary>
        public ContentManager content;
        /// <summary>
        /// Shared by both drawing passes in Draw, which wrap it in a single Begin/End pair.
        /// </summary>
        public SpriteBatch spriteBatch;

        // Lists
        ///////////////////////////////////////////////////////////////////////
        public List<ITEM_IMAGE> imagesList;
        /// <summary>
        /// Indexed by each element's textFontIndex in Draw and GetItemTextSize, so the order in
        /// which fonts are added fixes which index means which font.
        /// </summary>
        public List<SpriteFont> fontsList;
        /// <summary>
        /// Methods taking a listIndex index this list directly with no range check, so the index
        /// must lie in 0..Count-1. Update also needs at least one list, since it reads
        /// menuItemLists[selectedListIndex] after clamping.
        /// </summary>
        public List<MENU_ITEM_LIST> menuItemLists;
        /// <summary>
        /// Decides whether Left/Right or Up/Down moves between lists, while each list's own
        /// itemSelectionMode decides what moves between its items. When both use the same mode, one
        /// press moves both the list and the item in one update.
        /// </summary>
        public SelectionModes itemListSelectionMode;
        /// <summary>
        /// Kept in 0..Count-1 by the clamp in Update; only this list shows state images and can
        /// hold a chosen item.
        /// </summary>
        public int selectedListIndex;

        // Audio members 
        ///////////////////////////////////////////////////////////////////////
        public AudioEngine audioEngine;
        /// <summary>
        /// Used in Update to play an element's onSelectCue by name.
        /// </summary>
        public SoundBank soundBank;
        public WaveBank waveBank;

        // Control members
        ////////////////////////////////////////////////////////////////////////////
        public GamePadState currentPadState;
        /// <summary>
        /// Read fresh on every Update call, even when the repeat interval has not yet passed.
        /// </summary>
        public KeyboardState currentKeyboardState;

        /// <summary>
        /// Snapshot from the previous Update call, compared with the current one so that confirm
        /// fires on the release of A or Enter rather than while it is held.
        /// </summary>
        public GamePadState oldPadState;
        public KeyboardState oldKeyboardState;


        // Time members
        //////////////////////////////////////////////////////////////////////////////
        public float updateRate;
        /// <summary>
        /// Counts up in milliseconds (timeDelta seconds times 1000) until it reaches updateRate.
        /// Update also sets it straight to updateRate when no direction is held, so a fresh press
        /// acts at once and only a held direction waits between steps.
        /// </summary>
        public float elapsedTimeSinceLastUpdate;

        /// <summary>
        /// Builds the content manager and sprite batch and starts with empty lists, a 200 ms repeat
        /// interval and list 0 selected. It then loads the XACT engine, wave bank and sound bank
        /// from the given file names under Content\AUDIO\.
        /// </summary>
        public MENU_MANAGER(ref GraphicsDeviceManager graphics, GameServiceContainer services, string XACT_file, string waveBankFile, string soundBankFile)
        {
            content = new ContentManager(services);
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            imagesList = new List<ITEM_IMAGE>();
            menuItemLists = new List<MENU_ITEM_LIST>();
            fontsList = new List<SpriteFont>();

            // 200 ms means a held direction steps the selection about five times a second.
            updateRate = 200.0f;
            elapsedTimeSinceLastUpdate = 0.0f;

            // The engine must exist before either bank, since both banks are built on it.
            audioEngine = new AudioEngine(@"Content\AUDIO\" + XACT_file);
            waveBank = new WaveBank(audioEngine, @"Content\AUDIO\" + waveBankFile);
            soundBank = new SoundBank(audioEngine, @"Content\AUDIO\" + soundBankFile);
        }

        /// <summary>
        /// Disables the named item; an unknown name does nothing. If the item was selected, the
        /// selection moves to the nearest enabled item after it, else the nearest before it, else
        /// to -1. Example: enabled pattern [yes, no, yes, no] with item 2 selected and disabled:
        /// the forward scan checks 2 and 3 with no hit, then the backward scan checks 2, 1, 0 and
        /// selects 0.
        /// </summary>
        public void DisableItem(int listIndex, string itemName)
        {
            int index = GetItemIndex(listIndex, itemName);

            if (index > -1)
            {
                menuItemLists[listIndex].elements[index].enabled = false;

                if (menuItemLists[listIndex].selectedItemIndex == index)
                {
                    bool done = false;

                    // The scan starts at index itself, which is already disabled, so any hit lies
                    // strictly after it.
                    for (int i = index; i < menuItemLists[listIndex].elements.Count; i++)
                    {
                        if (menuItemLists[listIndex].elements[i].enabled)
                        {
                            menuItemLists[listIndex].selectedItemIndex = i;
                            done = true;
                            break;
                        }
                    }

                    if (!done)
                    {
                        for (int i = index; i >= 0; i--)
                        {
                            if (menuItemLists[listIndex].elements[i].enabled)
                            {
                                menuItemLists[listIndex].selectedItemIndex = i;
                                done = true;
                                break;
                            }
                        }
                    }

                    if (!done)
                    {
                        // -1 marks a list with nothing selectable. The next processed Update
                        // clamps it back to 0, and the selected-name getters must not be called
                        // while it is -1, since they index with it.
                        menuItemLists[listIndex].selectedItemIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Only clears the disabled flag; the selection is not moved onto the re-enabled item.
        /// </summary>
        public void EnableItem(int listIndex, string itemName)
        {
            int index = GetItemIndex(listIndex, itemName);

            if (index > -1)
            {
                menuItemLists[listIndex].elements[index].enabled = true;
            }
        }

        /// <summary>
        /// Replaces the shown text of the named item, and an unknown name changes nothing. Unlike
        /// the other setters, the argument order here is text, name, then list index.
        /// </summary>
        public void SetItemText(string text, string itemName, int listIndex)
        {
            int index = GetItemIndex(listIndex, itemName);

            if (index > -1)
            {
                menuItemLists[listIndex].elements[index].text = text;
            }
        }

        public int GetItemsCount(int listIndex)
        {
            return menuItemLists[listIndex].elements.Count;
        }

        /// <summary>
        /// Top-left corner of the rectangle that Draw draws the item's image into.
        /// </summary>
        public Vector2 GetItemPosition(int listIndex, int itemIndex)
        {
            return new Vector2(menuItemLists[listIndex].elements[itemIndex].destinationRectangle.X, menuItemLists[listIndex].elements[itemIndex].destinationRectangle.Y);
        }

        public Vector2 GetItemSize(int listIndex, int itemIndex)
        {
            return new Vector2(menuItemLists[listIndex].elements[itemIndex].destinationRectangle.Width, menuItemLists[listIndex].elements[itemIndex].destinationRectangle.Height);
        }

        /// <summary>
        /// Width and height of the item's current text in its own font, as SpriteFont.MeasureString
        /// reports them.
        /// </summary>
        public Vector2 GetItemTextSize(int listIndex, int itemIndex)
        {
            return fontsList[menuItemLists[listIndex].elements[itemIndex].textFontIndex].MeasureString(menuItemLists[listIndex].elements[itemIndex].text);
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name, where the first match wins when names
        /// repeat. The -1 for not found is treated by every caller here as do nothing.
        /// </summary>
        public int GetItemIndex(int listIndex, string itemName)
        {
            for (int i = 0; i < menuItemLists[listIndex].elements.Count; i++)
            {
                if (menuItemLists[listIndex].elements[i].name == itemName)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Name of the hovered item in the currently selected list.
        /// </summary>
        public string GetSelectedItemName()
        {
            return menuItemLists[selectedListIndex].elements[menuItemLists[selectedListIndex].selectedItemIndex].name;
        }

        /// <summary>
        /// Returns the text LIST_NOT_FOUND rather than throwing when no list has that name, so
        /// callers compare against that string.
        /// </summary>
        public string GetSelectedItemName(string listName)
        {
            int index = GetListIndex(listName);

            if (index == -1)
            {
                return "LIST_NOT_FOUND";
            }

            return menuItemLists[index].elements[menuItemLists[index].selectedItemIndex].name;
        }

        public string GetSelectedListName()
        {
            return menuItemLists[selectedListIndex].listName;
        }

        /// <summary>
        /// Returns the text NULL when nothing was confirmed. A chosen index lasts only one
        /// processed update, because Update sets it back to -1 unless the confirm release happens
        /// in that same update.
        /// </summary>
        public string GetChoosenItemName()
        {
            if (menuItemLists[selectedListIndex].choosenItemIndex == -1)
            {
                return "NULL";
            }

            return menuItemLists[selectedListIndex].elements[menuItemLists[selectedListIndex].choosenItemIndex].name;
        }

        /// <summary>
        /// -1 means no confirm happened in the last processed update.
        /// </summary>
        public int GetChoosenItemIndex()
        {
            return menuItemLists[selectedListIndex].choosenItemIndex;
        }

        /// <summary>
        /// Same first-match, -1-if-absent search as GetItemIndex, over list names.
        /// </summary>
        public int GetListIndex(string listName)
        {
            for (int i = 0; i < menuItemLists.Count; i++)
            {
                if (menuItemLists[i].listName == listName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same first-match, -1-if-absent search, over image names.
        /// </summary>
        public int GetImageIndex(string imageName)
        {
            for (int i = 0; i < imagesList.Count; i++)
            {
                if (imagesList[i].name == imageName)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Reads input and, once the repeat interval has passed, moves the list and item selection,
        /// refreshes item states and records a confirm. It then resets the interval when no
        /// direction is held and updates every list's positions. timeDelta is in seconds, as the
        /// times-1000 conversion shows.
        /// </summary>
        public void Update(float timeDelta)
        {
            // Update states
            oldPadState = currentPadState;
            // Runs before the new states are read, so old and current differ by exactly one call.
            oldKeyboardState = currentKeyboardState;

            // Get the new state of the controller
            PlayerIndex playerIndexInControl = PlayerIndex.One;

            // Of the four pads, the highest-numbered one that AuxLibrary reports as not at rest is
            // read; with all at rest, PlayerIndex.One is read.
            for (int i = 0; i < 4; i++)
            {
                if (!AuxLibrary.GamepadIsAtRest((PlayerIndex)i))
                {
                    playerIndexInControl = (PlayerIndex)i;
                }
            }

            currentPadState = GamePad.GetState(playerIndexInControl);
            currentKeyboardState = Keyboard.GetState();

            // Check if is time to update the states
            if (elapsedTimeSinceLastUpdate >= updateRate)
            {
                // Resetting here makes a held direction wait a full updateRate before its next
                // step.
                elapsedTimeSinceLastUpdate = 0.0f;

                // Update Menu Item Lists
                ///////////////////////////////////////////////////////////////////////
                if (itemListSelectionMode == SelectionModes.LEFT_RIGHT)
                {
                    // Any of the D-pad, the left stick or the arrow key counts, and the stick
                    // counts on any positive reading that GamePad.GetState returns.
                    if (currentPadState.DPad.Right == ButtonState.Pressed || currentPadState.ThumbSticks.Left.X > 0.0f || currentKeyboardState.IsKeyDown(Keys.Right))
                    {
                        selectedListIndex++;
                    }
                    else if (currentPadState.DPad.Left == ButtonState.Pressed || currentPadState.ThumbSticks.Left.X < 0.0f || currentKeyboardState.IsKeyDown(Keys.Left))
                    {
                        selectedListIndex--;
                    }
                }
                else if (itemListSelectionMode == SelectionModes.UP_DOWN)
                {
                    // Up lowers the index, so in this mode lists run top to bottom, while in
                    // LEFT_RIGHT mode Right raises it.
                    if (currentPadState.DPad.Up == ButtonState.Pressed || currentPadState.ThumbSticks.Left.Y > 0.0f || currentKeyboardState.IsKeyDown(Keys.Up))
                    {
                        selectedListIndex--;
                    }
                    else if (currentPadState.DPad.Down == ButtonState.Pressed || currentPadState.ThumbSticks.Left.Y < 0.0f || currentKeyboardState.IsKeyDown(Keys.Down))
                    {
                        selectedListIndex++;
                    }
                }

                // Clamps rather than wraps, so pressing past either end keeps the first or last
                // list. With 3 lists, index 3 becomes 2 and -1 becomes 0.
                if (selectedListIndex >= menuItemLists.Count)
                {
                    selectedListIndex = menuItemLists.Count - 1;
                }
                else if (selectedListIndex < 0)
                {
                    selectedListIndex = 0;
                }

                // Update the list items
                ////////////////////////////////////////////////////////////////
                if (menuItemLists[selectedListIndex].itemSelectionMode == SelectionModes.LEFT_RIGHT)
                {
                    if (currentPadState.DPad.Right == ButtonState.Pressed || currentPadState.ThumbSticks.Left.X > 0.0f || currentKeyboardState.IsKeyDown(Keys.Right))
                    {
                        // Increment the selected item index
                        if (menuItemLists[selectedListIndex].selectedItemIndex + 1 < menuItemLists[selectedListIndex].elements.Count)
                        {

                            menuItemLists[selectedListIndex].selectedItemIndex++;

                            // Landing on a disabled item starts a forward search for the next
                            // enabled one.
                            if (!menuItemLists[selectedListIndex].elements[menuItemLists[selectedListIndex].selectedItemIndex].enabled)
                            {
                                int index = menuItemLists[selectedListIndex].selectedItemIndex;
                                int start = menuItemLists[selectedListIndex].selectedItemIndex;
                                int last = menuItemLists[selectedListIndex].elements.Count;
                                bool done = false;

                                // Example: enabled pattern [yes, no, no, yes] with item 0
                                // selected: Right lands on 1, the scan skips 1 and 2 and selects
                                // 3.
                                for (int i = start; i < last; i++)
                                {
                                    if (menuItemLists[selectedListIndex].elements[i].enabled)
                                    {
                                        done = true;
                                        index = i;
                                        break;
                                    }
                                }

                                // With no enabled item ahead, the index steps back to the one
                                // before the disabled item, which is where the selection was.
                                // Example: pattern [yes, yes, no, no] with item 1 selected: Right
                                // goes to 2, the scan finds nothing, and 2 - 1 = 1 keeps the
                                // selection.
                                if (!done)
                                {
                                    index--;
                                }

                                menuItemLists[selectedListIndex].selectedItemIndex = index;
                            }
                        }

                        menuItemLists[selectedListIndex].choosenItemIndex = -1;
                    }
                    else if (currentPadState.DPad.Left == ButtonState.Pressed || currentPadState.ThumbSticks.Left.X < 0.0f || currentKeyboardState.IsKeyDown(Keys.Left))
                    {
                        // Decrement the selected item index
                        if (menuItemLists[selectedListIndex].selectedItemIndex - 1 >= 0)
                        {

                            menuItemLists[selectedListIndex].selectedItemIndex--;

                            if (!menuItemLists[selectedListIndex].elements[menuItemLists[selectedListIndex].selectedItemIndex].enabled)
                            {
                                int index = menuItemLists[selectedListIndex].selectedItemIndex;
                                int start = menuItemLists[selectedListIndex].selectedItemIndex;
                                int first = 0;
                                bool done = false;

                                for (int i = start; i >= first; i--)
                                {
                                    if (menuItemLists[selectedListIndex].elements[i].enabled)
                                    {
                                        done = true;
                                        index = i;
                                        break;
                                    }
                                }

                                // Mirror of the forward case: with nothing enabled before, index +
                                // 1 returns to the item that was selected.
                                if (!done)
                                {
                                    index++;
                                }

                                menuItemLists[selectedListIndex].selectedItemIndex = index;
                            }
                        }

                        menuItemLists[selectedListIndex].choosenItemIndex = -1;
                    }
                }
                else if (menuItemLists[selectedListIndex].itemSelectionMode == SelectionModes.UP_DOWN)
                {
                    // In UP_DOWN lists, Up moves toward index 0 and Down toward the end, using the
                    // same skip-disabled searches as Left and Right.
                    if (currentPadState.DPad.Up == ButtonState.Pressed || currentPadState.ThumbSticks.Left.Y > 0.0f || currentKeyboardState.IsKeyDown(Keys.Up))
                    {
                        // Decrement the selected item index
                        if (menuItemLists[selectedListIndex].selectedItemIndex - 1 >= 0)
                        {

                            menuItemLists[selectedListIndex].selectedItemIndex--;

                            if (!menuItemLists[selectedListIndex].elements[menuItemLists[selectedListIndex].selectedItemIndex].enabled)
                            {
                                int index = menuItemLists[selectedListIndex].selectedItemIndex;
                                int start = menuItemLists[selectedListIndex].selectedItemIndex;
                                int first = 0;
                                bool done = false;

                                for (int i = start; i >= first; i--)
                                {
                                    if (menuItemLists[selectedListIndex].elements[i].enabled)
                                    {
                                        done = true;
                                        index = i;
                                        break;
                                    }
                                }

                                if (!done)
                                {
                                    index++;
                                }

                                menuItemLists[selectedListIndex].selectedItemIndex = index;
                            }
                        }

                        menuItemLists[selectedListIndex].choosenItemIndex = -1;
                    }
                    else if (currentPadState.DPad.Down == ButtonState.Pressed || currentPadState.ThumbSticks.Left.Y < 0.0f || currentKeyboardState.IsKeyDown(Keys.Down))
                    {
                        // Increment the selected item index
                        if (menuItemLists[selectedListIndex].selectedItemIndex + 1 < menuItemLists[selectedListIndex].elements.Count)
                        {

                            menuItemLists[selectedListIndex].selectedItemIndex++;

                            if (!menuItemLists[selectedListIndex].elements[menuItemLists[selectedListIndex].selectedItemIndex].enabled)
                            {
                                int index = menuItemLists[selectedListIndex].selectedItemIndex;
                                int start = menuItemLists[selectedListIndex].selectedItemIndex;
                                int last = menuItemLists[selectedListIndex].elements.Count;
                                bool done = false;

                                for (int i = start; i < last; i++)
                                {
                                    if (menuItemLists[selectedListIndex].elements[i].enabled)
                                    {
                                        done = true;
                                        index = i;
                                        break;
                                    }
                                }

                                if (!done)
                                {
                                    index--;
                                }

                                menuItemLists[selectedListIndex].selectedItemIndex = index;
                            }
                        }

                        menuItemLists[selectedListIndex].choosenItemIndex = -1;
                    }
                }

                // Brings back an index set out of range by other methods, such as the -1 that
                // DisableItem leaves when every item is off, which becomes 0 here.
                if (menuItemLists[selectedListIndex].selectedItemIndex >= menuItemLists[selectedListIndex].elements.Count)
                {
                    menuItemLists[selectedListIndex].selectedItemIndex = menuItemLists[selectedListIndex].elements.Count - 1;
                }
                else if (menuItemLists[selectedListIndex].selectedItemIndex < 0)
                {
                    menuItemLists[selectedListIndex].selectedItemIndex = 0;
                }

                // Update Menu Item states
                /////////////////////////////////////////////////////////////////
                for (int i = 0; i < menuItemLists.Count; i++)
                {
                    for (int j = 0; j < menuItemLists[i].elements.Count; j++)
                    {
                        // oldState keeps the previous processed state so that the change into
                        // HOVER can be detected just below.
                        menuItemLists[i].elements[j].oldState = menuItemLists[i].elements[j].currentState;

                        if (i == selectedListIndex)
                        {
                            if (j == menuItemLists[i].selectedItemIndex)
                            {
                                menuItemLists[i].elements[j].currentState = ItemImageStates.HOVER;

                                // The cue plays only when the item goes from NORMAL to HOVER, not
                                // on each update it stays hovered, so a held selection stays
                                // silent.
                                if (menuItemLists[i].elements[j].currentState == ItemImageStates.HOVER && menuItemLists[i].elements[j].oldState == ItemImageStates.NORMAL)
                                {
                                    // The cue is looked up by name in the sound bank and played
                                    // once.
                                    soundBank.GetCue(menuItemLists[i].elements[j].onSelectCue).Play();
                                }
                            }
                            else
                            {
                                menuItemLists[i].elements[j].currentState = ItemImageStates.NORMAL;
                            }
                        }
                        else
                        {
                            menuItemLists[i].elements[j].currentState = ItemImageStates.NORMAL;
                            // Lists that are not selected can never hold a chosen item.
                            menuItemLists[i].choosenItemIndex = -1;
                        }
                    }
                }

                // A confirm is the release edge: A pressed last call and released now, or Enter
                // down last call and up now. && binds tighter than ||, so each pair is checked on
                // its own.
                if (currentPadState.Buttons.A == ButtonState.Released && oldPadState.Buttons.A == ButtonState.Pressed || currentKeyboardState.IsKeyUp(Keys.Enter) && oldKeyboardState.IsKeyDown(Keys.Enter))
                {
                    menuItemLists[selectedListIndex].choosenItemIndex = menuItemLists[selectedListIndex].selectedItemIndex;
                }
                else
                {
                    menuItemLists[selectedListIndex].choosenItemIndex = -1;
                }
            }
            else
            {
                // Add to the elpased time
                elapsedTimeSinceLastUpdate += timeDelta * 1000.0f;
            }

            // Update positions
            ////////////////////////////////////////////////////////////////////
            if (currentPadState.DPad.Right != ButtonState.Pressed  
                    && 
                currentPadState.ThumbSticks.Left.X <= 0.0f 
                    && 
                !currentKeyboardState.IsKeyDown(Keys.Right) 
                    && 
                currentPadState.DPad.Left != ButtonState.Pressed 
                    && 
                currentPadState.ThumbSticks.Left.X >= 0.0f 
                    && 
                !currentKeyboardState.IsKeyDown(Keys.Left) 
                    && 
                currentPadState.DPad.Up != ButtonState.Pressed 
                    && 
                currentPadState.ThumbSticks.Left.Y <= 0.0f 
                    && 
                !currentKeyboardState.IsKeyDown(Keys.Up) 
                    && 
                currentPadState.DPad.Down != ButtonState.Pressed 
                    && 
                currentPadState.ThumbSticks.Left.Y >= 0.0f 
                    && 
                !currentKeyboardState.IsKeyDown(Keys.Down))
            {
                // Filling the timer when no direction input is present makes the next Update act
                // at once. A fresh press then responds without delay, and while sticks and keys
                // are idle the confirm edge is checked on every call.
                elapsedTimeSinceLastUpdate = updateRate;
            }

            for (int i = 0; i < menuItemLists.Count; i++)
            {
                // Runs on every call, not only when the repeat interval has passed.
                menuItemLists[i].UpdatePosition(timeDelta);
            }
        }

        /// <summary>
        /// Draws all item images first and all item texts second within one Begin/End. With
        /// Deferred sorting, sprites appear in the order they are submitted, so every text lies
        /// over every image, including images of other lists.
        /// </summary>
        public void Draw()
        {
            // SaveState makes End restore the device render state, so other drawing that relies on
            // that state is not affected by the menu.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            for (int i = 0; i < menuItemLists.Count; i++)
            {
                for (int j = 0; j < menuItemLists[i].elements.Count; j++)
                {
                    Color color;

                    if (menuItemLists[i].elements[j].enabled)
                    {
                        color = Color.White;
                    }
                    else
                    {
                        // All four components are 0.4, so under alpha blending a disabled item is
                        // both darkened and made partly transparent.
                        color = new Color(new Vector4(0.4f));
                    }

                    // Only the selected list shows each item's state image, HOVER for its selected
                    // item; every other list shows its NORMAL image.
                    if (selectedListIndex == i)
                    {
                        // The element's images array is indexed by the state's enum value and
                        // holds indexes into imagesList, so it needs an entry for each state value
                        // in use.
                        spriteBatch.Draw(imagesList[menuItemLists[i].elements[j].images[(int)menuItemLists[i].elements[j].currentState]].texture, menuItemLists[i].elements[j].destinationRectangle, color);
                    }
                    else
                        spriteBatch.Draw(imagesList[menuItemLists[i].elements[j].images[(int)ItemImageStates.NORMAL]].texture, menuItemLists[i].elements[j].destinationRectangle, color);

                }
            }

            for (int i = 0; i < menuItemLists.Count; i++)
            {
                for (int j = 0; j < menuItemLists[i].elements.Count; j++)
                {
                    Color color;

                    if (menuItemLists[i].elements[j].enabled)
                    {
                        color = Color.White;
                    }
                    else
                    {
                        color = new Color(new Vector4(0.4f));
                    }

                    // textRelativePosition is passed unchanged as the draw position, and text gets
                    // the enabled or dimmed color but no hover variant.
                    spriteBatch.DrawString(fontsList[menuItemLists[i].elements[j].textFontIndex], menuItemLists[i].elements[j].text, menuItemLists[i].elements[j].textRelativePosition, color);
                }
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Disposes the two banks before the engine they were built on, then unloads the content.
        /// SuppressFinalize keeps the finalizer from running this a second time.
        /// </summary>
        public void Unload()
        {
            soundBank.Dispose();
            waveBank.Dispose();
            audioEngine.Dispose();
            content.Unload();
            GC.SuppressFinalize(this);
        }

        ~MENU_MANAGER()
        {
            // a constructor that failed before the sound bank leaves nothing to unload
            if (soundBank != null)
                Unload();
        }
    }
}
