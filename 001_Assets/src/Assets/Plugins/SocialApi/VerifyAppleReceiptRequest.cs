using System;
using System.Text;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class VerifyAppleReceiptRequest : RestRequest
    {
        public class RequestObj
        {
            public string receipt;
        }
        public RequestObj info = new RequestObj();

        private VerifyAppleReceiptResponse _response;

        protected override string Uri
        {
            get { return "/v1/receipt/apple"; }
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
            _response = jr.Deserialize<VerifyAppleReceiptResponse>();
        }

        public VerifyAppleReceiptResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
