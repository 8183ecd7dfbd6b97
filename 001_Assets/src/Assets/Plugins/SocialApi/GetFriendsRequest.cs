/*
 * Authenticated GET of /v1/game/{GameKey}/friends. The reply is a bare JSON array, which
 * ReadResponseBody wraps into GetFriendsResponse.friends. _CacheFriends then converts the entries
 * to Friend objects.
 */
using System;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class GetFriendsRequest : AuthenticatedRestRequest
    {
        public String GameKey;

        private GetFriendsResponse _response;

        protected override string Uri
        {
            get 
            { 
                return "/v1/game/" + this.GameKey + "/friends"; 
            }
        }

        protected override HttpMethod Method
        {
            get { return HttpMethod.GET; }
        }

        protected override void ReadResponseBody(System.IO.Stream responseStream)
        {
            JsonReader jr =  new JsonReader(responseStream); 
            _response = new GetFriendsResponse();
            // The body is a top-level array, not an object with a friends field, so it is
            // deserialized as an array and assigned by hand.
            _response.friends = jr.Deserialize<GetFriendsResponse.Friend[]>();
        }

        public GetFriendsResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
