using System;

namespace Veltalia.SocialApi
{
    internal class GetTimeResponse
    {
        public DateTime serverTime;
    }
}
