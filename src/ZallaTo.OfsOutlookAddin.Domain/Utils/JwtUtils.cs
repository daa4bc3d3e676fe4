/*
 * Reads the contract id and expiry from a JWT payload without verifying its signature, succeeding
 * only when both claims are present.
 */
namespace ZallaTo.OfsOutlookAddin.Domain.Utils
{
    public static class JwtUtils
    {
        private class Payload
        {
            public string contractId { get; set; }
            /// <summary>
            /// -1 marks a missing exp claim, because the initializer's value remains when the
            /// payload lacks it.
            /// </summary>
            public long exp { get; set; } = -1;
        }
        public static bool TryGetFromToken(string tokenString, out string contractId, out long exp)
        {
            try
            {
                var payload = new JWT.Builder.JwtBuilder()
                    .DoNotVerifySignature()
                    .Decode<Payload>(tokenString);
                contractId = payload.contractId;
                exp = payload.exp;
                return payload.contractId != null && exp != -1;
            }
            catch 
            {
                contractId = null;
                exp = -1;
                return false;
            }
        }
    }
}
