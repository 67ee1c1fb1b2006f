/*
 * Drives the Facebook login flow and Graph API requests through the ADV.Facebook layer and keeps
 * the signed-in user's data in an FBProfile. Init asks for three permissions. If a session already
 * exists, OnInitComplete takes the user ID from the current access token; a manual Login gets it
 * through OnLoginComplete. Both paths call ProcessLogin, which requests the name and email,
 * fetches and saves a profile picture and notifies the online handler. Most public requests first
 * check main.internetAvailable and then the login state, and show a native pop-up or alert instead
 * of calling out when either fails. Results arrive later in the private callbacks.
 */
using Facebook.Unity;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Filled in stages: userID at login, then names and email when the profile request returns.
    /// Until then the fields stay null.
    /// </summary>
    public class FBProfile
    {
        public string userID;
        public string firstName;
        public string lastName;
        public string email;
    }

    public class FBHandler
    {
        Main main;
        GameSupport gameSupport;

        /// <summary>
        /// Created in Init. GetUserFullName reads it, so before the profile request completes it
        /// gives only a space.
        /// </summary>
        public FBProfile profile;

        public FBHandler()
        {
        }

        public void Init(Main inMain)
        {
            main = inMain;
            gameSupport = main.gameSupport;

            profile = new FBProfile();
            // The email may be missing from the profile reply, so OnGetProfileComplete checks for
            // that key before reading it.
            string[] permissions =
            {
                "public_profile", "user_friends", "email"
            };

            PriroNix.ADV.Facebook.Init(OnInitComplete, permissions);
        }

        public void Login()
        {
            // When offline, no login attempt is made and the native no-internet pop-up is shown
            // instead.
            if (main.internetAvailable)
            {
                PriroNix.ADV.Facebook.Login(OnLoginComplete);
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void Logout()
        {
            PriroNix.ADV.Facebook.Logout();
        }

        public void InviteFriends()
        {
            if (main.internetAvailable)
            {
                // Requests need an active session. Without one the user sees the not-logged-in
                // alert and no request is sent. The same check guards the other Graph requests
                // below.
                bool isLoggedIn = IsLoggedIn();
                if (isLoggedIn)
                {
                    string contents = "Test Invite Friends";
                    PriroNix.ADV.Facebook.InviteAppRequest(contents, OnInviteComplete);
                }
                else
                {
                    ShowNotLoggedInAlert();
                }
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void Share(string url)
        {
            if (main.internetAvailable)
            {
                bool isLoggedIn = IsLoggedIn();
                if (isLoggedIn)
                {
                    string shareTitle = "Share Title";
                    string shareDescription = "Share Description";

                    // The second argument is passed empty, and the title and description are fixed
                    // strings.
                    PriroNix.ADV.Facebook.Share(url, string.Empty, shareTitle, shareDescription, OnShareComplete);
                }
                else
                {
                    ShowNotLoggedInAlert();
                }
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void GetProfile()
        {
            if (main.internetAvailable)
            {
                bool isLoggedIn = IsLoggedIn();
                if (isLoggedIn)
                {
                    // Graph API path that asks for the current user's first name, last name and
                    // email; OnGetProfileComplete reads these keys.
                    string queryInfo = "/me?fields=first_name,last_name,email";
                    PriroNix.ADV.Facebook.API(queryInfo, HttpMethod.GET, OnGetProfileComplete);
                }
                else
                {
                    ShowNotLoggedInAlert();
                }

            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void GetFriends()
        {
            if (main.internetAvailable)
            {
                bool isLoggedIn = IsLoggedIn();
                if (isLoggedIn)
                {
                    PriroNix.ADV.Facebook.API("me/friends", HttpMethod.GET, OnGetFriendsComplete);
                }
                else
                {
                    ShowNotLoggedInAlert();
                }
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void GetProfilePictureFor(string userId)
        {
            if (main.internetAvailable)
            {
                bool isLoggedIn = IsLoggedIn();
                if (isLoggedIn)
                {
                    int size = 125;
                    // Example: userId "123" with size 125 gives
                    // "123/picture?width=125&height=125", a square picture request.
                    // OnGetProfilePictureComplete handles the returned texture.
                    string queryInfo = userId + "/picture?width=" + size + "&height=" + size;
                    PriroNix.ADV.Facebook.API(queryInfo, HttpMethod.GET, OnGetProfilePictureComplete);
                }
                else
                {
                    ShowNotLoggedInAlert();
                }
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public void GetFriendsProfilePicture()
        {
            // Unlike the other requests, this one returns silently when offline or logged out: no
            // pop-up or alert is shown.
            if (main.internetAvailable)
            {
                bool isLoggedIn = IsLoggedIn();
                if (isLoggedIn)
                {
                    string queryInfo = "/me/friends?fields=name,picture";
                    PriroNix.ADV.Facebook.API(queryInfo, HttpMethod.GET, OnGetFriendsProfilePictureComplete);
                }
            }
        }

        public void ResetFBPermission()
        {
            if (main.internetAvailable)
            {
                bool isLoggedIn = IsLoggedIn();
                if (isLoggedIn)
                {
                    // A DELETE on the user's permissions edge revokes the permissions granted to
                    // the app.
                    PriroNix.ADV.Facebook.API("me/permissions", HttpMethod.DELETE, OnRemovePermission);
                }
                else
                {
                    ShowNotLoggedInAlert();
                }
            }
            else
            {
                gameSupport.nativeWrapper.ShowNoInternetPopUp();
            }
        }

        public bool IsLoggedIn()
        {
            return PriroNix.ADV.Facebook.IsLoggedIn();
        }

        public bool IsProcessingFB()
        {
            return PriroNix.ADV.Facebook.processingFB;
        }

        public string GetUserFullName()
        {
            // Joins the stored names with a space. A null name adds an empty string, so a profile
            // that has not loaded yet gives " ".
            return profile.firstName + " " + profile.lastName;
        }

        #region private functions

        private void OnInitComplete(bool isLoggedIn)
        {
            if (isLoggedIn)
            {
                // For an existing session no login callback supplies the ID, so it is read from
                // the SDK's current access token.
                profile.userID = AccessToken.CurrentAccessToken.UserId;
                ProcessLogin();
            }
        }

        private void OnLoginComplete(bool result, string userId)
        {
            if (result)
            {
                profile.userID = userId;
                ProcessLogin();
            }
            else
            {
                //On login cancel
            }
        }

        /// <summary>
        /// Both login paths call this. The picture request uses profile.userID, so the ID must be
        /// set before this runs. Each request checks internet and login again on its own.
        /// </summary>
        private void ProcessLogin()
        {
            GetProfile();
            GetProfilePictureFor(profile.userID);

            gameSupport.onlineHandler.ServerUpdateGDPRFacebook();
        }

        private void OnInviteComplete(bool result, int invitedCount)
        {
            if (result)
            {
                if (invitedCount > 0)
                {
                }
            }
            else
            {
            }
        }

        private void OnShareComplete(bool result)
        {
            if (result)
            {
            }
        }

        private void OnGetProfileComplete(IGraphResult result)
        {
            // First and last name are read without a key check, unlike email, which is read only
            // when the reply contains it.
            if (string.IsNullOrEmpty(result.Error))
            {
                profile.firstName = result.ResultDictionary["first_name"].ToString();
                profile.lastName = result.ResultDictionary["last_name"].ToString();

                string emailKeyName = "email";
                if (result.ResultDictionary.ContainsKey(emailKeyName))
                {
                    profile.email = result.ResultDictionary[emailKeyName].ToString();
                }
            }
        }

        private void OnGetFriendsProfilePictureComplete(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
            }
        }

        private void OnGetFriendsComplete(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
            }
        }

        private void OnGetProfilePictureComplete(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                if (result.Texture != null)
                {
                    Texture2D pictureTexture = result.Texture;
                    // Re-encodes the texture as JPEG and writes it under
                    // Application.persistentDataPath, named from the user ID plus "_.jpg" (for
                    // example "123_.jpg"). A file with the same name is replaced.
                    byte[] b = pictureTexture.EncodeToJPG();
                    string fileName = profile.userID + "_" + ".jpg";
                    string fullPath = Application.persistentDataPath + "/" + fileName;
                    System.IO.File.WriteAllBytes(fullPath, b);
                }
            }
        }

        private void OnRemovePermission(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
            }
        }

        /// <summary>
        /// Used by the requests that need a session; shows a native alert with a fixed title and
        /// message.
        /// </summary>
        private void ShowNotLoggedInAlert()
        {
            gameSupport.nativeWrapper.ShowAlert("Not Logged In", "FB is not logged in");
        }

        #endregion private functions
    }
}
