using System;
using System.Collections.Generic;
using System.Text;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class UpdateExternalFriendsRequest : AuthenticatedRestRequest
    {
        public class RequestObj
        {
            public string source;
            public List<string> list = new List<string>();
        }
        public RequestObj info = new RequestObj();

        public string GameKey;

        protected override string Uri
        {
            get { return "/v1/game/" + this.GameKey + "/friends"; }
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
        }

        public void GetResponse()
        {
            Execute();
        }
    }
}
