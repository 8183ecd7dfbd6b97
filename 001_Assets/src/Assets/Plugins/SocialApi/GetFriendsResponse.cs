/*
 * Friend entries: a numeric id plus sources, each a tag and a value. _CacheFriends reads the tags
 * "fb" and "gc".
 */
using System;

namespace Veltalia.SocialApi
{
    internal class GetFriendsResponse
    {
        public class Friend
        {
            public class Source
            {
                public String source;
                public String data;
            }
            public Int32 id;
            public Source[] sources;
        }

        public Friend[] friends;
    }
}
