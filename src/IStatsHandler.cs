/*
 * Contract for reading and writing int or float values by string key, with a readiness flag and
 * bool results.
 */
using UnityEngine;

namespace Landetor
{
    public interface IStatsHandler
    {
        bool IsReady { get; }

        bool Clear();

        bool GetValue( string key, out int value );
        bool GetValue( string key, out float value );

        bool SetValue( string key, int value );
        bool SetValue( string key, float value );
    }   
}
