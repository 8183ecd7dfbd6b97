using System;

namespace Veltalia.SocialApi
{
    internal class VerifyAppleReceiptResponse
    {
        public String bundleId;
        public String productSku;
        public String quantity;
    }
}
