/*
 * Creates an account. GetRequestBody POSTs info as UTF-8 JSON to /v1/account, and ReadResponseBody
 * deserializes the reply into a CreateAccountResponse. GetResponse runs the base class Execute and
 * then returns what ReadResponseBody stored.
 */
using System;
using System.Text;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class CreateAccountRequest : RestRequest
    {
        public class RequestObj
        {
            public string lang;
            public string fbId;
            public string fbTkn;
            public string uuid;
            public string fname;
            public string lname;
        }
        public RequestObj info = new RequestObj();

        private CreateAccountResponse _response;



        protected override string Uri
        {
            get { return "/v1/account"; }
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
            _response = jr.Deserialize<CreateAccountResponse>();
        }

        /// <summary>
        /// Returns null unless ReadResponseBody ran during Execute, because that is the only place
        /// _response is set.
        /// </summary>
        public CreateAccountResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
