/*
 * Publishes Discord rich presence through the Discord game SDK. The constructor creates the SDK
 * client and its activity manager, and Process must be called regularly to pump the SDK callbacks.
 * Each Set method edits one field of a single cached Activity and then pushes the whole activity
 * again. Any exception during setup or callback pumping sets mInitialized to false, after which
 * every call does nothing.
 */
using System;
using Discord;
using UnityEngine;

namespace Landetor
{
    public class DiscordChatHandler : IChatHandler
    {
        private Discord.Discord mDiscord = null;
        private ActivityManager mActivitymanager = null;
        /// <summary>
        /// A single cached activity, so values set by earlier calls are resent with each later
        /// update.
        /// </summary>
        private Activity mActivity;

        private bool mInitialized = false;
        
        public DiscordChatHandler()
        {
            try
            {
                // A failure here is caught below and leaves the handler inert instead of throwing
                // out of the constructor.
                mDiscord = new Discord.Discord(0L, (System.UInt64)Discord.CreateFlags.NoRequireDiscord);
                mActivitymanager = mDiscord.GetActivityManager();
                mInitialized = true;
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
                mInitialized = false;
            }
        }

        public void Process()
        {
            if (mInitialized)
            {
                try
                {
                    mDiscord.RunCallbacks();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                    // A failing callback pump disables the handler for good, because nothing here
                    // creates the client again.
                    mInitialized = false;
                }
            }
        }

        public void Shutdown()
        {
            // Shutdown only clears the presence; the Discord client is not disposed here.
            ClearPresence();
        }

        public void ClearPresence()
        {
            if (mInitialized)
            {
                mActivitymanager.ClearActivity(ActivityCallback);
            }
        }

        public void SetPresenceStatePrimary(string state)
        {
            if (mInitialized)
            {
                mActivity.Details = state;
                mActivitymanager.UpdateActivity(mActivity, ActivityCallback);
            }
        }

        public void SetPresenceStateSecondary(string state)
        {
            if (mInitialized)
            {
                mActivity.State = state;
                mActivitymanager.UpdateActivity(mActivity, ActivityCallback);
            }
        }

        public void SetPresenceImagePrimary(string imageTag, string tooltip)
        {
            if (mInitialized)
            {
                mActivity.Assets.LargeImage = imageTag;
                mActivity.Assets.LargeText = tooltip;
                mActivitymanager.UpdateActivity(mActivity, ActivityCallback);
            }
        }

        public void SetPresenceImageSecondary(string imageTag, string tooltip)
        {
            if (mInitialized)
            {
                mActivity.Assets.SmallImage = imageTag;
                mActivity.Assets.SmallText = tooltip;
                mActivitymanager.UpdateActivity(mActivity, ActivityCallback);
            }
        }

        /// <summary>
        /// The outcomes of activity updates and clears are ignored.
        /// </summary>
        private void ActivityCallback(Result result)
        {
        }
    }
}
