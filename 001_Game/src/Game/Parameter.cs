/*
 * Holds shared string constants: save keys, names for the downloaded asset bundle folder and its
 * file list, and in-app purchase product ids. S3_BUNDLE_PATH is the only computed member, and it
 * is rebuilt on every read.
 */
using UnityEngine;

namespace Game {
  public class Parameter {
    #region "FOLDER"
    public static string USERDATA_KEY = "userData";
    public static string TRACKINGDATA_KEY = "trackingData";
    /// <summary>
    /// The bundle path joins the base address, a fixed platform segment, a fixed second segment and
    /// Application.version, and ends with a slash. Each app version therefore reads its own folder,
    /// and file names can be appended directly.
    /// </summary>
    public static string S3_BUNDLE_PATH {
      get {
        string osTarget;
        string ver;
        osTarget = "android/";

        ver = "live/";

        string address = "https://bundles.example/";
        return address + osTarget + ver + Application.version + "/";
      }
    }
    public static string BUNDLE_FOLDER = "/BundledAssets/";
    public static string S3_FILENAME = "onlineAssets.txt";
    public static string INITIAL_TO_COPY_FILE = "toCopy";

    #endregion

    #region "IAP"
    /// <summary>
    /// Product ids come in pairs: a regular id and a matching _sale id for each of the three pack
    /// kinds.
    /// </summary>
    public static string IAPPACK_CONS_02 = "iappack_cons_02";
    public static string IAPPACK_CONS_02_SALE = "iappack_cons_02_sale";
    public static string IAPPACK_NONCONS_02 = "iappack_noncons_02";
    public static string IAPPACK_NONCONS_02_SALE = "iappack_noncons_02_sale";
    public static string IAPPACK_NONRENEWSUB_02 = "iappack_nonrenewsub_02";
    public static string IAPPACK_NONRENEWSUB_02_SALE = "iappack_nonrenewsub_02_sale";
    #endregion
  }
}
