/*
 * Runs uploads, downloads and API calls on UnityWebRequest and polls them from one coroutine on a
 * persistent singleton. Each public method builds a request, wraps it in a RequestWrapper with its
 * callbacks and timeout, and queues it; queuing sends the request at once and starts the polling
 * coroutine if none is running. Every 0.1 seconds the coroutine asks each wrapper whether it has
 * finished, failed or timed out, then removes it and calls Finish, which fires one success or
 * failure callback and disposes the request.
 */
using PriroNix.BaseClass;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace PriroNix.Utilities
{
    /// <summary>
    /// Holds one request, its mode and the callbacks for that mode; each static factory fills only
    /// the callbacks its mode uses.
    /// </summary>
    class RequestWrapper
    {
        public enum Mode
        {
            Upload,
            Download,
            APICall
        }
        private UnityWebRequest www;
        private Mode mode;
        private Action onFailure;

        /// <summary>
        /// Seconds measured against Time.time from Start, so it follows Unity's scaled game time.
        /// </summary>
        private float timeout;
        private float startTime;

        private string name => mode.ToString() + " to URL : " + www.url;

        // On API Callback
        Action<string> onAPIReceive;

        // On Upload Success Callback
        Action onUploadFinish;

        // On Success Download Callback, UploadHandlerBuffer Data
        Action<byte[]> onDownloadFinish;

        // On Block Progress Callback
        Action<float> onProgress;

        public RequestWrapper(UnityWebRequest WWW, Mode Type, float Timeout, Action OnFailure)
        {
            this.www = WWW;
            this.mode = Type;
            this.timeout = Timeout;
            this.onFailure = OnFailure;
        }

        /// <summary>
        /// Sends the request and records the start time that Process compares with timeout.
        /// </summary>
        public void Start()
        {
            www.SendWebRequest();
            startTime = Time.time;
        }

        /// <summary>
        /// Reports progress in upload and download modes, then returns true once the request is
        /// done, has a network error or has run past timeout. Example: timeout 10 and a start at
        /// 3.0 give true from Time.time 13.0 on, even if the request is still running.
        /// </summary>
        public bool Process()
        {
            if (mode == Mode.Download)
                Util.SafeInvoke(onProgress, www.downloadProgress);
            else if (mode == Mode.Upload)
                Util.SafeInvoke(onProgress, www.uploadProgress);

            return www.isDone || www.isNetworkError || (Time.time - startTime >= timeout);
        }

        public void Finish()
        {
            // A network error or an HTTP error status (400 and up) is checked before isDone,
            // because a request that fails is also done.
            if (www.isNetworkError || www.isHttpError)
            {
                Util.SafeInvoke(onFailure);
            }
            else if (www.isDone)
            {
                // An APICall succeeds only on status 200 or 202; any other status below 400, such
                // as 201 or 204, goes to onFailure.
                switch (mode)
                {
                    case Mode.Upload:
                        Util.SafeInvoke(onUploadFinish);
                        onUploadFinish = null;
                        break;

                    case Mode.Download:
                        Util.SafeInvoke(onDownloadFinish, www.downloadHandler.data);
                        onDownloadFinish = null;
                        break;

                    case Mode.APICall:
                        if (www.responseCode == 200 || www.responseCode == 202)
                        {
                            var result = System.Text.Encoding.UTF8.GetString(www.downloadHandler.data);
                            Util.SafeInvoke(onAPIReceive, result);
                            onAPIReceive = null;
                        }
                        else
                        {
                            Util.SafeInvoke(onFailure);
                        }
                        break;
                }
            }
            else
            {
                // Reached on timeout: the request is neither done nor in error yet, so it counts
                // as a failure.
                Util.SafeInvoke(onFailure);
            }
            // All callbacks are cleared so none can fire again for this request.
            onProgress = null;
            onFailure = null;

            // Dispose ASAP
            www.Abort();
            www.Dispose();
        }

        public static RequestWrapper Download(UnityWebRequest WWW, float Timeout, Action<byte[]> OnSuccess, Action<float> OnProgress, Action OnFailure)
        {
            return new RequestWrapper(WWW, Mode.Download, Timeout, OnFailure)
            {
                onProgress = OnProgress,
                onDownloadFinish = OnSuccess
            };
        }

        public static RequestWrapper Upload(UnityWebRequest WWW, float Timeout, Action OnSuccess, Action<float> OnProgress, Action OnFailure)
        {
            return new RequestWrapper(WWW, Mode.Upload, Timeout, OnFailure)
            {
                onUploadFinish = OnSuccess,
                onProgress = OnProgress
            };
        }

        public static RequestWrapper CallAPI(UnityWebRequest WWW, float Timeout, Action<string> OnSuccess, Action OnFailure)
        {
            return new RequestWrapper(WWW, Mode.APICall, Timeout, OnFailure)
            {
                onAPIReceive = OnSuccess
            };
        }
    }

    public class WebRequestManager : PersistentSingletonBehaviour<WebRequestManager>
    {
        private List<RequestWrapper> requests = new List<RequestWrapper>();
        private bool isProcessing = false;
        /// <summary>
        /// The request starts before it is added; isProcessing keeps a single polling coroutine
        /// running at a time.
        /// </summary>
        private void QueueRequest(RequestWrapper rw)
        {
            rw.Start();
            requests.Add(rw);
            if (!isProcessing)
            {
                isProcessing = true;
                StartCoroutine(ProcessRequest());
            }
        }
        /// <summary>
        /// Walks the list backwards so removing the current entry does not shift entries not yet
        /// visited. A request queued during the wait is picked up on the next pass, and the flag is
        /// reset once the list empties so the next QueueRequest starts a new coroutine.
        /// </summary>
        private IEnumerator ProcessRequest()
        {
            while (requests.Count > 0 && isProcessing)
            {
                for (int i = requests.Count - 1; i >= 0; i--)
                {
                    var currentRequest = requests[i];
                    if (currentRequest.Process())
                    {
                        requests.Remove(currentRequest);
                        currentRequest.Finish();
                    }
                }
                yield return new WaitForSeconds(0.1f);
            }
            isProcessing = false;
        }

        /// <summary>
        /// Posts the bytes as a multipart form field; here timing out relies on the wrapper's
        /// timeout alone.
        /// </summary>
        public void UploadFile(string URL, string FieldName, byte[] FileData, string FileName, float Timeout, Action OnSuccess, Action<float> OnProgress, Action OnFailure)
        {
            var form = new WWWForm();
            form.AddBinaryData(FieldName, FileData, FileName);

            var uwr = UnityWebRequest.Post(URL, form);

            var request = RequestWrapper.Upload(uwr, Timeout, OnSuccess, OnProgress, OnFailure);
            QueueRequest(request);
        }

        public void DownloadFile(string URL, float Timeout, Action<byte[]> OnSuccess, Action<float> OnProgress, Action OnFailure)
        {
            // UnityWebRequest.timeout takes whole seconds, so a Timeout of 2.5 becomes 2, while
            // the wrapper's own check uses the full 2.5.
            UnityWebRequest www = new UnityWebRequest(URL, "GET", new DownloadHandlerBuffer(), null)
            {
                timeout = (int)Timeout
            };

            var request = RequestWrapper.Download(www, Timeout, OnSuccess, OnProgress, OnFailure);
            QueueRequest(request);

        }

        public void GetAPIContent(string URL, string PostData, Dictionary<string, string> headers, float Timeout, Action<string> OnSuccess, Action OnFailure)
        {
            UnityWebRequest www;
            // A null or empty PostData sends a GET; otherwise a POST with the text as a raw UTF-8
            // body and a buffer for the response.
            if (string.IsNullOrEmpty(PostData))
            {
                www = UnityWebRequest.Get(URL);
            }
            else
            {
                www = new UnityWebRequest(URL, "POST");
                www.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(PostData));
                www.downloadHandler = new DownloadHandlerBuffer();
            }

            if (headers != null)
                foreach (var k in headers)
                {
                    www.SetRequestHeader(k.Key, k.Value);
                }

            www.timeout = (int)Timeout;
            var request = RequestWrapper.CallAPI(www, Timeout, OnSuccess, OnFailure);
            QueueRequest(request);
        }
    }
}
