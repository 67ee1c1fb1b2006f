/*
 * Lists Helpshift authentication failure reasons and inbox message action kinds; UNKNOWN is the
 * zero default for actions.
 */
using UnityEngine;

namespace Helpshift {
	public enum HelpshiftAuthFailureReason {
		AUTH_TOKEN_NOT_PROVIDED,
		INVALID_AUTH_TOKEN
	}

	public enum HelpshiftInboxMessageActionType {
		UNKNOWN,
		OPEN_DEEP_LINK,
		SHOW_FAQS,
		SHOW_FAQ_SECTION,
		SHOW_CONVERSATION,
		SHOW_SINGLE_FAQ,
		SHOW_ALERT_TO_RATE_APP
	}

}
