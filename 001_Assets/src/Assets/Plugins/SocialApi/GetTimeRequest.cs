using System;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    /// <summary>
    /// Derives from plain RestRequest, so no session header is sent and it can run before login.
    /// </summary>
    internal class GetTimeRequest : RestRequest
    {
        private GetTimeResponse _response;

        protected override string Uri
        {
            get { return "/v1/time"; }
        }

        protected override HttpMethod Method
        {
            get { return HttpMethod.GET; }
        }

        protected override void ReadResponseBody(System.IO.Stream responseStream)
        {
            JsonReader jr = new JsonReader(responseStream);
            _response = jr.Deserialize<GetTimeResponse>();
        }

        public GetTimeResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
