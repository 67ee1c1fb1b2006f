/*
 * Fetches the current UTC time from the Date header of an HTTP response from a fixed web address
 * and passes it to onSuccess, or calls onError on a network error. Run it as a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;


public class ServerUtility {

    public static IEnumerator GetCurrentTime(Action<DateTime> onSuccess, Action onError) {
        using (UnityWebRequest www = UnityWebRequest.Get("http://google.com")) {
            yield return www.Send();

            if (www.isNetworkError) {
                Debug.Log("GetCurrentTime fail");
                onError();
            } else {
                Dictionary<string, string> headers = www.GetResponseHeaders();
                // Falls back to the device's UTC time when the response has no Date header.
                var currentTime = DateTime.UtcNow;

                if (headers.ContainsKey("Date")) {
                    // Expects the RFC 1123 form with a literal GMT and yields a UTC DateTime; a
                    // header in any other form makes ParseExact throw a FormatException.
                    currentTime = DateTime.ParseExact(headers["Date"],
                        "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                        CultureInfo.InvariantCulture.DateTimeFormat,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                    Debug.Log("GetCurrentTime success " + currentTime);
                }

                onSuccess(currentTime);
            }
        }
    }
}
