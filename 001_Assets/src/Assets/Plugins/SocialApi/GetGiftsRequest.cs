/*
 * Authenticated GET of /v1/game/{GameKey}/gifts. The body is a bare JSON array, wrapped into
 * GetGiftsResponse.gifts, which GetGifts converts into Gift objects.
 */
using System;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class GetGiftsRequest : AuthenticatedRestRequest
    {
        public String GameKey;

        private GetGiftsResponse _response;

        protected override string Uri
        {
            get { return "/v1/game/" + this.GameKey + "/gifts"; }
        }

        protected override HttpMethod Method
        {
            get { return HttpMethod.GET; }
        }

        protected override void ReadResponseBody(System.IO.Stream responseStream)
        {
            JsonReader jr = new JsonReader(responseStream);
            _response = new GetGiftsResponse();
            _response.gifts = jr.Deserialize<GetGiftsResponse.Gift[]>();
        }

        public GetGiftsResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
