/*
 * Starts native shares and support mail and tracks whether a share is in progress. ShareTo and
 * ShareLink hand the request to the native wrapper and set processingShare. OnShareSuccess or
 * OnShareFailed clear it when the native side reports back with either a JSON MediaShareResult or
 * a one-character share type. SendSupportMail rebuilds customMetaDataMap through
 * UpdateHelpshiftMetaData and writes it into the mail body, so the mail reflects consent and login
 * at send time. Init must run first, because it creates the map.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using PriroNix;
using PriroNix.Native;

namespace Game
{
    /// <summary>
    /// The field names must equal the JSON keys in the share callbacks, since JsonUtility matches
    /// by name.
    /// </summary>
    [System.Serializable]
    public class MediaShareResult
    {
        public bool status;
        public string mediaShare;
    }

    public class ShareHandler
	{
        Main main;
        GameSupport gameSupport;

        /// <summary>
        /// Set as soon as a share is started and cleared by OnShareSuccess or OnShareFailed.
        /// </summary>
        bool processingShare;
        /// <summary>
        /// Cleared and refilled by each UpdateHelpshiftMetaData call. Afterwards Product, Platform,
        /// Version and SwrveID are always present, and SendSupportMail indexes them directly for
        /// the subject.
        /// </summary>
        public Dictionary<string, object> customMetaDataMap;

		public ShareHandler()
		{

		}

        public void Init (Main inMain)
        {
            main = inMain;
            gameSupport = main.gameSupport;

            customMetaDataMap = new Dictionary<string, object>();
            processingShare = false;
        }

        public void ShareTo(PriroNix.Native.ShareType type, string title, string message, string imagePath)
        {
            gameSupport.nativeWrapper.ShareTo(type, title, message, imagePath);

            // The flag is set after the native hand-off, and IsProcessingShare reports it until a
            // result callback arrives.
            processingShare = true;
        }

        public void ShareLink(string title, string url)
        {
            gameSupport.nativeWrapper.ShareLink(title, url);
            processingShare = true;
        }

        /// <summary>
        /// Rebuilds the metadata map used for support from the current consent and login.
        /// </summary>
        public void UpdateHelpshiftMetaData ()
        {
            // Default meta data for all platforms
            string platformName = string.Empty;

            // The platform name is fixed to Android.
            platformName = "Android";


            

            customMetaDataMap.Clear();
            customMetaDataMap["Product"] = Application.productName;
            customMetaDataMap["Platform"] = platformName;
            customMetaDataMap["Version"] = Application.version;
            customMetaDataMap["SwrveID"] = gameSupport.swrveHandler.GetSwrveUserID();

            //Helpshift
            if(!PriroNix.ADV.GDPR.data.supportEnabled)
            {
                // With support consent off, the map carries enableFullPrivacy = yes.
                customMetaDataMap["enableFullPrivacy"] = "yes";
            }

            //Facebook
            if(gameSupport.fbHandler.IsLoggedIn() && PriroNix.ADV.GDPR.data.analyticsEnabled)
            {
                // The Facebook id, name and mail are added only when the user is logged in and
                // analytics consent is on.
                customMetaDataMap["FacebookID"] = gameSupport.fbHandler.profile.userID;
                customMetaDataMap["FacebookName"] = gameSupport.fbHandler.GetUserFullName();
                customMetaDataMap["FacebookMail"] = gameSupport.fbHandler.profile.email;
            }
        }

        public void SendSupportMail ()
        {
            UpdateHelpshiftMetaData();

            StringBuilder mailSubject = new StringBuilder();

            // The subject reads "Product - Platform Version", e.g. "MyGame - Android 1.2.0".
            mailSubject.AppendFormat("{0} - {1} {2}", customMetaDataMap["Product"], customMetaDataMap["Platform"], customMetaDataMap["Version"]);

            StringBuilder mailBody = new StringBuilder();

            mailBody.Append("=====================================\nPlease write above this line\n");


            // Each map entry is appended on its own "key = value" line below the marker, in the
            // dictionary's enumeration order.
            foreach (KeyValuePair<string, object> entry in customMetaDataMap)
            {
                mailBody.Append("\n");
                mailBody.AppendFormat("{0} = {1}", entry.Key, entry.Value);
            }

            gameSupport.nativeWrapper.SendSupportMail(mailSubject.ToString(), mailBody.ToString(), PriroNix.Config.AppConfig.Instance.GetEmailRecipient());
        }

        public bool IsProcessingShare ()
        {
            return processingShare;
        }

        public void OnShareSuccess (string val)
        {
            // A value longer than one character is parsed as MediaShareResult JSON. A single
            // character is read as the number of a ShareType, e.g. "2" gives (ShareType)2.
            if(val.Length > 1)
            {
                MediaShareResult mediaShareResult = JsonUtility.FromJson<MediaShareResult>(val);
                string answer = "null";

                if(mediaShareResult.status)
                {
                    answer = mediaShareResult.mediaShare;
                }
                else
                {

                }
            }
            else
            {
                int eventInt = System.Convert.ToInt32(val);
                PriroNix.Native.ShareType shareType = (PriroNix.Native.ShareType)eventInt;

                switch (shareType)
                {
                    case PriroNix.Native.ShareType.Facebook:

                        break;
                    case PriroNix.Native.ShareType.Whatsapp:

                        break;
                    case PriroNix.Native.ShareType.Twitter:

                        break;
                    case PriroNix.Native.ShareType.Mail:
                        
                        break;
                    case PriroNix.Native.ShareType.Message:

                        break;
                    case PriroNix.Native.ShareType.LinkOnly:

                        break;
                    default:

                        break;
                }
            }

            // Cleared on every path that completes, so a later share can be tracked again.
            processingShare = false;
        }

        public void OnShareFailed (string val)
        {
            if(val.Length > 1)
            {
                MediaShareResult mediaShareResult = JsonUtility.FromJson<MediaShareResult>(val);
                string answer = "null";

                // Here mediaShare is taken when status is false, the reverse of OnShareSuccess.
                if(!mediaShareResult.status)
                {
                    answer = mediaShareResult.mediaShare;
                }
                else
                {

                }
            }
            else
            {
                int eventInt = System.Convert.ToInt32(val);
                PriroNix.Native.ShareType shareType = (PriroNix.Native.ShareType)eventInt;

                switch (shareType)
                {
                    case PriroNix.Native.ShareType.Facebook:

                        break;
                    case PriroNix.Native.ShareType.Whatsapp:

                        break;
                    case PriroNix.Native.ShareType.Twitter:

                        break;
                    case PriroNix.Native.ShareType.Mail:

                        break;
                    case PriroNix.Native.ShareType.Message:

                        break;
                    case PriroNix.Native.ShareType.LinkOnly:

                        break;
                    default:

                        break;
                }
            }

            // Cleared the same way as in OnShareSuccess.
            processingShare = false;
        }
	}
}
