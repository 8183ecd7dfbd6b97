/*
 * Authenticated POST to /v1/game/{GameKey}/session that opens a session. info goes out as UTF-8
 * JSON, and the reply is deserialized into CreateSessionResponse.
 */
using System;
using System.Text;

using JsonFx.Json;

namespace Veltalia.SocialApi
{
    internal class CreateSessionRequest : AuthenticatedRestRequest
    {
        public class RequestObj
        {
            public class Device
            {
                /// <summary>
                /// _GetSessionDevice never sets this field.
                /// </summary>
                public string pushToken;
                public string manufacturer;
                public string hwType;
                public string osType;
                public string osVersion;
                public string mac;
                public string odin;
                public string openudid;
            }

            /// <summary>
            /// Callers fill one set: flTkn alone for fast login, uuid plus device for normal login,
            /// or fbId plus fbTkn plus device for Facebook login.
            /// </summary>
            public string flTkn;
            public string fbId;
            public string fbTkn;
            public string uuid;
            public Device device;
        }
        public RequestObj info = new RequestObj();

        /// <summary>
        /// Empty by default, so an unset key gives "/v1/game//session".
        /// </summary>
        public String GameKey = String.Empty;

        private CreateSessionResponse _response;

        protected override string Uri
        {
            get { return "/v1/game/" + this.GameKey + "/session"; }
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
            _response = jr.Deserialize<CreateSessionResponse>();
        }

        public CreateSessionResponse GetResponse()
        {
            Execute();
            return _response;
        }
    }
}
