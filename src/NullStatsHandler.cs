/*
 * A stats handler that stores nothing: every call reports success, reads return zero and writes
 * are dropped. IsReady is never set, so it stays false. StatsManager picks it when Steam is not
 * initialized.
 */
namespace Landetor
{
    using UnityEngine;

    public class NullStatsHandler : IStatsHandler
    {
        public bool IsReady { get; private set; }

        public NullStatsHandler()
        {

        }

        public bool Clear()
        {
            return true;
        }

        public bool GetValue(string key, out int value)
        {
            value = 0;
            return true;
        }

        public bool GetValue(string key, out float value)
        {
            value = 0.0f;
            return true;
        }

        public bool SetValue(string key, int value)
        {
            return true;
        }

        public bool SetValue(string key, float value)
        {
            return true;
        }
    }
}
