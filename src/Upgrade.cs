/*
 * Defines string keys as public static fields of Upgrade, each holding exactly its own field name,
 * with no other members or logic. Callers can refer to a key by field instead of retyping its
 * text.
 */
using System;
using UnityEngine;

namespace Landetor
{
    /// <summary>
    /// Contains all of the strings that define archetypes of Upgrade.
    /// </summary>
    public class Upgrade
    {
        /// <summary>
        /// A real key whose text is none; it is an ordinary string like the rest, not null or
        /// empty.
        /// </summary>
        public static string none = "none";

        // Progress counters
        public static string play_count = "play_count";
        public static string delve_count = "delve_count";
        public static string crash_count = "crash_count";
        public static string peon_count = "peon_count";
        public static string jump_count = "jump_count";

        // Delve related Values
        public static string zone_index = "zone_index";
        public static string floor_number = "floor_number";

        // Resources
        public static string gold_collected = "gold_collected";
        /// <summary>
        /// gold_collected and gold_retained are separate keys, and gold_keep_percent is a third
        /// gold key listed further down.
        /// </summary>
        public static string gold_retained = "gold_retained";
        public static string thorium_collected = "thorium_collected";
        public static string nether_collected = "nether_collected";
        public static string debt = "debt";
        public static string bomb = "bomb";
        public static string key = "key";

        /// <summary>
        /// Keys named after events or unlocks such as met, rescued, unlocked or destroyed; the
        /// names are all the code says about them.
        /// </summary>
        public static string blacksmith_rescued = "blacksmith_rescued";
        public static string black_rabbit_met = "black_rabbit_met";
        public static string apprentice_met = "apprentice_met";
        public static string priestess_met = "priestess_met";
        public static string boot_merchant = "boot_merchant";
        public static string tome_unlocked = "tome_unlocked";
        public static string signs_destroyed = "signs_destroyed";
        public static string throw_pickup = "throw_pickup";
        public static string detect_mimics = "detect_mimics";

        // Item counts
        public static string tunic_upgrade = "tunic_upgrade";
        public static string pickaxe_upgrade = "pickaxe_upgrade";
        public static string glove_upgrade = "glove_upgrade";
        public static string counterweight_upgrade = "counterweight_upgrade";
        public static string goldsack_upgrade = "goldsack_upgrade";
        public static string bomb_upgrade = "bomb_upgrade";
        public static string big_bomb_upgrade = "big_bomb_upgrade";

        /// <summary>
        /// Named keys for the prisoner and the dungeon, separate from the plain key entry above.
        /// </summary>
        public static string prisoner_key = "prisoner_key";
        public static string dungeon_key = "dungeon_key";
        public static string dungeon_opened = "dungeon_opened";

        /// <summary>
        /// The four peasant keys differ only by their digit, 1 to 4.
        /// </summary>
        public static string gold_keep_percent = "gold_keep_percent";
        public static string peasant1_unlocked = "peasant1_unlocked";
        public static string peasant2_unlocked = "peasant2_unlocked";
        public static string peasant3_unlocked = "peasant3_unlocked";
        public static string peasant4_unlocked = "peasant4_unlocked";
        public static string shop_loyalty_program = "shop_loyalty_program";
        public static string relics_purchased = "relics_purchased";

        /// <summary>
        /// One key per boss, each with the _defeated suffix; crystallord_defeated is listed at the
        /// end of the class instead of here.
        /// </summary>
        public static string sandworm_defeated = "sandworm_defeated";
        public static string stonelord_defeated = "stonelord_defeated";
        public static string shadowlord_defeated = "shadowlord_defeated";

        public static string collector_book = "collector_book";
        public static string tutorial_complete = "tutorial_complete";

        /// <summary>
        /// Keys named after items and effects; none of them carries a type or default value here.
        /// </summary>
        public static string secret_treasure_note = "secret_treasure_note";
        public static string mushroom_blue = "mushroom_blue";
        public static string mushroom_green = "mushroom_green";
        public static string mushroom_purple = "mushroom_purple";
        public static string speedboost_boots = "speedboost_boots";
        public static string geckos_foot = "geckos_foot";
        public static string food_disabled = "food_disabled";
        public static string explosive_armor = "explosive_armor";
        public static string map_revealed = "map_revealed";
        public static string heavy_conscience = "heavy_conscience";
        public static string amplify_damage = "amplify_damage";

        /// <summary>
        /// Shop keys are split between this group and the shop_ block further down, and
        /// shop_loyalty_program sits above.
        /// </summary>
        public static string extra_shop_item = "extra_shop_item";
        public static string shop_food_item = "shop_food_item";
        public static string shop_discount = "shop_discount";
        public static string duplicator = "duplicator";
        public static string pilfer_nightmare = "pilfer_nightmare";
        public static string curse_chance = "curse_chance";
        public static string shopkeeper_killed = "shopkeeper_killed";
        public static string guacamole = "guacamole";

        /// <summary>
        /// Count keys use a _count suffix, like these and the progress counters at the top.
        /// </summary>
        public static string potion_count = "potion_count";
        public static string show_enemy_hp = "show_enemy_hp";
        public static string relics_crafted = "relics_crafted";
        public static string penance_count = "penance_count";

        /// <summary>
        /// summon_count and othermine_count each have a counterpart named with a max_ prefix.
        /// </summary>
        public static string boss_kill_count = "boss_kill_count";
        public static string demon = "demon";
        public static string summon_count = "summon_count";
        public static string max_summon_count = "max_summon_count";
        public static string othermine_count = "othermine_count";
        public static string max_othermine_count = "max_othermine_count";

        public static string shop_transmute_machine = "shop_transmute_machine";
        public static string shop_food = "shop_food";
        public static string shop_basic_item = "shop_basic_item";
        public static string shop_potion_relic = "shop_potion_relic";
        public static string shop_item_count = "shop_item_count";
        public static string low_stock = "low_stock";

        public static string drink_duration = "drink_duration";
        public static string altar_blessing_count = "altar_blessing_count";

        /// <summary>
        /// Keys added after the last group. Field order has no effect on any value, since each
        /// string is set in its own initializer.
        /// </summary>
        public static string shaker = "shaker";
        public static string othermine_unlocked = "othermine_unlocked";
        public static string crystallord_defeated = "crystallord_defeated";
        public static string retaliation = "retaliation";
    }
}
