/*
 * Authenticated POST to /v1/game/{GameKey}/gift with info as UTF-8 JSON. The reply is read as a
 * top-level JSON array of SentGift and wrapped in a new CreateGiftResponse.
 */
using System;
using System.Collections.Generic;
using System.Text;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class CreateGiftRequest : AuthenticatedRestRequest
    {
        public class RequestObj
        {
            /// <summary>
            /// Milliseconds, as filled in by SendGift.
            /// </summary>
            public int expireAfter;
            public List<int> targets = new List<int>();
            /// <summary>
            /// Defaults to the boxed integer 0, so a gift with no payload still serializes a value.
            /// </summary>
            public Object data = 0;
        }
        public RequestObj info = new RequestObj();

        public string GameKey;

        private CreateGiftResponse _response;

        protected override string Uri
        {
            // GameKey is concatenated as is. A null GameKey gives "/v1/game//gift".
            get { return "/v1/game/" + this.GameKey + "/gift"; }
        }

        protected override HttpMethod Method
        {
            get { return HttpMethod.POST; }
        }

        protected override String ContentType
        {
            get { return "application/json"; }
        }

        protected override byte[] GetRequestBody()
        {
            return Encoding.UTF8.GetBytes(JsonWriter.Serialize(info));
        }

        protected override void ReadResponseBody(System.IO.Stream responseStream)
        {
            JsonReader jr = new JsonReader(responseStream);
            _response = new CreateGiftResponse();
            _response.sentGifts = jr.Deserialize<CreateGiftResponse.SentGift[]>();
        }

        public CreateGiftResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
