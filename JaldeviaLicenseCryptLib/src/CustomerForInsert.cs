/*
 * Holds the customer record and role that travel inside an ActivationRequest. Every value is set
 * once through the constructor and only read afterwards. Newtonsoft writes each public property,
 * LoginPassword included, into the activation JSON under its own name.
 */
namespace Jaldevia.LicenseCryptLib
{
    /// <summary>
    /// Numbered from 1 with no zero member, so an unset RoleType (default 0) matches no name. With
    /// default settings Newtonsoft writes these as numbers, so the values, not the names, reach the
    /// server.
    /// </summary>
    public enum RoleType
    {
        e_normalUser = 1,
        e_adminUser = 2,
        e_superAdmin = 3,
        e_noLoginUser = 4,
        mobile = 5,
    }
    public class CustomerForInsert
    {
        /// <summary>
        /// Every field is passed by position in the order of the properties. Most parameters are
        /// strings, so two swapped arguments still compile and silently land in the wrong fields.
        /// </summary>
        public CustomerForInsert(int? customerNR, string firstName, string lastName, string street, string postalCode, string city, string country, string company, string department, string phoneNumber, string faxNumber, string email, bool? recievesMail, string loginName, string loginPassword, string externalUserID, string custom1, string custom2, string custom3, string custom4, string custom5, RoleType customerRole)
        {
            CustomerNR = customerNR;
            FirstName = firstName;
            LastName = lastName;
            Street = street;
            PostalCode = postalCode;
            City = city;
            Country = country;
            Company = company;
            Department = department;
            PhoneNumber = phoneNumber;
            FaxNumber = faxNumber;
            Email = email;
            RecievesMail = recievesMail;
            LoginName = loginName;
            LoginPassword = loginPassword;
            ExternalUserID = externalUserID;
            Custom1 = custom1;
            Custom2 = custom2;
            Custom3 = custom3;
            Custom4 = custom4;
            Custom5 = custom5;
            CustomerRole = customerRole;
        }

        /// <summary>
        /// Nullable, like RecievesMail, so a missing number is written to the JSON as null rather
        /// than 0.
        /// </summary>
        public int? CustomerNR { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Street { get; private set; }
        public string PostalCode { get; private set; }
        public string City { get; private set; }
        public string Country { get; private set; }
        public string Company { get; private set; }
        public string Department { get; private set; }
        public string PhoneNumber { get; private set; }
        public string FaxNumber { get; private set; }
        public string Email { get; private set; }
        public bool ?RecievesMail { get; private set; }
        public string LoginName { get; private set; }
        public string LoginPassword { get; private set; }
        public string ExternalUserID { get; private set; }
        public string Custom1 { get; private set; }
        public string Custom2 { get; private set; }
        public string Custom3 { get; private set; }
        public string Custom4 { get; private set; }
        public string Custom5 { get; private set; }
        public RoleType CustomerRole { get; private set; }
    }
}
