/*
 * Integer action IDs for the Rewired input library, one constant per action, each tagged with the
 * category and display name Rewired shows for it. Code passes these constants to Rewired calls in
 * place of bare numbers. The values are IDs, not positions: they follow neither declaration order
 * nor category, and each is distinct across all categories.
 */
using System;
using UnityEngine;
using Rewired;

namespace RewiredConsts {
    public static class Action {
        /// <summary>
        /// Default category: movement, looking, combat and item actions; the move axes use 2 and 3,
        /// the look axes 64 and 65.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Move Horizontal")]
        public const int move_horizontal = 2;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Move Vertical")]
        public const int move_vertical = 3;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Look Horizontal")]
        public const int look_horizontal = 64;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Look Vertical")]
        public const int look_vertical = 65;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Potion Swap Left")]
        public const int potion_swap_left = 50;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Potion Swap Right")]
        public const int potion_swap_right = 52;
        /// <summary>
        /// Jump is 0, Primary 1 and Secondary 4, so gaps between IDs say nothing about the order of
        /// actions.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Primary")]
        public const int primary = 1;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Secondary")]
        public const int secondary = 4;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Jump")]
        public const int jump = 0;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Potion")]
        public const int potion = 13;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Bomb")]
        public const int bomb = 7;
        /// <summary>
        /// Lock Movement and Lock Facing are separate actions, 43 and 63.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Lock Movement")]
        public const int lock_movement = 43;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Lock Facing")]
        public const int lock_facing = 63;
        /// <summary>
        /// Zoom Map and Speed Boots take 67 and 68, the highest IDs here.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Zoom Map")]
        public const int zoom_map = 67;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Default", friendlyName="Speed Boots")]
        public const int speed_boots = 68;
        /// <summary>
        /// Interact category holds two actions, 58 and 59.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Interact", friendlyName="Interact")]
        public const int interact = 58;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Interact", friendlyName="Interact Secondary")]
        public const int interact_secondary = 59;
        /// <summary>
        /// Menu category: navigation, page, subpage, confirm, cancel and delete, with IDs scattered
        /// from 27 to 61.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Menu", friendlyName="Menu Horizontal")]
        public const int menu_horizontal = 27;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Menu", friendlyName="Menu Vertical")]
        public const int menu_vertical = 28;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Menu", friendlyName="Menu Page")]
        public const int menu_page = 30;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Menu", friendlyName="Menu SubPage")]
        public const int menu_subpage = 53;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Menu", friendlyName="Menu Confirm")]
        public const int menu_confirm = 35;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Menu", friendlyName="Menu Cancel")]
        public const int menu_cancel = 33;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="Menu", friendlyName="Menu Delete")]
        public const int menu_delete = 61;
        /// <summary>
        /// System category: start, select and console, with consecutive IDs 55 to 57.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo (categoryName="System", friendlyName="System Start")]
        public const int system_start = 55;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="System", friendlyName="System Select")]
        public const int system_select = 56;
        [Rewired.Dev.ActionIdFieldInfo (categoryName="System", friendlyName="System Console")]
        public const int system_console = 57;
    }
}
