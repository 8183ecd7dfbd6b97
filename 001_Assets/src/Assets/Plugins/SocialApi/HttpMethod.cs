using System;

namespace Veltalia.SocialApi
{
    internal enum HttpMethod
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
