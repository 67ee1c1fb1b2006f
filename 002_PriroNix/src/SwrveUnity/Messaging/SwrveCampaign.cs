namespace SwrveUnity.Messaging {
    public enum SwrveActionType {
        Install,        /*!< The action is an install action. */
        Dismiss,        /*!< The action is a dismiss action. */
        Custom          /*!< The action is a custom action. */
    };

    public enum SwrveOrientation {
        Portrait,            /*!< Portrait content orientation. */
        Landscape,           /*!< Landscape content orientation. */
        Both                 /*!< Both portrait and landscape content orientation. */
    };
    
    public interface ISwrveCustomButtonListener {
        void OnAction(string customAction);
    }

    /// <summary>
    /// All three callbacks receive the SwrveMessageFormat involved, and OnShowing is a separate
    /// hook from OnShow.
    /// </summary>
    public interface ISwrveMessageListener {
        void OnShow(SwrveMessageFormat format);

        void OnShowing (SwrveMessageFormat format);

        void OnDismiss(SwrveMessageFormat format);
    }

    public interface ISwrveConversationListener {
        void OnShow();

        void OnDismiss();
    }

    /// <summary>
    /// Returns a bool, so implementers must give an answer for every app store URL passed in.
    /// </summary>
    public interface ISwrveInstallButtonListener {
        bool OnAction(string appStoreUrl);
    }

    /// <summary>
    /// Implementers are notified of triggered messages and must also dismiss the current message on
    /// request.
    /// </summary>
    public interface ISwrveTriggeredMessageListener {
        void OnMessageTriggered(SwrveMessage message);

        void DismissCurrentMessage();
    }

}
