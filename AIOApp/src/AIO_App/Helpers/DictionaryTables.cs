namespace AIO_App.Helpers
{
    // The tables of a dictionary file (<DB>.db); the class names are the table names.

    /// <summary>
    /// A key: k as written, n normalised (no accents, digits or whitespace, upper case,
    /// '$'-separated tokens).
    /// </summary>
    public class uKey
    {
        public string k { get; set; }
        public string n { get; set; }
    }

    /// <summary>
    /// An entry: key k and its HTML text t (encrypted when the dictionary is Encrypted).
    /// </summary>
    public class uEnt
    {
        public string k { get; set; }
        public string t { get; set; }
    }

    /// <summary>
    /// The licence row: k is the encrypted licence text.
    /// </summary>
    public class uAct
    {
        public string k { get; set; }
    }
}
