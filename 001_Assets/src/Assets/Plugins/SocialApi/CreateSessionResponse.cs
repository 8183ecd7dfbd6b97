/*
 * Session reply. sessKey becomes _sessionKey, flTkn the stored token, and account.uuid the stored
 * uuid.
 */
using System;

namespace Veltalia.SocialApi
{
    internal class CreateSessionResponse
    {
        public class Account
        {
            public string uuid;
        }
        public String sessKey;
        public String flTkn;
        public Account account;
		public string location;
    }
}
