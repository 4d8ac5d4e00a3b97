/*
 * A chat-presence handler whose methods all do nothing, for use wherever an IChatHandler is needed
 * but no presence service is present. Callers can call Process, Shutdown and the presence setters
 * in any order, and none of them has an effect.
 */
using UnityEngine;

namespace Landetor
{
    public class NullChatHandler : IChatHandler
    {
        public NullChatHandler()
        {
        }

        public void Process()
        {
        }

        public void Shutdown()
        {
        }

        public void ClearPresence()
        {
        }

        public void SetPresenceStatePrimary(string state)
        {
        }

        public void SetPresenceStateSecondary(string state)
        {
        }

        public void SetPresenceImagePrimary(string imageTag, string tooltip)
        {
        }

        public void SetPresenceImageSecondary(string imageTag, string tooltip)
        {
        }
    }
}
