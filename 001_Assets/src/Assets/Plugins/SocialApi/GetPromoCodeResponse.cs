using System;

namespace Veltalia.SocialApi
{
    /// <summary>
    /// Deserialized by JsonFx; code is read from the matching JSON field.
    /// </summary>
    internal class GetPromoCodeResponse
    {
        public String code;
    }
}
