/*
 * Public facade that forwards each call to one private LicenseCryptOperations, so key state is
 * shared by all calls on the same instance. ImportParameters must come before Encrypt or Decrypt,
 * and SendActivation replaces the imported key with its private key.
 */
namespace Jaldevia.LicenseCryptLib
{
    public  class LicenseCryptImpl
    {
        private LicenseCryptOperations Operations= new LicenseCryptOperations();

        public bool ImportParameters(string key)
        {
            return Operations.ImportParameters(key);
        }

        public string Encrypt(string text)
        {
            return Operations.Encrypt(text); ;
        }

        public string Decrypt(string text)
        {
            return Operations.Decrypt( text);
        }

        public bool CheckSerialNumber( string text)
        {
            return Operations.CheckSerialNumber( text);
        }

        public bool SendActivation(string act, string pubk, CustomerForInsert cfi ,string privKey)
        {
            return Operations.SendActivation( act,  pubk, cfi,privKey);
        }

        /// <summary>
        /// Does not touch the imported key; the XML strings it returns are in the format
        /// ImportParameters reads.
        /// </summary>
        public bool GenerateClientKeys(out string publicKey, out string privateKey)
        {
            return Operations.GenerateKeys(out publicKey, out privateKey);
        }
    }
}
