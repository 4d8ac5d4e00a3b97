/*
 * An achievement handler that does nothing. Every operation reports success, achievements always
 * read as incomplete, and display names and descriptions are empty strings.
 */
namespace Landetor
{
    public class NullAchievementHandler : IAchievementHandler
    {
        public bool IsReady { get; private set; }
        
        public NullAchievementHandler()
        {
        }

        public bool Clear()
        {
            return true;
        }
        
        public bool GetAchievementComplete(string key, out bool complete)
        {
            // Reports the query as successful with the achievement incomplete, so callers treat
            // every achievement as not yet earned.
            complete = false;
            return true;
        }

        public bool SetAchievementComplete(string key, bool complete)
        {
            return true;
        }

        public string GetAchievementDisplayName(string key)
        {
            return string.Empty;
        }

        public string GetAchievementDescription(string key)
        {
            return string.Empty;
        }
    }
}
