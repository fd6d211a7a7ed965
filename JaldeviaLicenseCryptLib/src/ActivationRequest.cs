/*
 * Immutable body of an activation post: SendActivation fills it with the activation string, public
 * key, customer data and e_app. It then serializes it with Newtonsoft, which takes the JSON field
 * names from these property names.
 */
using System;

namespace Jaldevia.LicenseCryptLib
{
    public class ActivationRequest
    {
        public ActivationRequest(string publicKey, CustomerForInsert customerForInsert, TargetApplicationType targetApplication, string activationString)
        {
            PublicKey = publicKey;
            CustomerForInsert = customerForInsert;
            TargetApplication = targetApplication;
            ActivationString = activationString;
        }

        public String ActivationString { get; private set; }
        public String PublicKey { get; private set; }

        public CustomerForInsert CustomerForInsert { get; private set; }
        public TargetApplicationType TargetApplication { get; private set; }

       
    }
}
