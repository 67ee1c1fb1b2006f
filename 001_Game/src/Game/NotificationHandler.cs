/*
 * Connects the game to the PriroNix notification layer. Init registers OnReceiveData as the push
 * callback and stores the deep-link prefixes. Update forwards a throttled tick,
 * ScheduleLocalNotification replaces pending local reminders with a fixed series, and
 * ParseDeepLinkData routes a URL by its prefix. Init must run before any other member, because
 * every method reads main, gameSupport or the prefixes it sets. OnReceiveData acts only once
 * main.gameReady is set and gameSupport reports no running process; otherwise it returns false to
 * report the data as not consumed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PriroNix;

namespace Game
{
    public class NotificationHandler
    {
        Main main;
        GameSupport gameSupport;

        /// <summary>
        /// Seconds between forwarded ticks, so at 1.0 the layer's Update runs about once a second
        /// however fast frames come.
        /// </summary>
        float updateTick;
        /// <summary>
        /// Time accumulated since the last forwarded tick.
        /// </summary>
        float dtBuff;

        /// <summary>
        /// Prefixes matched by ParseDeepLinkData. The purchase prefix ends in a colon, so what
        /// follows it is the remainder kept as the url.
        /// </summary>
        string openStoreLink;
        string purchaseIAPLink;

        public NotificationHandler()
        {

        }

        public void Init (Main inMain)
        {
            main = inMain;
            gameSupport = inMain.gameSupport;
            updateTick = 1.0f;
            dtBuff = 0.0f;

            openStoreLink = "adv://openStore";
            purchaseIAPLink = "adv://purchase:";


            string channelId = "prironix.channel.id";
            string channelName = "PriroNixChannel";
            // The background colour, channel id and channel name go to the native layer together
            // with OnReceiveData as the push callback.
            int color = PriroNix.Config.AppConfig.Instance.GetNotificationBackgroundColor();
            PriroNix.ADV.Notif.Initialize
            (
                gameSupport.nativeWrapper,
				OnReceiveData,
                color,
                channelId,
                channelName
            );
        }

        public void Update(float dtSec)
        {
            // The buffer is reset to zero rather than reduced by updateTick, so any overshoot is
            // dropped. With 0.4 s frames it reads 0.4, 0.8 and 1.2, ticks on 1.2, and then starts
            // again from 0.
            dtBuff += dtSec;

            if (dtBuff >= updateTick)
            {
                PriroNix.ADV.Notif.Update();
                dtBuff = 0f;
            }
        }

        public void ScheduleLocalNotification()
        {
            // Pending local notifications are cancelled first, so a repeated call starts from an
            // empty set instead of adding a second series.
            CancelAllLocalNotification();

            string productTitle = Application.productName;
            // Delays are whole days in seconds; the 3-day entry waits 86400 × 3 = 259200 s.
            double dayInSecond = 86400;

            string day1Text = PriroNix.ADV.Copy.GetCopy("STR_PN_1DAY(S)");
            string day3Text = PriroNix.ADV.Copy.GetCopy("STR_PN_3DAY(S)");
            string day5Text = PriroNix.ADV.Copy.GetCopy("STR_PN_5DAY(S)");
            string day7Text = PriroNix.ADV.Copy.GetCopy("STR_PN_7DAY(S)");
            string day14Text = PriroNix.ADV.Copy.GetCopy("STR_PN_14DAY(S)");
            string day30Text = PriroNix.ADV.Copy.GetCopy("STR_PN_30DAY(S)");
            

            // The id is pre-incremented, so the six entries get ids 1 to 6. The first three use
            // titleID 1 and the last three use titleID 2.
            int notifID = 0;

            PriroNix.ADV.Notif.AddLocalNotification(++notifID, titleID: 1, title: productTitle, message: day1Text, delayInSecond: (dayInSecond));
            PriroNix.ADV.Notif.AddLocalNotification(++notifID, titleID: 1, title: productTitle, message: day3Text, delayInSecond: (dayInSecond * 3));
            PriroNix.ADV.Notif.AddLocalNotification(++notifID, titleID: 1, title: productTitle, message: day5Text, delayInSecond: (dayInSecond * 5));
            PriroNix.ADV.Notif.AddLocalNotification(++notifID, titleID: 2, title: productTitle, message: day7Text, delayInSecond: (dayInSecond * 7));
            PriroNix.ADV.Notif.AddLocalNotification(++notifID, titleID: 2, title: productTitle, message: day14Text, delayInSecond: (dayInSecond * 14));
            PriroNix.ADV.Notif.AddLocalNotification(++notifID, titleID: 2, title: productTitle, message: day30Text, delayInSecond: (dayInSecond * 30));
            // Called once, after all six entries have been added.
            PriroNix.ADV.Notif.ScheduleLocalNotifications();
        }

        public void CancelAllLocalNotification()
        {
            PriroNix.ADV.Notif.CancelAllLocalNotifications();
        }


        public void ParseDeepLinkData(string url, bool fromPushNotification)
        {
            // A url matching neither prefix stays NormalURL and is opened unchanged.
            DeepLinkType type = DeepLinkType.NormalURL;
            
            if (url.StartsWith(openStoreLink))
            {
                url = url.Substring(openStoreLink.Length, url.Length - openStoreLink.Length);
                type = DeepLinkType.OpenStore;
            }
            else if (url.StartsWith(purchaseIAPLink))
            {
                url = url.Substring(purchaseIAPLink.Length, url.Length - purchaseIAPLink.Length);
                type = DeepLinkType.IAP;
            }
            else
            {
                
            }


            // The two sources are handled alike except for the alert text shown for OpenStore;
            // only NormalURL uses the resulting url.
            if (fromPushNotification)
            {
                switch (type)
                {
                    case DeepLinkType.NormalURL:
                        Application.OpenURL(url);
                        break;
                    case DeepLinkType.OpenStore:
                        gameSupport.nativeWrapper.ShowAlert("DeepLink", "Opening Store from push notifications");
                        break;
                    case DeepLinkType.IAP:
                        if (main.internetAvailable)
                        {
                        }
                        break;
                }
            }
            else
            {
                switch (type)
                {
                    case DeepLinkType.NormalURL:
                        Application.OpenURL(url);
                        break;
                    case DeepLinkType.OpenStore:
                        gameSupport.nativeWrapper.ShowAlert("DeepLink", "Opening Store from IAM");
                        break;
                    case DeepLinkType.IAP:
                        if (main.internetAvailable)
                        {
                        }
                        break;
                }
            }
        }

        public bool OnReceiveData(PriroNix.Notification.PushNotifData data)
        {
            bool dataConsumed = false;
            
            // Both conditions must hold; when either fails nothing is shown and the method returns
            // false.
            if (!gameSupport.HasAnyProcess() && main.gameReady)
            {
                string url = data.url;
                string title = data.title;
                // Every alert body starts with the subtitle and message, and each case below
                // appends a type-specific suffix.
                string body = string.Format("Subtitle: {0} Body: {1}", data.subtitle, data.message);

                switch (data.type)
                {
                    case PriroNix.Notification.PushNotifType.None:
                        body = string.Format("{0} Type: Received Push Notif Type Notif only", body);
                        gameSupport.nativeWrapper.ShowAlert(title, body);
                        break;
                    case PriroNix.Notification.PushNotifType.Gift:
                        // data.gift must hold an integer string; int.Parse throws on anything else
                        // before the alert or the claim happens.
                        int gift = int.Parse(data.gift);
                        body = string.Format("{0} Type: Received Push Notif Gift {1}", body, gift);
                        gameSupport.nativeWrapper.ShowAlert(title, body);
                        // The gift is claimed by its giftID only after the alert has been shown.
                        PriroNix.ADV.Notif.ClaimGiftID(data.giftID);
                        break;
                    case PriroNix.Notification.PushNotifType.URL:
                        body = string.Format("{0} Type: Received Push Notif Type URL {1}", body, url);
                        gameSupport.nativeWrapper.ShowAlert(title, body);
                        break;
                    case PriroNix.Notification.PushNotifType.GiftURL:
                        int gift2 = int.Parse(data.gift);
                        body = string.Format("{0} Received Push Notif Type Gift {1} Url {2}", body, gift2, url);
                        gameSupport.nativeWrapper.ShowAlert(title, body);
                        PriroNix.ADV.Notif.ClaimGiftID(data.giftID);
                        break;
                    case PriroNix.Notification.PushNotifType.HelpshiftSupport:
                        body = string.Format("{0} Received Push Notif Type Helpshift Support", body);
                        gameSupport.nativeWrapper.ShowAlert(title, body);
                        break;
                }
                // Set for every type that reaches this point, including types the switch does not
                // list.
                dataConsumed = true;
            }
            return dataConsumed;
        }
    }
}
