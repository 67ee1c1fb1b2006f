/*
 * Coroutine that sends a GET to a public site only to read the server's Date header as the current
 * time, falling back to the device clock when that header is absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

namespace Game
{
    public class ServerUtility
    {
        public static IEnumerator GetCurrentTime(Action<DateTime> onSuccess, Action onError)
        {
            using (UnityWebRequest www = UnityWebRequest.Get("http://google.com"))
            {
                // wait
                yield return www.Send();

                // check
                if (www.isNetworkError)
                {
                    // Only transport failures land here; a response with an HTTP error status
                    // still goes to the header path.
                    Debug.Log("GetCurrentTime fail");
                    onError();
                }
                else
                {
                    Dictionary<string, string> headers = www.GetResponseHeaders();

                    DateTime date = DateTime.Now;

                    if (headers.ContainsKey("Date"))
                    {
                        // AssumeUniversal without AdjustToUniversal returns the time converted to
                        // local, like the DateTime.Now fallback; a Date in another layout throws,
                        // so neither callback runs.
                        date = DateTime.ParseExact(
                            headers["Date"],
                            "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                            CultureInfo.InvariantCulture.DateTimeFormat,
                            DateTimeStyles.AssumeUniversal);

                        Debug.Log("GetCurrentTime success " + date);
                    }

                    onSuccess(date);
                }
            }
        }
    }
}
