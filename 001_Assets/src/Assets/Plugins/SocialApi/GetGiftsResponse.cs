/*
 * Pending gift records. expireAt starts at MinValue before deserialization fills it.
 */
using System;

namespace Veltalia.SocialApi
{
    internal class GetGiftsResponse
    {
        public class Gift
        {
            public int id;
            public int senderId;
            public object data;
            public DateTime expireAt = DateTime.MinValue;
        }

        public Gift[] gifts;
    }
}
