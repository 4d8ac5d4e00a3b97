/*
 * Contract for reading and setting achievement completion and display text by string key, with a
 * readiness flag and bool results.
 */
using UnityEngine;

namespace Landetor
{
    public interface IAchievementHandler
    {
        bool IsReady { get; }

        bool Clear();

        bool GetAchievementComplete( string key, out bool complete );
        bool SetAchievementComplete( string key, bool complete );

        string GetAchievementDisplayName( string key );
        string GetAchievementDescription( string key );
    }
}
