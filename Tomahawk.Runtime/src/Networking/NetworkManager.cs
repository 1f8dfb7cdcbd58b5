using System.Collections.Generic;

namespace Tomahawk.Runtime.Networking
{
    /// <summary>
    /// Starts network services, creating or joining a game, and updates every started service
    /// once per frame.
    /// </summary>
    public class NetworkManager
    {
        private List<NetworkService> services = new List<NetworkService>();

        /// <summary>
        /// Creates a game hosted by the service; with waitTime above zero the host times out
        /// when nobody joins within that many seconds.
        /// </summary>
        public void CreateGame(NetworkService service, float waitTime)
        {
            register(service);
            service.CreateGame(waitTime);
        }

        /// <summary>
        /// Searches for a game for the service to join.
        /// </summary>
        public void JoinGame(NetworkService service)
        {
            register(service);
            service.StartJoinGame();
        }

        private void register(NetworkService service)
        {
            if (!services.Contains(service)) services.Add(service);
        }

        /// <summary>
        /// A service's handlers may start services, so the list is copied first.
        /// </summary>
        public void Update(float elapsedTime)
        {
            foreach (NetworkService service in services.ToArray())
            {
                service.Update(elapsedTime);
            }
        }
    }
}
