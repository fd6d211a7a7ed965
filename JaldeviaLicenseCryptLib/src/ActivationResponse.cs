/*
 * Answer to an activation post, read from the server's JSON. SendActivation decrypts
 * ActivationCode and accepts it only if it parses as a GUID.
 */
using System;

namespace Jaldevia.LicenseCryptLib
{
    public class ActivationResponse
    {
        public ActivationResponse(bool success, string activationCode)
        {
            Success = success;
            ActivationCode = activationCode;
        }

        public bool Success { get; private set; }
        public String ActivationCode { get; private set; }
    }
}
