/*
 * Authenticated DELETE of a single gift. It defines no request body, and ReadResponseBody ignores
 * the reply.
 */
using System;

namespace Veltalia.SocialApi
{
    internal class DeleteGiftRequest : AuthenticatedRestRequest
    {
        public string GameKey;

        public int GiftId;

        protected override string Uri
        {
            // Example: GameKey "g" and GiftId 42 give "/v1/game/g/gift/42".
            get { return "/v1/game/" + this.GameKey + "/gift/" + this.GiftId; }
        }

        protected override HttpMethod Method
        {
            get { return HttpMethod.DELETE; }
        }

        protected override void ReadResponseBody(System.IO.Stream responseStream)
        {
        }

        public void GetResponse()
        {
            Execute();
        }
    }
}
