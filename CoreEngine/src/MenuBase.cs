/*
 * A generic base for menus whose items are MenuItem<T> objects, exactly one of which is meant to
 * be highlighted at a time. A subclass sets gameState, then LoadContent loads the two sounds and
 * subscribes MenuUp, MenuDown and SelectMenuItem to the input handler for that state. One of the
 * LoadMenuItems overloads then builds the items, each with its textures, position, action and
 * optional data. Moving changes which item is highlighted, wrapping at both ends. Selecting passes
 * the highlighted item's Data to its SelectAction and sets firstLoad, so the next Update resets
 * the input cool-down.
 */
namespace Core.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.Types;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// T is the type of the per-item Data value that SelectMenuItem hands to an item's
    /// SelectAction.
    /// </summary>
    public class MenuBase<T> : BaseGameObject
    {
        #region Local Variables
        /// <summary>
        /// Each LoadMenuItems overload fills this list in order, and the index order sets which
        /// item MenuUp and MenuDown move to.
        /// </summary>
        protected List<MenuItem<T>> objectMenuItemList;
        protected SoundEffect soundPullChain;
        protected SoundEffect soundNegativeBeep;
        /// <summary>
        /// Starts true and is set again after every accepted selection; the first Update after that
        /// resets inputCoolDown and clears the flag.
        /// </summary>
        private bool firstLoad;
        /// <summary>
        /// Must be assigned before LoadContent runs, because LoadContent uses it to index
        /// gameContext.InputManager when subscribing the handlers.
        /// </summary>
        protected GameState gameState; // Sub-Classes will provide this item
        #endregion

        #region Public Methods
        /// <summary>
        /// The menu's position is GlobalDefaults.MaximumCenter scaled by the context's GlobalScale;
        /// the overloads without explicit positions stack their items from this point.
        /// </summary>
        public MenuBase(GameContext context)
            : base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
        {
            this.objectMenuItemList = new List<MenuItem<T>>();
            this.firstLoad = true;
        }
        #endregion 

        #region Overrides
        /// <summary>
        /// Call only after gameState is set; each call adds the handlers again, so calling it twice
        /// would run every move and select twice per input.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            this.soundNegativeBeep = gameContext.Game.Content.Load<SoundEffect>(@"Audio\negativebeep");
            this.soundPullChain = gameContext.Game.Content.Load<SoundEffect>(@"Audio\MenuMoveSound");
            this.gameContext.InputManager[this.gameState].BackOffDelay = 0.0f;
            // Up and Left both move the highlight to the previous item, and Down and Right both
            // move it to the next, so a menu works with either axis.
            this.gameContext.InputManager[this.gameState].OnMoveUp += (MenuUp);
            this.gameContext.InputManager[this.gameState].OnMoveLeft += (MenuUp);
            this.gameContext.InputManager[this.gameState].OnMoveDown += (MenuDown);
            this.gameContext.InputManager[this.gameState].OnMoveRight += (MenuDown);
            this.gameContext.InputManager[this.gameState].OnSelect += (SelectMenuItem);
        }
        #endregion

        #region Virtual Methods
        /// <summary>
        /// This Overridable method loads all menu items
        /// </summary>
        /// <param name="menuItemTextureList"></param>
        /// <param name="menuItemTextureHighlightList"></param>
        /// <param name="menuActions"></param>
        protected virtual void LoadMenuItems(
                            string[] menuItemTextureList,
                            string[] menuItemTextureHighlightList,
                            MenuItemSelected<T>[] menuActions)
        {
            // Items go in a column below the menu position, each 65 units lower than the one
            // before: item 0 at position.Y, item 1 at position.Y + 65, item 2 at position.Y + 130.
            float currentVerticalPosition = 0.0f;
            float verticalDistance = 65;

            // The texture list sets the item count, so the highlight list and the action list must
            // each be at least as long, or indexing throws IndexOutOfRangeException. Items are
            // appended to any already in the list.
            for (int callCountIndex = 0; callCountIndex < menuItemTextureList.Length; callCountIndex++)
            {
                // The name is the normal texture's asset path, which GetMenuItemByName matches
                // against. The origin is half the texture size, so a 200x50 texture gets origin
                // (100, 25) and is centered on its position. Only index 0 starts highlighted, and
                // only scale.X is passed as the item's scale.
                this.objectMenuItemList.Add(new MenuItem<T>(
                                     menuItemTextureList[callCountIndex], // Name, Use Texture name for simplicity
                                     gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]),
                                     gameContext.Game.Content.Load<Texture2D>(menuItemTextureHighlightList[callCountIndex]),
                                     new Vector2(position.X, position.Y + currentVerticalPosition), // Position
                                     new Vector2(gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]).Width / 2,
                                        gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]).Height / 2),
                                     (callCountIndex == 0 ? true : false),
                                     menuActions[callCountIndex],
                                     scale.X // Scale
                                     ));
                // Last() is the item just added; it also goes into the inherited
                // texturedObjectList.
                this.texturedObjectList.Add(this.objectMenuItemList.Last());
                currentVerticalPosition += verticalDistance;
            }
        }

        /// <summary>
        /// This overloaded method loads menu items at specified positions
        /// </summary>
        /// <param name="menuItemTextureList"></param>
        /// <param name="menuItemTextureHighlightList"></param>
        /// <param name="menuItemTexturePositions"></param>
        /// <param name="menuActions"></param>
        protected virtual void LoadMenuItems(
                            string[] menuItemTextureList,
                            string[] menuItemTextureHighlightList,
                            Vector2[] menuItemTexturePositions,
                            MenuItemSelected<T>[] menuActions)
        {
            float currentVerticalPosition = 0.0f;
            float verticalDistance = 65;

            // Each item's position comes from menuItemTexturePositions[callCountIndex], so that
            // array must be at least as long as the texture list.
            for (int callCountIndex = 0; callCountIndex < menuItemTextureList.Length; callCountIndex++)
            {
                this.objectMenuItemList.Add(new MenuItem<T>(
                                     menuItemTextureList[callCountIndex], // Name, Use Texture name for simplicity
                                     gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]),
                                     gameContext.Game.Content.Load<Texture2D>(menuItemTextureHighlightList[callCountIndex]),
                                     menuItemTexturePositions[callCountIndex], // Position
                                     new Vector2(gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]).Width / 2,
                                        gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]).Height / 2),
                                     (callCountIndex == 0 ? true : false),
                                     menuActions[callCountIndex],
                                     scale.X // Scale
                                     ));
                this.texturedObjectList.Add(this.objectMenuItemList.Last());
                currentVerticalPosition += verticalDistance;
            }
        }


        /// <summary>
        /// This overloaded method loads menu items at specified positions
        /// </summary>
        /// <param name="menuItemTextureList"></param>
        /// <param name="menuItemTextureHighlightList"></param>
        /// <param name="menuItemTexturePositions"></param>
        /// <param name="menuActions"></param>
        protected virtual void LoadMenuItems(
                            string[] menuItemTextureList,
                            string[] menuItemTextureHighlightList,
                            Vector2[] menuItemTexturePositions,
                            MenuItemSelected<T>[] menuActions,
                            T[] customData)
        {
            float currentVerticalPosition = 0.0f;
            float verticalDistance = 65;

            for (int callCountIndex = 0; callCountIndex < menuItemTextureList.Length; callCountIndex++)
            {
                this.objectMenuItemList.Add(new MenuItem<T>(
                                     menuItemTextureList[callCountIndex], // Name, Use Texture name for simplicity
                                     gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]),
                                     gameContext.Game.Content.Load<Texture2D>(menuItemTextureHighlightList[callCountIndex]),
                                     menuItemTexturePositions[callCountIndex], // Position
                                     new Vector2(gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]).Width / 2,
                                        gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]).Height / 2),
                                     (callCountIndex == 0 ? true : false),
                                     menuActions[callCountIndex],
                                     scale.X // Scale
                                     ));
                // Data is set after construction from customData, which must also be at least as
                // long as the texture list; SelectMenuItem later passes this value to the item's
                // SelectAction.
                this.objectMenuItemList.Last().Data = customData[callCountIndex];
                this.texturedObjectList.Add(this.objectMenuItemList.Last());
                currentVerticalPosition += verticalDistance;
            }
        }

        /// <summary>
        /// Loads a menu with the same texture for all items, allows you to specify specific data per item
        /// </summary>
        /// <param name="menuItemTextureList"></param>
        /// <param name="menuItemTextureHighlightList"></param>
        /// <param name="menuActions"></param>
        /// <param name="customData"></param>
        protected virtual void LoadMenuItems(
                            string[] menuItemTextureList,
                            string[] menuItemTextureHighlightList,
                            MenuItemSelected<T>[] menuActions,
                            T[] customData)
        {
            float currentVerticalPosition = 0.0f;
            float verticalDistance = 65;

            for (int callCountIndex = 0; callCountIndex < menuItemTextureList.Length; callCountIndex++)
            {
                this.objectMenuItemList.Add(new MenuItem<T>(
                                     menuItemTextureList[callCountIndex], // Name, Use Texture name for simplicity
                                     gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]),
                                     gameContext.Game.Content.Load<Texture2D>(menuItemTextureHighlightList[callCountIndex]),
                                     new Vector2(position.X, position.Y + currentVerticalPosition), // Position
                                     new Vector2(gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]).Width / 2,
                                        gameContext.Game.Content.Load<Texture2D>(menuItemTextureList[callCountIndex]).Height / 2),
                                     (callCountIndex == 0 ? true : false),
                                     menuActions[callCountIndex],
                                     scale.X // Scale
                                     ));
                // As in the overload with positions, each item gets the customData entry at its
                // index, while its position follows the 65-unit column from the menu position.
                this.objectMenuItemList.Last().Data = customData[callCountIndex];
                this.texturedObjectList.Add(this.objectMenuItemList.Last());
                currentVerticalPosition += verticalDistance;
            }
        }

        /// <summary>
        /// Provides the default Menu Up each must rely on this.menuActive and/or override
        /// </summary>
        protected virtual void MenuUp(object sender, InputEventArgs eventArgs)
        {
            // Acts only when IsInputCoolDown(300f) returns true; the sound plays before the
            // search, so it still plays when no item is highlighted.
            if (this.IsInputCoolDown(300f))
            {
                this.soundPullChain.Play();
                // Stops at the first highlighted item, so only one highlight is moved per call.
                for (int menuIndex = 0; menuIndex < this.objectMenuItemList.Count; menuIndex++)
                {
                    if (this.objectMenuItemList[menuIndex].Highlighted)
                    {
                        this.objectMenuItemList[menuIndex].Highlighted = false;
                        // Wraps upward: with 3 items and index 0 highlighted, the highlight moves
                        // to index 2.
                        if (menuIndex == 0)
                        {
                            this.objectMenuItemList[this.objectMenuItemList.Count - 1].Highlighted = true;
                        }
                        else
                        {
                            this.objectMenuItemList[menuIndex - 1].Highlighted = true;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Method updates regardless of active state and resets the input cool down
        /// after the menu was (re)loaded; other menu items must override and not call base.
        /// </summary>
        /// <param name="gameTime">GameTime object</param>
        public override void Update(GameTime gameTime)
        {
            // The base update runs first; the cool-down reset below happens only on the first
            // Update after construction or after a selection.
            base.Update(gameTime);

            // Setting inputCoolDown to zero here runs once per load or selection, and the flag is
            // cleared at once.
            if (this.firstLoad)
            {
                this.inputCoolDown = TimeSpan.FromMilliseconds(0);
                this.firstLoad = false;
            }
        }

        /// <summary>
        /// Provides the default Menu Down each must rely on this.menuActive and/or override
        /// </summary>
        protected virtual void MenuDown(object sender, InputEventArgs eventArgs)
        {
            // Same cool-down gate as MenuUp, with the same sound played before the search.
            if (this.IsInputCoolDown(300f))
            {
                this.soundPullChain.Play();
                for (int menuIndex = 0; menuIndex < this.objectMenuItemList.Count; menuIndex++)
                {
                    if (this.objectMenuItemList[menuIndex].Highlighted)
                    {
                        this.objectMenuItemList[menuIndex].Highlighted = false;
                        // Wraps downward: with 3 items and index 2 highlighted, the highlight
                        // moves to index 0.
                        if (menuIndex == this.objectMenuItemList.Count - 1)
                        {
                            this.objectMenuItemList[0].Highlighted = true;
                        }
                        else
                        {
                            this.objectMenuItemList[menuIndex + 1].Highlighted = true;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Provides the default Select Menu each must rely on this.menuActive and/or override
        /// Checks IsSelectable property on the selected MenuItem.
        /// </summary>
        protected virtual void SelectMenuItem(object sender, InputEventArgs eventArgs)
        {
            // Selection is also ignored while gameContext.Transition reports a transition in
            // progress, so an action cannot fire again during a screen change.
            if (this.IsInputCoolDown(300f) && (!this.gameContext.Transition.IsTransitioning))
            {
                MenuItem<T> menuItem = this.GetSelectedMenuItem();
                // The highlighted item is found through GetSelectedMenuItem, which subclasses may
                // override.
                if (menuItem.IsSelectable)
                {
                    menuItem.SelectAction(menuItem.Data);
                    // After an action runs, the next Update resets the input cool-down.
                    this.firstLoad = true;
                }
                else
                {
                    this.soundNegativeBeep.Play();
                }
            }
        }

        /// <summary>
        /// Gets the selected menu item.
        /// </summary>
        /// <returns></returns>
        protected virtual MenuItem<T> GetSelectedMenuItem()
        {
            // Find the menu item that is highlighted
            foreach (MenuItem<T> menuItem in this.objectMenuItemList)
            {
                // Returns the first highlighted item in list order.
                if (menuItem.Highlighted)
                {
                    return menuItem;
                }
            }
            // Reached only when no item is highlighted, for example before any LoadMenuItems call.
            return null;
        }

        /// <summary>
        /// Return the Menu Item by its name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public virtual MenuItem<T> GetMenuItemByName(string name)
        {
            // Find the menu item with the given name
            foreach (MenuItem<T> menuItem in this.objectMenuItemList)
            {
                // Compares with string.Equals, so the match is case-sensitive and must be the full
                // texture asset path used as the name.
                if (menuItem.Name.Equals(name))
                {
                    return menuItem;
                }
            }
            // Returns null when no item has that name.
            return null;
        }
        #endregion
    }
}
