/*
 * Plain holder for game key, version and server.
 */
namespace Veltalia.SocialApi 
{
    public class ClientSettings 
    {
        public string GameKey;
        public string GameVersion;
        public string Server;
    }
}
