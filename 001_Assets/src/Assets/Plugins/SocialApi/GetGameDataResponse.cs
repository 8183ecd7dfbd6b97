/*
 * Save data reply. data is passed through DecodeGameData, and hash is the server's version marker.
 */
using System;

namespace Veltalia.SocialApi
{
    internal class GetGameDataResponse
    {
        public String hash;
        public String gameVersion;
        public String lang;
        public object data;
    }
}
