/*
 * Defines a grid data asset that describes a cell kind as bit masks. It holds a 31-value flag enum
 * and serialized masks for the cell's own type, adjacency, requirements, allowances and forbidden
 * types, plus 64-bit long counterparts. Read-only properties hand out the long masks, a subtype
 * value and a colour. The class computes nothing itself.
 */
using System;
using FMODUnity;
using UnityEngine;

namespace Landetor
{
    public class GridData : DataObject
    {
        
        /// <summary>
        /// Each member is a distinct single bit, 1&lt;&lt;0 through 1&lt;&lt;30, so several can be
        /// OR-ed into one mask; bit 31, the int sign bit, has no member.
        /// </summary>
        [Flags]
        public enum GridType
        {
            Type1 = 1<<0,
            Type2 = 1<<1,
            Type3 = 1<<2,
            Type4 = 1<<3,
            Type5 = 1<<4,
            Type6 = 1<<5,
            Type7 = 1<<6,
            Type8 = 1<<7,
            Type9 = 1<<8,
            Type10 = 1<<9,
            Type11 = 1<<10,
            Type12 = 1<<11,
            Type13 = 1<<12,
            Type14 = 1<<13,
            Type15 = 1<<14,
            Type16 = 1<<15,
            Type17 = 1<<16,
            Type18 = 1<<17,
            Type19 = 1<<18,
            Type20 = 1<<19,
            Type21 = 1<<20,
            Type22 = 1<<21,
            Type23 = 1<<22,
            Type24 = 1<<23,
            Type25 = 1<<24,
            Type26 = 1<<25,
            Type27 = 1<<26,
            Type28 = 1<<27,
            Type29 = 1<<28,
            Type30 = 1<<29,
            Type31 = 1<<30,
        }
        
        [EnumFlags]
        [SerializeField] GridType m_type;
        [EnumFlags]
        [SerializeField] GridType m_adjacent;
        [EnumFlags]
        [SerializeField] GridType m_require;
        [EnumFlags]
        [SerializeField] GridType m_allow;
        [EnumFlags]
        [SerializeField] GridType m_forbid;
        [SerializeField] string  m_comments;
        
        /// <summary>
        /// Long masks give 64 bits, more than the 31 GridType members, and these long fields, not
        /// the GridType ones, back the public properties.
        /// </summary>
        [SerializeField] long m_type64;
        [SerializeField] long m_forbid64;
        [SerializeField] long m_require64;
        [SerializeField] long m_adjacent64;
        [SerializeField] long m_subtype;
        
        /// <summary>
        /// Defaults to white when the asset does not set it.
        /// </summary>
        [SerializeField] Color m_color = Color.white;
        public Color Color => m_color;

        public long Type => m_type64;

        public long Forbid => m_forbid64;

        public long Require => m_require64;

        public long Adjacent => m_adjacent64;
        
        public long SubType => m_subtype;
        
        
    }
}
