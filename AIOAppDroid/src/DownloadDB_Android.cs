using AIO_App.Helpers;
using AIO_App.Models;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace AIO_App.Droid
{
    /// <summary>
    /// Downloads one file into Documents/Download, reports progress through i_progress and the
    /// result through OnFileDownloaded.
    /// </summary>
    class DownloadDB_Android : BaseViewModel, IDownloadDB
    {
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        private int _i_progress;

        public bool b_downloading { get; set; }

        public int i_progress
        {
            get { return _i_progress; }
            set { SetProperty(ref _i_progress, value); }
        }

        public string str_name { get; set; }

        public void DownloadFile(string url)
        {
            b_downloading = true;

            string docsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string downloadPath = Path.Combine(docsPath, "Download");

            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(downloadPath);

            // A HEAD request checks that the file exists without fetching its body.
            var headRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            headRequest.Method = "HEAD";

            // A not-found answer comes as a WebException that carries the response. This is
            // thrown before the try block, so in this case OnFileDownloaded is not raised and
            // b_downloading stays true.
            HttpWebResponse headResponse;
            try { headResponse = (HttpWebResponse)headRequest.GetResponse(); }
            catch (WebException we) when ((we.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound) { headResponse = (HttpWebResponse)we.Response; }
            using (headResponse)
                if (headResponse.StatusCode == HttpStatusCode.NotFound)
                    throw new DLFileNotFoundException();

            try
            {
                WebClient webClient = new WebClient();

                // The local name is the last segment of the URL, so a later download of the same
                // name overwrites the earlier file.
                string filePath = Path.Combine(downloadPath, Path.GetFileName(url));

                if (File.Exists(filePath))
                    File.Delete(filePath);


                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
                webClient.DownloadProgressChanged += (s, e) =>
                {
                    i_progress = e.ProgressPercentage;
                };
                // The target path travels with the download as its user token, so Completed can
                // report it without shared state.
                // Returns at once; success or failure arrives later through Completed.
                webClient.DownloadFileAsync(new Uri(url), filePath, filePath);
            }
            catch (Exception) {
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadEventArgs(false, ""));
                }
                b_downloading = false;
            }
        }


        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (OnFileDownloaded != null)
                {
                    // Handlers run on the main thread: they update the UI and the download queue.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        OnFileDownloaded(this, new DownloadEventArgs(false, ""));
                    });
                }
            }
            else
            {
                if (OnFileDownloaded != null)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        OnFileDownloaded(this, new DownloadEventArgs(true, (string)e.UserState));
                    });

                }
            }
            // b_downloading stays true until the queue drops this download, so it is not started again.
            (sender as WebClient).Dispose();
        }
    }
}
