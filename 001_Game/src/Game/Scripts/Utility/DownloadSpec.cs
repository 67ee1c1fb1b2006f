/*
 * Runs file downloads through a small pool of WebClient instances, where DownloadSpec carries the
 * url, target path, per-download callbacks and optional HEAD results. webClients maps each pooled
 * client to the spec it is running, or to null when idle, and maxThread caps how many clients
 * exist. A spec that finds neither an idle client nor room for a new one waits in downloadQueue
 * until a finishing client takes it, in arrival order. DownloadFile first makes sure a
 * process-wide certificate validation callback is installed. allCompleted fires whenever a
 * completion leaves no client holding a spec.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Linq;

namespace Game.Scripts.Utility
{
    public class DownloadSpec
    {
        public string
            url;

        public string
            savePath;

        public Action<DownloadSpec, AsyncCompletedEventArgs>
            onComplete;

        public Action<DownloadSpec>
            onStarted;

        public Action<DownloadSpec, long, long>
            onProgress;

        /// <summary>
        /// Set only by TryHead; an HTTP response without a length header gives -1 here.
        /// </summary>
        public long
            contentLength;

        public string
            contentType;

        //file size in bytes
        public void TryHead()
        {
            // Blocks the caller until headers arrive; a failed request throws from GetResponse and
            // leaves contentLength and contentType as they were.
            WebRequest webRequest = WebRequest.Create(url);
            webRequest.Method = "HEAD";

            // Get the server response.
            WebResponse webResponse = webRequest.GetResponse();

            // Get file size
            contentLength = webResponse.ContentLength;
            contentType = webResponse.ContentType;

            // Close the handle
            webResponse.Close();
        }
    }

    public static class NetUtility
    {

        public static void CancelAll()
        {
            // Emptying the queue first means any completion handled while the clients are still
            // registered finds no queued spec to start on a client being cancelled.
            downloadQueue.Clear();

            // Keys are copied because completion handlers write to webClients, and changing a
            // dictionary while enumerating it throws.
            foreach ( var wc in webClients.Keys.ToArray())
            {
                wc.CancelAsync();
            }

            // With every entry gone, late events from the cancelled clients hit the early return
            // in both handlers, and the next DownloadFile builds a new pool.
            webClients.Clear();
        }

        public static void InitSslCallback()
        {
            if (initialized) return;

            // ServicePointManager's callback applies to every HTTPS connection made through
            // WebRequest or WebClient in the process, TryHead included.
            ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;

            initialized = true;
        }

        private static bool initialized = false;

        private static bool
            MyRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain,
                SslPolicyErrors sslPolicyErrors)
        {
            bool isOk = true;
            // A name mismatch or missing certificate is rejected at once;
            // RemoteCertificateChainErrors alone gives zero in this test and goes on to the chain
            // checks.
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
            {
                return false;
            }

            // If there are errors in the certificate chain, look at each error to determine the cause.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                for (int i = 0; i < chain.ChainStatus.Length; i++)
                {
                    if (chain.ChainStatus[i].Status == X509ChainStatusFlags.RevocationStatusUnknown)
                    {
                        continue;
                    }

                    // Each status other than RevocationStatusUnknown triggers a rebuild with
                    // online revocation over the whole chain, a one-minute fetch timeout, and
                    // unknown revocation tolerated for end and authority certificates.
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown
                        | X509VerificationFlags.IgnoreEndRevocationUnknown;
                    // The first failed rebuild rejects the certificate and ends the loop; if every
                    // status was skipped, isOk stays true.
                    var ok = chain.Build((X509Certificate2) certificate);
                    if (!ok)
                    {
                        isOk = false;
                        break;
                    }
                }
            }

            return isOk;
        }

        /// <summary>
        /// A null value means the client is idle, and a spec means it is running that spec. Entries
        /// are added by DownloadFile and removed only by CancelAll.
        /// </summary>
        public static Dictionary<WebClient, DownloadSpec> webClients = new Dictionary<WebClient, DownloadSpec>();
        /// <summary>
        /// Zero means unset, so the first DownloadFile sets it to one less than the processor count
        /// but at least 1: 4 cores give 3 clients.
        /// </summary>
        public static int maxThread = 0;

        public static List<DownloadSpec> downloadQueue = new List<DownloadSpec>();

        public static System.Action
            allCompleted = null;

        public static Action<DownloadSpec, AsyncCompletedEventArgs>
            oneCompleted = null;

        public static Action<DownloadSpec>
            oneStarted = null;

        public static Action<DownloadSpec, long, long>
            oneProgress = null;

        public static void DownloadFile(DownloadSpec ds)
        {
            InitSslCallback();

            if (maxThread == 0)
            {
                maxThread = System.Math.Max(
                    1, UnityEngine.SystemInfo.processorCount - 1);
            }

            WebClient wc = null;
            // A new client is made only below the cap and is registered with this spec at once; wc
            // is then non-null, so the reuse scan below picks nothing.
            if (webClients.Count < maxThread)
            {
                wc = new WebClient();
                webClients[wc] = ds;

                UnityUtility.Log("Creating new socket: " + wc + ": " + webClients.Count + "/" + maxThread);

                wc.DownloadFileCompleted += DownloadFileCompleted;
                wc.DownloadProgressChanged += DownloadProgressChanged;
            }

            foreach (var item in webClients)
            {
                // Takes the first client that has no spec and that WebClient reports as not busy;
                // later matches are skipped by the wc == null test.
                if (wc == null && item.Value == null && !item.Key.IsBusy)
                {
                    
                    UnityUtility.Log("Reusing socket: " + item.Key + " for " + ds.url);

                    wc = item.Key;
                }
            }

            if (wc == null)
            {
                downloadQueue.Add(ds);
                return;
            }

            webClients[wc] = ds;
            StartDownload(ds, wc);
        }

        static void StartDownload(DownloadSpec ds, WebClient wc)

        {
            wc.DownloadFileAsync(new Uri(ds.url), ds.savePath);

            if (ds.onStarted != null)
            {
                ds.onStarted(ds);
            }

            if (oneStarted != null)
            {
                oneStarted(ds);
            }

            UnityUtility.Log("Downloading " + ds.url + " to " + ds.savePath);
        }

        static private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            WebClient wc = (WebClient) sender;

            DownloadSpec sp;
            // A client dropped by CancelAll has no entry left, so its late progress is ignored.
            if (!webClients.TryGetValue(wc, out sp))
            {
                return;
            }
            if (sp.onProgress != null)
            {
                sp.onProgress(sp, e.BytesReceived, e.TotalBytesToReceive);
            }

            if (oneProgress != null)
            {
                oneProgress(sp, e.BytesReceived, e.TotalBytesToReceive);
            }
        }

        static void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            WebClient wc = (WebClient) sender;

            DownloadSpec sp;
            // A client dropped by CancelAll has no entry left, so its late completion is ignored.
            if (!webClients.TryGetValue(wc, out sp))
            {
                return;
            }
            // Marking the client idle before the callbacks lets a callback's own DownloadFile
            // reuse it.
            webClients[wc] = null;

            if (oneCompleted != null)
            {
                oneCompleted(sp, e);
            }

            if (sp.onComplete != null)
            {
                sp.onComplete(sp, e);
            }

            // The next queued spec starts on the same client in first-in order, unless a callback
            // above has already started a download on it.
            if (downloadQueue.Count > 0 && webClients[wc] == null)
            {
                var next = downloadQueue[0];
                webClients[wc] = next;
                downloadQueue.RemoveAt(0);
                StartDownload(next, wc);
            }
            else
            {
                // Reached when the queue is empty or a callback already took this client; any
                // client still holding a spec means work remains, so allCompleted waits.
                foreach (var item in webClients)
                {
                    if (item.Value != null)
                    {
                        return;
                    }
                }
                // Fires each time the pool drains, whether the last download succeeded or failed,
                // since e is not inspected.
                if (allCompleted != null)
                {
                    allCompleted();
                }
            }
        }
    }

}
