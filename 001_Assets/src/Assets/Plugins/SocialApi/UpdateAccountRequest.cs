using System;
using System.Text;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class UpdateAccountRequest : AuthenticatedRestRequest
    {
        public class RequestObj
        {
            public string fbId;
            public string fbTkn;
            public string fname;
            public string lname;
        }
        public RequestObj info = new RequestObj();

        protected override string Uri
        {
            get { return "/v1/account"; }
        }

        protected override HttpMethod Method
        {
            get { return HttpMethod.PUT; }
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
