using System;
using System.Text;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class SaveGameDataRequest : AuthenticatedRestRequest
    {
        public class RequestObj
        {
            public string lang;
            public string gameVersion;
            public string hash;
            public object data;
        }
        public RequestObj info = new RequestObj();

        public string GameKey;

        private SaveGameDataResponse _response;

        protected override string Uri
        {
            get { return "/v1/game/" + this.GameKey + "/gamedata"; }
        }

        protected override HttpMethod Method
        {
            get { return HttpMethod.POST; }
        }

        protected override byte[] GetRequestBody()
        {
            return Encoding.UTF8.GetBytes(JsonWriter.Serialize(info));
        }

        protected override void ReadResponseBody(System.IO.Stream responseStream)
        {
            JsonReader jr = new JsonReader(responseStream);
            _response = jr.Deserialize<SaveGameDataResponse>();
        }

        public SaveGameDataResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
