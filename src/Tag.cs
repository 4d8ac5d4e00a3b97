/*
 * A serializable string wrapper for entity tags, with constants for the tag names used in code.
 * Strings convert to tags implicitly, and equality and hashing both rest on the wrapped string.
 */
namespace Landetor
{
    using System.Collections.Generic;
    using UnityEngine;

    [System.Serializable]
    public class Tag : System.IEquatable<string>
    {
        public const string avatar = "avatar";
        public const string enemy = "enemy";
        public const string item = "item";
        public const string food = "food";
        public const string goblin = "goblin";
        public const string ground = "ground";
        public const string hazard = "hazard";
        public const string hoarding_pilfer = "hoarding_pilfer";
        public const string orb = "orb";
        public const string sign = "sign";
        public const string path = "path";
        public const string pilfer = "pilfer";
        public const string priest = "priest";
        public const string shop_item = "shop_item";
        public const string stolen = "stolen";
        public const string wall = "wall";
        public const string minion = "minion";
        public const string north = "north";
        public const string south = "south";
        public const string east = "east";
        public const string west = "west";
        public const string block = "block";
        public const string rock = "rock";
        public const string craftable = "craftable";
        public const string rpm = "rpm";
        public const string selt = "selt";
        public const string mortar = "mortar";
        public const string shadowlord = "shadowlord";
        public const string ponzu = "ponzu";

        /// <summary>
        /// The serialized tag text; Value reads and writes it directly.
        /// </summary>
        [SerializeField]
        private string m_value;

        public string Value
        {
            get { return m_value; }
            set { m_value = value;  }
        }
        
        /// <summary>
        /// Creates a new Tag each time, so tags made from the same string are equal but not the
        /// same object.
        /// </summary>
        public static implicit operator Tag(string value)
        {
            return new Tag() { Value = value };
        }

        /// <summary>
        /// Only another Tag can match: a plain string argument fails the as cast, since
        /// user-defined conversions do not apply there, so use Equals(string) for strings.
        /// </summary>
        public override bool Equals(object obj)
        {
            Tag tag;
            if((tag = obj as Tag) != null)
            {
                return Value == tag.Value;
            }
            return false;
        }

        public bool Equals(string other)
        {
            return Value == other;
        }

        public override int GetHashCode()
        {
            // Hashes the same string Equals compares, so equal tags hash alike; a null value
            // hashes to the constant alone.
            return 677557626 + EqualityComparer<string>.Default.GetHashCode(m_value);
        }
    }
}
