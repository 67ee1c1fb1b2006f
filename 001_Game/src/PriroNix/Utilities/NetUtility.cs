/*
 * Runs file downloads through a pool of WebClient instances. The static webClients map pairs each
 * client with the spec it serves, and a null value marks an idle client. DownloadFile gives a spec
 * to a new or idle client or appends it to downloadQueue. Each completion frees its client, starts
 * the next queued spec on it, and fires allCompleted once no client is busy. Per-spec callbacks on
 * DownloadSpec run beside the global ones here, and InitSslCallback installs a process-wide
 * certificate check before any download.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;

using System.Collections.Generic;

namespace PriroNix.Utilities {
    public class DownloadSpec {
        public string url;
        public string savePath;
        /// <summary>
        /// Gets the WebClient completion arguments, whose Cancelled and Error properties tell a
        /// finished download from a cancelled or failed one.
        /// </summary>
        public Action<DownloadSpec, AsyncCompletedEventArgs> onComplete;
        public Action<DownloadSpec> onStarted;
        public Action<DownloadSpec, long, long> onProgress;
    }

    public static class NetUtility {
        public static Dictionary<WebClient, DownloadSpec> webClients = new Dictionary<WebClient, DownloadSpec>();
        /// <summary>
        /// Zero means unset: DownloadFile sets it on first use to processor count minus one, at
        /// least one, so four cores allow three clients.
        /// </summary>
        public static int maxThread = 0;
        public static List<DownloadSpec> downloadQueue = new List<DownloadSpec>();
        public static Action allCompleted = null;
        public static Action<DownloadSpec, AsyncCompletedEventArgs> oneCompleted = null;
        public static Action<DownloadSpec> oneStarted = null;
        public static Action<DownloadSpec, long, long> oneProgress = null;

        /// <summary>
        /// WebClient raises its completion event for a cancelled download with Cancelled set, so
        /// each busy client is still freed through DownloadFileCompleted.
        /// </summary>
        public static void CancelAll() {
            downloadQueue.Clear();
            foreach (KeyValuePair<WebClient, DownloadSpec> pair in webClients) {
                pair.Key.CancelAsync();
            }
        }

        static bool initialized = false;
        /// <summary>
        /// The callback on ServicePointManager applies to the whole process; the flag makes repeat
        /// calls do nothing.
        /// </summary>
        public static void InitSslCallback() {
            if (initialized) return;
            ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;
            initialized = true;
        }

        /// <summary>
        /// Rejects a name mismatch or a missing certificate outright. For other errors it walks the
        /// chain statuses and skips unknown revocation. Any other status makes it rebuild the chain
        /// with online revocation checks over the whole chain, a one-minute retrieval timeout and
        /// unknown revocation ignored; a failed rebuild rejects. With no errors it accepts.
        /// </summary>
        static bool MyRemoteCertificateValidationCallback(System.Object sender,
           X509Certificate certificate,
           X509Chain chain,
           SslPolicyErrors sslPolicyErrors) {
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None) {
                return false;
            }

            bool isOk = true;
            // If there are errors in the certificate chain, 
            // look at each error to determine the cause.
            if (sslPolicyErrors != SslPolicyErrors.None) {
                for (int i = 0; i < chain.ChainStatus.Length; i++) {
                    // http://msdn2.microsoft.com/en-us/system.security.cryptography.x509certificates.x509chainstatusflags.aspx
                    if (chain.ChainStatus[i].Status == X509ChainStatusFlags.RevocationStatusUnknown) {
                        continue;
                    }

                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown
                        | X509VerificationFlags.IgnoreEndRevocationUnknown;

                    bool chainIsValid = chain.Build((X509Certificate2)certificate);

                    if (!chainIsValid) {
                        isOk = false;
                        break;
                    }
                }
            }

            return isOk;
        }

        public static void DownloadFile(DownloadSpec ds) {
            InitSslCallback();
            if (maxThread == 0) {
                maxThread = Math.Max(1, SystemInfo.processorCount - 1);
            }

            WebClient wc = null;
            // New clients are made only while the pool is below maxThread; each keeps its handlers
            // and stays in the map for reuse.
            if (webClients.Count < maxThread) {
                wc = new WebClient();
                webClients[wc] = ds;
                wc.DownloadFileCompleted += DownloadFileCompleted;
                wc.DownloadProgressChanged += DownloadProgressChanged;
            }

            if (wc == null) {
                // Takes the last idle client found, if any, and claims it by mapping it to ds.
                foreach (KeyValuePair<WebClient, DownloadSpec> kvp in webClients) {
                    if (kvp.Value == null) {
                        wc = kvp.Key;
                    }
                }

                if (wc != null) {
                    webClients[wc] = ds;
                }
            }

            if (wc == null) {
                // Queued specs are started in arrival order as clients free up.
                downloadQueue.Add(ds);
            } else {
                StartDownload(ds, wc);
            }
        }

        private static void StartDownload(DownloadSpec ds, WebClient wc) {
            wc.DownloadFileAsync(new Uri(ds.url), ds.savePath);
            if (ds.onStarted != null) {
                ds.onStarted(ds);
            }

            if (oneStarted != null) {
                oneStarted.Invoke(ds);
            }
        }

        private static void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
            WebClient wc = sender as WebClient;
            DownloadSpec spec = webClients[wc];

            if (spec.onProgress != null) {
                spec.onProgress(spec, e.BytesReceived, e.TotalBytesToReceive);
            }

            if (oneProgress != null) {
                oneProgress(spec, e.BytesReceived, e.TotalBytesToReceive);
            }
        }

        private static void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e) {
            WebClient wc = sender as WebClient;
            // Marks the client idle before the callbacks run, so a DownloadFile call made inside
            // them can reuse it.
            DownloadSpec spec = webClients[wc];
            webClients[wc] = null;

            if (oneCompleted != null) {
                oneCompleted(spec, e);
            }

            if (spec.onComplete != null) {
                spec.onComplete(spec, e);
            }

            // A freed client takes the next queued spec at once, keeping the pool busy, unless a
            // callback above has already started a download on it.
            if (downloadQueue.Count > 0 && webClients[wc] == null) {
                DownloadSpec specNext = downloadQueue[0];
                webClients[wc] = specNext;
                downloadQueue.RemoveAt(0);
                StartDownload(specNext, wc);
            } else {
                // Reached when the queue is empty or a callback reused this client. Any busy
                // client ends the check, so allCompleted waits for the last download to finish.
                foreach (KeyValuePair<WebClient, DownloadSpec> kvp in webClients) {
                    if (kvp.Value != null) {
                        return;
                    }
                }

                if (allCompleted != null) {
                    allCompleted();
                }
            }
        }
    };
}
