using System;

namespace Veltalia.SocialApi
{
    internal class SaveGameDataResponse
    {
        public String hash;
    }
}
