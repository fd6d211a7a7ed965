/*
 * Checks the licence library on its own, with no app running. Generated key pairs carry a text
 * from one instance to another, encryption before any key import throws, serial checksums are
 * checked, and an activation is refused. Key material passes between instances only as the XML
 * strings that GenerateClientKeys returns.
 */
using Jaldevia.LicenseCryptLib;
using Xunit;

namespace AIO_App.Tests;

// The licence library through its public classes.
public class LicenseLibraryTests
{
    [Fact]
    public void GeneratedKeysEncryptAndDecrypt()
    {
        var lib = new LicenseCryptImpl();
        // The keys are RSA parameters in .NET's XML form: both hold <Modulus>, and only the
        // private one holds the private exponent <D>.
        Assert.True(lib.GenerateClientKeys(out string pub, out string priv));
        Assert.Contains("<Modulus>", pub);
        Assert.DoesNotContain("<D>", pub);
        Assert.Contains("<D>", priv);

        // The sender imports only the public key, and a third instance with the private key
        // decrypts, so the round trip cannot depend on state left in one object.
        var sender = new LicenseCryptImpl();
        Assert.True(sender.ImportParameters(pub));
        string cipher = sender.Encrypt("DE_EN∑ABC");
        Assert.NotEqual("DE_EN∑ABC", cipher);

        var owner = new LicenseCryptImpl();
        owner.ImportParameters(priv);
        Assert.Equal("DE_EN∑ABC", owner.Decrypt(cipher));
    }

    [Fact]
    public void EncryptBeforeImportParametersThrows()
    {
        var lib = new LicenseCryptImpl();
        // Assert.Throws matches the exact type, so both calls must throw Exception itself and not
        // a subclass.
        Assert.Throws<Exception>(() => lib.Encrypt("text"));
        Assert.Throws<Exception>(() => lib.Decrypt("dGV4dA=="));
    }

    [Fact]
    public void SerialNumberChecksumIsChecked()
    {
        var lib = new LicenseCryptImpl();
        string body = "-AB3CD-EF4GH-JK5LM-NP6Q";
        Assert.True(lib.CheckSerialNumber("DEEN" + body + TestData.Checksum(body)));
        // Picks a checksum that cannot equal the real one: if the real one is 99 it uses 98,
        // otherwise 99.
        string wrong = TestData.Checksum(body) == "99" ? "98" : "99";
        Assert.False(lib.CheckSerialNumber("DEEN" + body + wrong));
    }

    [Fact]
    public void ActivationIsRefusedByTheLicenceServer()
    {
        Assert.NotNull(Environment.GetEnvironmentVariable("LICENSE_SERVER_URL"));
        var lib = new LicenseCryptImpl();
        lib.GenerateClientKeys(out string pub, out string priv);
        var customer = new CustomerForInsert(null, "", "", "", "", "", "", "", "", "", "", "", false, "", "", "ID", "", "", "", "", "", RoleType.mobile);
        Assert.False(lib.SendActivation("DEEN-AB3CD-EF4GH-JK5LM-NP6Q", pub, customer, priv));
    }
}
