using System;

namespace Veltalia.SocialApi
{
    /// <summary>
    /// Error codes the Social API server gives in the body of a failed response.
    /// </summary>
    public enum RestErrorCode
    {
        None,
        BadInput,
        InvalidCredentials,
        DuplicateUuid,
        DuplicateFacebook,
        ResourceNotFound,
        SessionExpired
    }
}
