/*
 * One gift the server reports as sent. expireAt starts at MinValue before deserialization fills
 * it.
 */
using System;

namespace Veltalia.SocialApi
{
    internal class CreateGiftResponse
    {
        public class SentGift
        {
            public int id;
            public int friendId;
            public object data;
            public DateTime expireAt = DateTime.MinValue;
        }

        public SentGift[] sentGifts;
    }
}
