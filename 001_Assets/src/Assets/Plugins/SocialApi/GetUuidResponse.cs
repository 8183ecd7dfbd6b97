using System;

namespace Veltalia.SocialApi
{
    internal class GetUuidResponse
    {
        public String uuid;
    }
}
