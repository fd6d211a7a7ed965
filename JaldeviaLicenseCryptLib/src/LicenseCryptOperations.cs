/*
 * Performs the licence cryptography and the activation call. Each instance holds one RSA provider
 * with whichever key ImportParameters last loaded from XML, and a flag blocks Encrypt and Decrypt
 * until that has happened. GenerateKeys writes key pairs in the same XML format, and
 * CheckSerialNumber checks a two-hex-digit checksum without any key. SendActivation posts an
 * ActivationRequest as JSON, then loads the caller's private key to decrypt the returned code.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;


using RestSharp;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text.Unicode;

namespace Jaldevia.LicenseCryptLib
{
    /// <summary>
    /// Values start at 1 and go into the JSON as numbers; SendActivation sends e_app.
    /// </summary>
    public enum TargetApplicationType
    {
        e_PC = 1,
        e_app = 2,
        e_any = 3,
    }
    public class LicenseCryptOperations
    {
        private RSACryptoServiceProvider RSA;

        /// <summary>
        /// Set only by ImportParameters. Encrypt and Decrypt throw until then, even though the
        /// constructor has already given the provider a key.
        /// </summary>
        bool init;

        // The licence server's address: the environment variable LICENSE_SERVER_URL, else the fixed address.
        public static string ServerAddress => Environment.GetEnvironmentVariable("LICENSE_SERVER_URL") ?? "http://10.1.8.131/";

        public LicenseCryptOperations()
        {         
            RSA =new RSACryptoServiceProvider(2048);
            init = false;
        }

        /// <summary>
        /// Expects XML of an RSAParameters as GenerateKeys writes it. A public-only key allows
        /// Encrypt, and a private one also allows Decrypt. Parse or import errors propagate, so a
        /// normal return is always true.
        /// </summary>
        public bool ImportParameters(string key)
        {
            bool ret;
            try
            {
                        
                StringReader sr = new StringReader(key);
                XmlSerializer xs = new XmlSerializer(typeof(RSAParameters));
                RSAParameters publicKey = (RSAParameters)xs.Deserialize(sr);
                RSA.ImportParameters(publicKey);
                ret = true;
            }
            catch
            {
                throw;
            }
            init = true;
            ret = true;
            return ret;
        }

        public string Encrypt(string text)
        {
            if (init == false)
            {
                throw new Exception("ImportParameters must be called first");
            }

            // Encrypts the UTF-16 text with OAEP padding. A 2048-bit key fits at most 214 bytes
            // (107 characters); longer text makes RSA.Encrypt throw.
            byte[] bytes=Encoding.Unicode.GetBytes(text);
            string d =Convert.ToBase64String( RSA.Encrypt(bytes,true));
            return d;
        }

        public string Decrypt(string text)
        {
            if (init == false)
            {
                throw new Exception("ImportParameters must be called first");
            }

            // Reverses Encrypt, from Base64 through OAEP decryption to UTF-16. It needs the
            // private key and matching padding, otherwise a CryptographicException escapes.
            byte[] data = Convert.FromBase64String(text);
            byte[] decryptedBytes = RSA.Decrypt(data, true);
            string decrypted = System.Text.Encoding.Unicode.GetString(decryptedBytes);
            return decrypted;
        }

       

        public bool CheckSerialNumber( string serialNumber)
        {
            bool check = true;

            // Everything before the first dash is dropped, and a serial with no dash throws
            // because IndexOf gives -1. Example: "K-AB-83" becomes "AB83", with body "AB" and
            // checksum "83".
            serialNumber = serialNumber.Substring(serialNumber.IndexOf("-"));
            serialNumber = serialNumber.Replace("-", "");
            serialNumber=serialNumber.ToUpper();

            string checksum = serialNumber.Substring(serialNumber.Length-2);
            serialNumber = serialNumber.Substring(0, serialNumber.Length - 2);

            // The generated digits are changed before the comparison. Body "ZZZ" sums to 270,
            // which masks to 14 and gives "0E", so it is compared as "1E".
            if (GenerateChecksum(serialNumber).Replace("0","1").Replace("O","A") != checksum)
            {
                check = false;
            }

            return check;
        }

        static string GenerateChecksum(string input)
        {
            // Convert the string into a byte array
            byte[] bytes = Encoding.ASCII.GetBytes(input);

            // Calculate the sum of all byte values
            int sum = 0;
            foreach (byte b in bytes)
            {
                sum += b;
            }

            // Mask the sum to the least significant byte
            sum &= 0xFF;

            // Convert the byte value to a string and pad it to two characters
            return sum.ToString("X2");
        }

        public bool GenerateKeys(out string pubKeyString, out string privKeyString)
        {
            pubKeyString=string.Empty;      
            privKeyString =string.Empty;    
            try
            {
                   
                // Makes a fresh pair unrelated to this instance's key and flag. On any exception
                // both outputs stay empty and false is returned.
                var rsa = new RSACryptoServiceProvider(2048);
                RSAParameters parametersPrivate = rsa.ExportParameters(true);
                RSAParameters parametersPublic = rsa.ExportParameters(false);          

                StringWriter sw = new StringWriter();
                XmlSerializer xs = new XmlSerializer(typeof(RSAParameters));
                xs.Serialize(sw, parametersPublic);

                pubKeyString = sw.ToString();

                sw = new StringWriter();
                xs = new XmlSerializer(typeof(RSAParameters));
                xs.Serialize(sw, parametersPrivate);
                privKeyString = sw.ToString();

            }
            catch
            {
                return false;
            }

            return true;

        }

        public bool SendActivation( string act, string pubk, CustomerForInsert cfi, string privKey)
        {
            ActivationResponse actResp = null;
            bool bRet = false;
            ActivationRequest actReq = new ActivationRequest(pubk, cfi, TargetApplicationType.e_app, act);

            // The JSON text is posted to "activation" under ServerAddress, which is read again on
            // every call.
            string request = JsonConvert.SerializeObject(actReq);
            RestClient client = new RestClient(new RestClientOptions(ServerAddress));
            var req = new RestRequest("activation", Method.Post);
            req.RequestFormat = DataFormat.Json;
            req.AddBody(request);
            var response = client.Execute(req);

            // A failed status or missing content returns false without changing the loaded key.
            if (response.IsSuccessStatusCode && response.Content != null)
            {


                actResp = JsonConvert.DeserializeObject<ActivationResponse>(response.Content);

                if (actResp != null && actResp.ActivationCode != null)
                {
                    // Replaces this instance's key with privKey, so later Encrypt and Decrypt
                    // calls use it. The result is true only when the decrypted code parses as a
                    // GUID; a code that cannot be decrypted throws instead.
                    ImportParameters(privKey);
                    Guid g;
                    bRet = Guid.TryParse(Decrypt(actResp.ActivationCode), out g);
                }

            }
            return bRet;


        }

    }


}
