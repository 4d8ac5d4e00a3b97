/*
 * Contract for a presence service: Process and Shutdown calls, plus setting or clearing two state
 * strings and two image tags with tooltips.
 */
namespace Landetor
{
    public interface IChatHandler
    {
        void Process();
        void Shutdown();

        void ClearPresence();

        void SetPresenceStatePrimary( string state );
        void SetPresenceStateSecondary( string state );

        void SetPresenceImagePrimary( string imageTag, string tooltip );
        void SetPresenceImageSecondary( string imageTag, string tooltipo );
    }
}
