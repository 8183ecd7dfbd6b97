/*
 * Authenticated GET of a game's save data at /v1/game/{GameKey}/gamedata, with the last known hash
 * as an optional query parameter. The reply is deserialized into GetGameDataResponse for
 * GetGameData and the merge flow.
 */
using System;
using System.Collections.Generic;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class GetGameDataRequest : AuthenticatedRestRequest
    {
        public string GameKey;
        /// <summary>
        /// Set by GetGameData from the last server hash. The merge flow leaves it null.
        /// </summary>
        public string Hash;

        private GetGameDataResponse _response;

        protected override string Uri
        {
            get
            {
                var queryMap = new Dictionary<string, string>();
                // With a null Hash the map stays empty, so BuildQueryString gets no parameters.
                if (this.Hash != null)
                    queryMap.Add("hash", this.Hash);
                return "/v1/game/" + this.GameKey + "/gamedata" + this.BuildQueryString(queryMap);
            }
        }

        protected override HttpMethod Method
        {
            get { return HttpMethod.GET; }
        }

        protected override void ReadResponseBody(System.IO.Stream responseStream)
        {
            JsonReader jr = new JsonReader(responseStream);
            _response = jr.Deserialize<GetGameDataResponse>();
        }

        public GetGameDataResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
