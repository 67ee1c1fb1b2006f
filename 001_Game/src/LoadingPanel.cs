/*
 * Shows the splash screen and brings the local asset bundles up to date before the game continues.
 * On first run, StartDownload seeds the persistent bundle folder from StreamingAssets. It then
 * fetches a JSON header and queues every bundle whose local size differs from the listed size.
 * NetUtility progress reports update a shared byte count and percentage under a mutex, and Update
 * copies the text to the screen on the main thread. Finish hides the download text and runs the
 * caller's callback. It runs when nothing needs downloading, when the header fetch fails, or after
 * all downloads are reported done.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using PriroNix;
using PriroNix.Utilities;
using System.ComponentModel;
using System.Net.NetworkInformation;
using Game;

public class LoadingPanel : MonoBehaviour
{
    [SerializeField] private GameObject splashScreen;
    [SerializeField] private GameObject downloadTextContainer;
    [SerializeField] private Text progressText;
    [SerializeField] private RectTransform loadingImage;
    /// <summary>
    /// Stores the last byte count reported for each download, so each progress report adds only the
    /// bytes received since the previous report.
    /// </summary>
    private Dictionary<DownloadSpec, string> progressMap = new Dictionary<DownloadSpec, string>();
    private Dictionary<DownloadSpec, long> speedMap = new Dictionary<DownloadSpec, long>();

    private Action onDownloadFinish;

    private HeaderData headerData;
    /// <summary>
    /// progressLock guards downloaded, speedMap and progressStr, and boolLock guards
    /// downloadFinished.
    /// </summary>
    private Mutex dictionaryLock;
    private Mutex boolLock;
    private Mutex progressLock;

    private bool downloadFinished;
    /// <summary>
    /// Sum of the asset and manifest sizes of every queued bundle, used as the denominator of the
    /// percentage.
    /// </summary>
    private long totalSizeToDownload;
    private double downloaded;
    /// <summary>
    /// Seconds counted since the first bytes arrived.
    /// </summary>
    private float elapsed;

    private string progressStr;
    private int progressLen;
    private bool active;

    public void Init(Action inOnDownloadFinish)
    {
        onDownloadFinish = inOnDownloadFinish;
        dictionaryLock = new Mutex();
        boolLock = new Mutex();
        progressLock = new Mutex();
        downloadFinished = false;
        downloaded = 0;
        elapsed = 0f;
        progressStr = string.Empty;
        progressLen = 0;
        // Update only acts while active is true, and active turns false once Update has run
        // Finish.
        active = true;

        gameObject.SetActive(true);

        StartCoroutine(StartDownload());

        return;
    }

    private IEnumerator StartDownload()
    {
        string source = Application.streamingAssetsPath + Parameter.BUNDLE_FOLDER;
        string target = Application.persistentDataPath + Parameter.BUNDLE_FOLDER;
        // The initial files are copied only when the persistent folder does not exist yet, and the
        // coroutine waits for the copy before any network request.
        if (!Directory.Exists(target))
        {
            AssetUtility.CreateDirectory(target);
            yield return AssetUtility.CopyInitialFile(source, target);
        }

        // The callbacks are registered before any download is queued.
        NetUtility.oneCompleted = OnComplete;
        NetUtility.oneProgress = OnProgress;
        NetUtility.allCompleted = OnAllCompleted;
        ADV.Web.DownloadFile(Parameter.S3_BUNDLE_PATH + Parameter.S3_FILENAME, 10f,
            (data) =>
            {
                int downloadCount = 0;
                string rawHeaderData = Encoding.Default.GetString(data);
                headerData = JsonUtility.FromJson<HeaderData>(rawHeaderData);
                int len = headerData.assets.Length;
                for (int i = 0;i < len;i++)
                {
                    OnlineAsset asset = headerData.assets[i];
                    string assetFile = Path.GetFileName(asset.assetURL);
                    string assetPath = AssetUtility.GetBundlePath(assetFile);
                    bool needDownload = true;
                    if (File.Exists(assetPath))
                    {
                        long currentSize = new FileInfo(assetPath).Length;
                        // A local file whose byte length equals the listed assetSize counts as
                        // current and is skipped. Size is the only check made.
                        if (currentSize == asset.assetSize) continue;
                    }

                    if (needDownload)
                    {
                        downloadCount++;
                        string manifestFile = Path.GetFileName(asset.manifestURL);
                        string manifestPath = AssetUtility.GetBundlePath(manifestFile);
                        // Both the asset and manifest sizes are added, matching the two downloads
                        // queued below.
                        totalSizeToDownload += asset.assetSize + asset.manifestSize;
                        NetUtilDownload(assetPath, asset.assetURL);
                        NetUtilDownload(manifestPath, asset.manifestURL);
                    }
                }
                // When every bundle is current, Finish is called directly from this callback.
                if (downloadCount == 0)
                {
                    Finish();
                }
            },
            (progress) =>
            {
            },
            () =>
            {
                // A failed header fetch also calls Finish, so start-up continues with the bundles
                // already on disk.
                Finish();
            });

        yield break;
    }

    void NetUtilDownload(string fullPath, string url)
    {
        NetUtility.DownloadFile(new DownloadSpec()
        {
            savePath = fullPath,
            url = url,
            onComplete = (ds, e) =>
            {
                if (e.Error == null)
                {
                    dictionaryLock.WaitOne();
                    dictionaryLock.ReleaseMutex();
                }
            }
        });
    }

    void OnProgress (DownloadSpec ds, long now, long total)
    {
        progressLock.WaitOne();
        if (speedMap.ContainsKey(ds))
        {
            // Example: reports of 100 and then 250 bytes for one download add 100, then 150.
            downloaded += (now - speedMap[ds]);
        }
        else
        {
            downloaded += now;
        }

        speedMap[ds] = now;
        // The percentage is all bytes received across downloads divided by totalSizeToDownload.
        string percent = Percent(downloaded / (float)totalSizeToDownload);
        progressStr = "Total: " + FileSize(downloaded) + " | " + FileSize(downloaded / elapsed) + "/s\n" + percent;
        progressStr = percent;
        progressLock.ReleaseMutex();
    }

    void OnComplete(DownloadSpec ds, AsyncCompletedEventArgs e)
    {
    }

    private void Update()
    {
        if (active)
        {
            if (downloadFinished)
            {
                // Finish runs here, on the main thread, rather than inside OnAllCompleted.
                // Clearing active makes it run only once from this path.
                Finish();
                active = false;
            }

            if (progressLen != progressStr.Length)
            {
                // The label is written only when its text has changed.
                if (progressText.text != progressStr)
                {
                    progressText.text = progressStr;
                }
            }

            //update speed
            if (downloaded > 0)
            {
                elapsed += Time.deltaTime;
            }
        }
    }

    void OnAllCompleted()
    {
        boolLock.WaitOne();
        // This only sets a flag under the lock, and Update picks it up on a later frame.
        downloadFinished = true;
        boolLock.ReleaseMutex();
    }

    private void Finish()
    {
        downloadTextContainer.SetActive(false);
        onDownloadFinish();
    }

    string FileSize(double len)
    {
        string[] sizes = { "B", "KB", "MB", "GB", "TB" };
        int order = 0;
        // Divides by 1024 until the value is below 1024 or the unit reaches TB. For example, 1536
        // gives "1.5 KB" and 5,000,000 gives "4.77 MB".
        while (len >= 1024 && order < sizes.Length - 1)
        {
            order++;
            len = len / 1024;
        }

        return string.Format("{0:0.##} {1}", len, sizes[order]);
    }

    string Percent(double p)
    {
        // P2 multiplies by 100 and keeps two decimals, so 0.4567 becomes about "45.67 %", with
        // spacing that depends on the culture.
        return string.Format("{0:P2}", p);
    }
}
