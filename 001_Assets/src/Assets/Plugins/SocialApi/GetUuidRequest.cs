using System;
using System.Text;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class GetUuidRequest : RestRequest
    {
        public string mac;
        public string odin;
        public string openudid;

        private GetUuidResponse _response;

        protected override string Uri
        {
            get { return "/v1/uuid"; }
        }

        protected override HttpMethod Method
        {
            get { return HttpMethod.POST; }
        }

        protected override byte[] GetRequestBody()
        {
            return Encoding.UTF8.GetBytes(JsonWriter.Serialize(this));
        }

        protected override void ReadResponseBody(System.IO.Stream responseStream)
        {
            JsonReader jr = new JsonReader(responseStream);
            _response = jr.Deserialize<GetUuidResponse>();
        }

        public GetUuidResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
