using System;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class GetPromoCodeRequest : AuthenticatedRestRequest
    {
        public string GameKey;
        public string PromoKey;

        private GetPromoCodeResponse _response;

        protected override string Uri
        {
            // PromoKey is escaped as a single path segment. GameKey is inserted as is, so it must
            // contain no characters that need escaping.
            get { return "/v1/game/" + this.GameKey + "/promo/" + System.Uri.EscapeDataString(this.PromoKey); }
        }

        protected override HttpMethod Method
        {
            get { return HttpMethod.GET; }
        }

        protected override void ReadResponseBody(System.IO.Stream responseStream)
        {
            JsonReader jr = new JsonReader(responseStream);
            _response = jr.Deserialize<GetPromoCodeResponse>();
        }

        public GetPromoCodeResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
