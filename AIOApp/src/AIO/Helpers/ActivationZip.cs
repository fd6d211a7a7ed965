/*
 * Writes the stored public key and device ID into text files in a Library/Activation folder beside
 * Documents, then packs that folder into UnlockZip.zip and offers it through the toolkit's file
 * saver. GenerateZip prepares the files and calls CompressDirectory, which zips and saves them and
 * logs any exception to the console instead of rethrowing it, so GenerateZip returns true on every
 * path.
 */
using AIO_App.Helpers;
namespace AIO.Helpers;

using CommunityToolkit.Maui.Storage;

using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Storage;

class ActivationZip
{
    public ActivationZip()
    {
        
    }
    public async Task<Boolean> GenerateZip()
    {
        String _LibPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            "..", "Library", "Activation"
            );
        string _licPath = System.IO.Path.Combine(_LibPath, "pubkey.xml");
        string _hwPath = System.IO.Path.Combine(_LibPath, "hw.txt");
        string _pubKey = Settings.Current.str_PubKey;
        string _androidID = Settings.Current.str_AndroidID;

        if (!Directory.Exists(_LibPath))
        {
            Directory.CreateDirectory(_LibPath);
        }
        // pubkey.xml is rebuilt on every call, so it always holds the current key.
        if(File.Exists(_licPath))
        { File.Delete(_licPath); }
        if (!File.Exists(_licPath))
        {
            using (StreamWriter sw = new StreamWriter(_licPath, false))
            {
                sw.WriteLine(_pubKey);
            }
        }

        // hw.txt is written only when absent, so an existing file keeps its earlier ID.
        if (!File.Exists(_hwPath))
        {
            using (StreamWriter sw = new StreamWriter(_hwPath, false))
            {
                sw.WriteLine(_androidID);
            }
        }
        // The old archive is removed first because Directory.GetFiles would otherwise list it and
        // pack it into the new one.
        if (File.Exists(System.IO.Path.Combine(_LibPath, "UnlockZip.zip")))
        { File.Delete(System.IO.Path.Combine(_LibPath, "UnlockZip.zip")); }

        CompressDirectory(_LibPath, System.IO.Path.Combine(_LibPath, "UnlockZip.zip"));

        return true;
    }




    private void CompressDirectory(string DirectoryPath, string OutputFilePath, int CompressionLevel = 9)
    {

        try
        {
            string[] filenames = Directory.GetFiles(DirectoryPath);
            using (ZipOutputStream OutputStream = new ZipOutputStream(File.Create(OutputFilePath)))
            {
                OutputStream.SetLevel(CompressionLevel);
                byte[] buffer = new byte[4096];
                foreach (string file in filenames)
                {
                    // Entries use only the file name, so the archive is flat.
                    ZipEntry entry = new ZipEntry(System.IO.Path.GetFileName(file));
                    entry.DateTime = DateTime.Now;
                    OutputStream.PutNextEntry(entry);
                    using (FileStream fs = File.OpenRead(file))
                    {
                        int sourceBytes;
                        // Copies in 4096-byte chunks until Read returns 0; the final zero-length
                        // Write adds nothing.
                        do
                        {
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            OutputStream.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                    }
                }
                // Finish writes the central directory, so the archive is complete before it is
                // reopened below.
                OutputStream.Finish();
                OutputStream.Close();
            }

            FileSaver.Default.SaveAsync("UnlockZip.zip", File.OpenRead(OutputFilePath));

        }
        catch (Exception ex)
        {
            Console.WriteLine("Exception during processing {0}", ex);
        }
    }


}
