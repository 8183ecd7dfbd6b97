/*
 * Fields JsonFx fills from the account-creation reply. _Login_NewAccount discards them.
 */
using System;

namespace Veltalia.SocialApi
{
    internal class CreateAccountResponse
    {
        public String lang;
        public String fbId;
        public String uuid;
        public String fname;
        public String lname;
    }
}
