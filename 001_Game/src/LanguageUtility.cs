/*
 * Holds every English UI string as a public field on one shared instance, X, so text is read by
 * field and can be replaced wholesale. LoadTranslation overwrites X from JSON whose keys match
 * field names, and fields the JSON omits keep their defaults. Translate formats the string that
 * TextUtility.CachedTranslationOf returns for an enum member's name with String.Format, which
 * fills the {0} and {1} placeholders that many of these strings carry. The <sprite name=...> tags
 * are rich-text markup that formatting passes through unchanged.
 */
using System;
using UnityEngine;


public class LanguageUtility {
	/// <summary>
	/// LoadTranslation always writes into this static instance, whichever instance it is called on,
	/// so every reader of X sees the loaded text.
	/// </summary>
	public static LanguageUtility X = new LanguageUtility();

	/// <summary>
	/// A plain field like the strings, so a loaded JSON can set it as well.
	/// </summary>
	public string Index = "EN";

	public string Start_PickCharacter                               = "Pick your character";
	public string Start_PickCharacter_Button                        = "Start Vlogging!";

	public string Collaborator_New_Title							= "A NEW VLOGGER WANTS TO COLLABORATE WITH YOU";
	/// <summary>
	/// A bare {0} returns the first argument's text unchanged; the same holds for the other "{0}"
	/// fields below.
	/// </summary>
	public string Collaborator_New_Name								= "{0}";
	public string Collaborator_New_Button							= "CHECK PARTY";
	/// <summary>
	/// The escaped quotes put a literal &lt;sprite name="like"&gt; tag before the number, so an
	/// argument of 12 reads Make &lt;sprite name="like"&gt;12/s.
	/// </summary>
	public string Collaborator_Upgrade_Effect						= "Make <sprite name=\"like\">{0}/s";
	public string Collaborator_Upgrade_Additional					= "{0}";
	public string Collaborator_Upgrade_Equipment_Button				= "DETAIL";
	public string Collaborator_Upgrade_Switch_Button				= "SWITCH";
	/// <summary>
	/// {0} takes the stage number, so 3 gives FINISH STAGE 3 TO UNLOCK.
	/// </summary>
	public string Collaborator_Upgrade_Locked						= "FINISH STAGE {0} TO UNLOCK";
	public string Collaborator_PopUp_Header							= "SWITCH COLLABORATOR";
	public string Collaborator_PopUp_Ribbon							= "COLLABORATING NOW";
	public string Collaborator_Button_Unassign_Button				= "UNASSIGN";
	public string Collaborator_PopUp_Subheader						= "UNASSIGNED COLLABORATOR";
	public string Collaborator_PopUp_Assign_Button					= "ASSIGN";

	public string Equipment_PopUp_Header							= "EQUIPMENT";
	public string Equipment_PopUp_Additional						= "{0}";
	public string Equipment_PopUp_NoItem_Title						= "NO ITEM";
	public string Equipment_PopUp_NoItem_Desc						= "Open more travel bags";

	public string Wave_Boss_New_Title								= "NEW EPIC MOMENT FOUND!";
	public string Wave_Boss_New_Button								= "LET'S DO THIS!";
	/// <summary>
	/// {0} is inserted in its ToString form, so passing "05:00" gives Ends in 05:00.
	/// </summary>
	public string Wave_Boss_Timer									= "Ends in {0}";

	public string Booster_Chest_Header								= "TRAVEL BAG";
	public string Booster_Booster_Header							= "BOOSTERS";
	public string Booster_Crystals_Header							= "GEMS";

	public string Chest_Open_SameItem								= "ALREADY OWNED ITEMS CONVERTED TO FAME COINS";

	/// <summary>
	/// {0} is inserted as given, so a string "2h" ends the sentence with offline for 2h.
	/// </summary>
	public string OfflineEarning_Header = "Here's what your vlog earns while you were offline for {0}";
	public string OfflineEarning_Upgrade_Button = "UPGRADE SAVING SPACE";

	public string OfflineEarning_Recommendation = "Recommendation";
	public string OfflineEarning_Recommendation_Desc = "Watch this video to double it!";
	public string OfflineEarning_Recommendation_Button = "DOUBLE UP!";

	public string OfflineEarning_AdsWatched_Desc = "Thanks for taking our recommendation!";
	/// <summary>
	/// Has no placeholder, so arguments passed through Translate leave it unchanged.
	/// </summary>
	public string OfflineEarning_AdsWatched_Button = "We've doubled your money to";

	public string Achievement_Header = "ACHIEVEMENT";
	public string Achievement_ClaimAll_Button = "CLAIM ALL";
	public string Achievement_Claim_Button = "Claim";
	public string Achievement_Reward = "Reward";
	public string Achievement_Completed = "Completed";

	public string Map_UnlockedAt = "Unlocked At";

	public string Profile_FacebookLogin = "Connect Facebook";
	public string Profile_LikesPerTap = "Likes/tap";
	public string Profile_IdleBitviews = "Likes/s";
	public string Profile_TotalSubscribers = "Total Subscribers";
	public string Profile_TotalMoney = "Money Collected";
	public string Profile_TotalPlayTime = "Playtime";
	public string Profile_PlacardCollected = "Placard Collected";
	public string Profile_AchievementCleared = "Achievement Cleared";
	public string Profile_Collaborator = "Collaborator";
	public string Profile_LocationUnlocked = "Location";

	public string PopUp_Confirmation_Title = "Heads-up!";
	/// <summary>
	/// {0} lands right after the crystal sprite, so 50 gives spend &lt;sprite name="crystal"&gt;50
	/// on this?
	/// </summary>
	public string PopUp_Confirmation_Desc = "Are you sure you want to spend <sprite name=\"crystal\">{0} on this?";
	public string PopUp_Confirmation_Button = "YES";

	/// <summary>
	/// Title and description each take one argument in {0}; a booster name such as Trending gives
	/// Trending PURCHASED!
	/// </summary>
	public string PopUp_Confirmation_Booster_Title = "{0} PURCHASED!";
	public string PopUp_Confirmation_Booster_Desc = "Use {0} now?";
	public string PopUp_Confirmation_Booster_Button_UseNow = "USE NOW";
	public string PopUp_Confirmation_Booster_Button_UseLater = "USE LATER";

	public string Notification_AdsAvailable_Title = "Promote your vlog!";
	public string Notification_AdsAvailable_Desc = "Let Travel Tuber promotes your vlog for various benefits.";
	public string Notification_AdsAvailable_Button = "PROMOTE NOW";

	public string LocalNotification_6hr_Desc = "";
	public string LocalNotification_24hr_Desc = "";
	public string LocalNotification_3d_Desc = "";
	
	public string Ads_Ribbon_Top = "Watch more";
	public string Ads_Ribbon_Bottom = "For more promotions";
	public string Ads_Button = "Promote Now!";
	public string Ads_Desc = "Watch videos and let Travel Tuber promotes your vlog!";
	public string Ads_Reset = "Reset in {0}";

	public string Ads_PopUp_Title = "{0}";
	public string Ads_PopUp_Desc = "Thanks for watching! Enjoy your {0}";
	public string Ads_PopUp_Button = "Yeay!";


	/// <summary>
	/// Each field ending in an underscore holds its own name as its value, and appending an id such
	/// as 31001 spells Collaborator_Name_31001, a field just below. The Skill, AdditionalEffect,
	/// Booster, StackingAds, Equipment, Chest and Quest groups repeat this shape.
	/// </summary>
	public string Collaborator_Name_ = "Collaborator_Name_";
	public string Collaborator_Name_31001 = "";
	public string Collaborator_Name_32001 = "";
	public string Collaborator_Name_33001 = "";
	public string Collaborator_Name_34001 = "";
	public string Collaborator_Name_35001 = "";
	public string Collaborator_Name_36001 = "";

	public string Collaborator_Skill_ = "Collaborator_Skill_";
	/// <summary>
	/// The six ids 31001 to 36001 recur across the name, skill, additional effect and equipment
	/// groups, with one key per id in each.
	/// </summary>
	public string Collaborator_Skill_31001								= "Get instant <sprite name=\"like\">{0}";
	/// <summary>
	/// Among the skill texts only 31001, 34001 and 35001 carry {0}, so formatting the others with
	/// arguments leaves them unchanged.
	/// </summary>
	public string Collaborator_Skill_32001								= "Like/sec x2 for 60s";
	public string Collaborator_Skill_33001								= "Like/tap x2 for 60s";
	public string Collaborator_Skill_34001								= "Like/sec x2 for 15s & instant <sprite name=\"like\">{0}";
	public string Collaborator_Skill_35001								= "Like/tap x5 for 20s & instant <sprite name=\"like\">{0}";
	/// <summary>
	/// The 500% here is literal text, not a placeholder.
	/// </summary>
	public string Collaborator_Skill_36001								= "For 30s: Like/tap x3, always land crit tap & <sprite name=\"up\">500% money/object";

	public string Collaborator_AdditionalEffect_ = "Collaborator_AdditionalEffect_";
	public string Collaborator_AdditionalEffect_31001					= "25% chance get <sprite name=\"up\">5% like/100s";
	public string Collaborator_AdditionalEffect_32001					= "Get <sprite name=\"up\">15% like/100s";
	public string Collaborator_AdditionalEffect_33001					= "50% chance get <sprite name=\"up\">50% like/100s";
	public string Collaborator_AdditionalEffect_34001					= "30% chance get <sprite name=\"up\">10% like/100s";
	public string Collaborator_AdditionalEffect_35001					= "50% chance to pause timer";
	public string Collaborator_AdditionalEffect_36001					= "5% chance instant capture";

	/// <summary>
	/// Booster keys end in a word rather than a number: Booster_Name_ plus AutoTap4 gives
	/// Booster_Name_AutoTap4.
	/// </summary>
	public string Booster_Name_ = "Booster_Name_";
	public string Booster_Name_InstantViewFromWave = "Instant Buzz";
	public string Booster_Name_AutoTap4 = "Likes Bot";
	public string Booster_Name_LikePerSec5 = "Trending";
	public string Booster_Name_MoreViewsFromWaveSec = "Go Viral";
	public string Booster_Name_WaveSkip = "Quick Vlog";
	public string Booster_Name_PermaBaseTapMul = "Promotion";
	public string Booster_Name_PermaCooldownRed = "Speed Up";

	public string Booster_Desc_ = "Booster_Desc_";
	/// <summary>
	/// Only InstantViewFromWave's description takes an argument, the number after the money sprite.
	/// </summary>
	public string Booster_Desc_InstantViewFromWave = "Get <sprite name=\"money\">{0} instantly";
	public string Booster_Desc_AutoTap4 = "Auto-tap <sprite name=\"like\">4/s";
	public string Booster_Desc_LikePerSec5 = "<sprite name=\"up\">500% likes/sec";
	public string Booster_Desc_MoreViewsFromWaveSec = "<sprite name=\"up\">200% money from objects";
	public string Booster_Desc_WaveSkip = "Instantly capture current object";
	public string Booster_Desc_PermaBaseTapMul = "Likes/tap x2";
	public string Booster_Desc_PermaCooldownRed = "<sprite name=\"down\">30% skills cooldown time";

	/// <summary>
	/// Titles and descriptions are numbered 1 to 12, so prefix plus a count gives the key:
	/// StackingAds_WatchCount_Desc_ plus 3 gives Likes/tap x2 for 1h.
	/// </summary>
	public string StackingAds_WatchCount_Title_ = "StackingAds_WatchCount_Title_";
	public string StackingAds_WatchCount_Title_1 = "Quick Money";
	public string StackingAds_WatchCount_Title_2 = "Tiny Gem";
	public string StackingAds_WatchCount_Title_3 = "Tap Up!";
	public string StackingAds_WatchCount_Title_4 = "Gem Pile";
	public string StackingAds_WatchCount_Title_5 = "Likes overflow";
	public string StackingAds_WatchCount_Title_6 = "More Gem";
	public string StackingAds_WatchCount_Title_7 = "Ultra Tap!";
	public string StackingAds_WatchCount_Title_8 = "More Gem";
	public string StackingAds_WatchCount_Title_9 = "Flooding likes";
	public string StackingAds_WatchCount_Title_10 = "Gem Stack";
	public string StackingAds_WatchCount_Title_11 = "Booster Up!";
	public string StackingAds_WatchCount_Title_12 = "Huge Gem";

	public string StackingAds_WatchCount_Desc_ = "StackingAds_WatchCount_Desc_";
	/// <summary>
	/// Only entry 1 takes {0}; the numbers in the other descriptions are fixed text.
	/// </summary>
	public string StackingAds_WatchCount_Desc_1 = "Free instant <sprite name=\"money\">{0}";
	public string StackingAds_WatchCount_Desc_2 = "Free <sprite name=\"crystal\">10";
	public string StackingAds_WatchCount_Desc_3 = "Likes/tap x2 for 1h";
	public string StackingAds_WatchCount_Desc_4 = "Free <sprite name=\"crystal\">15";
	public string StackingAds_WatchCount_Desc_5 = "Likes/sec x2 for 1h";
	public string StackingAds_WatchCount_Desc_6 = "Free <sprite name=\"crystal\">15";
	public string StackingAds_WatchCount_Desc_7 = "Likes/tap x3 for 3h";
	public string StackingAds_WatchCount_Desc_8 = "Free <sprite name=\"crystal\">15";
	public string StackingAds_WatchCount_Desc_9 = "Likes/sec x3 for 3h";
	public string StackingAds_WatchCount_Desc_10 = "Free <sprite name=\"crystal\">20";
	public string StackingAds_WatchCount_Desc_11 = "Free 3 random boosters";
	public string StackingAds_WatchCount_Desc_12 = "Free <sprite name=\"crystal\">25";

	//EQUIPMENT
	public string Equipment_Item_Name_ = "Equipment_Item_Name_";
	/// <summary>
	/// Equipment keys follow prefix, id, underscore, then 0 to 2, so each id has three keys; id 0
	/// comes before the six collaborator ids.
	/// </summary>
	public string Equipment_Item_Name_0_0								= "";
	public string Equipment_Item_Name_0_1								= "";
	public string Equipment_Item_Name_0_2								= "";

	public string Equipment_Item_Name_31001_0							= "";
	public string Equipment_Item_Name_31001_1							= "";
	public string Equipment_Item_Name_31001_2							= "";

	public string Equipment_Item_Name_32001_0							= "";
	public string Equipment_Item_Name_32001_1							= "";
	public string Equipment_Item_Name_32001_2							= "";

	public string Equipment_Item_Name_33001_0							= "";
	public string Equipment_Item_Name_33001_1							= "";
	public string Equipment_Item_Name_33001_2							= "";

	public string Equipment_Item_Name_34001_0							= "";
	public string Equipment_Item_Name_34001_1							= "";
	public string Equipment_Item_Name_34001_2							= "";

	public string Equipment_Item_Name_35001_0							= "";
	public string Equipment_Item_Name_35001_1							= "";
	public string Equipment_Item_Name_35001_2							= "";

	public string Equipment_Item_Name_36001_0							= "";
	public string Equipment_Item_Name_36001_1							= "";
	public string Equipment_Item_Name_36001_2							= "";

	/// <summary>
	/// {0} is followed by a literal % sign and is not scaled: 25 gives &lt;sprite name="up"&gt;25%
	/// likes/sec, and 0.25 gives 0.25%.
	/// </summary>
	public string Equipment_Default_Desc_MulLikesPerSec					= "<sprite name=\"up\">{0}% likes/sec";
	public string Equipment_Default_Desc_MulLikesPerTap					= "<sprite name=\"up\">{0}% likes/tap";
	public string Equipment_Default_Desc_MulViewsPerObj					= "<sprite name=\"up\">{0}% money/object";

	//CHEST
	public string Chest_Name_ = "Chest_Name_";
	/// <summary>
	/// Chest keys also end in words: Chest_Name_ plus MegaBox gives RARE BAG.
	/// </summary>
	public string Chest_Name_FreeBox									= "FREE BAG";
	public string Chest_Name_MegaBox									= "RARE BAG";
	public string Chest_Name_UltraBox									= "EPIC BAG";

	//WAVE
	public string Wave_Location1_Name									= "Mt. Hood";
	public string Wave_Location2_Name									= "Penville";

	/// <summary>
	/// Boss keys run Location1 and Location2 by Boss1 to Boss6, and the object keys below run
	/// Object1 to Object10, with the numbers inside the name rather than after a prefix field.
	/// </summary>
	public string Wave_Location1_Boss1_Name								= "";
	public string Wave_Location1_Boss2_Name								= "";
	public string Wave_Location1_Boss3_Name								= "";
	public string Wave_Location1_Boss4_Name								= "";
	public string Wave_Location1_Boss5_Name								= "";
	public string Wave_Location1_Boss6_Name								= "";

	public string Wave_Location2_Boss1_Name								= "";
	public string Wave_Location2_Boss2_Name								= "";
	public string Wave_Location2_Boss3_Name								= "";
	public string Wave_Location2_Boss4_Name								= "";
	public string Wave_Location2_Boss5_Name								= "";
	public string Wave_Location2_Boss6_Name								= "";

	public string Wave_Location1_Object1_Name							= "";
	public string Wave_Location1_Object2_Name							= "";
	public string Wave_Location1_Object3_Name							= "";
	public string Wave_Location1_Object4_Name							= "";
	public string Wave_Location1_Object5_Name							= "";
	public string Wave_Location1_Object6_Name							= "";
	public string Wave_Location1_Object7_Name							= "";
	public string Wave_Location1_Object8_Name							= "";
	public string Wave_Location1_Object9_Name							= "";
	public string Wave_Location1_Object10_Name							= "";

	public string Wave_Location2_Object1_Name							= "";
	public string Wave_Location2_Object2_Name							= "";
	public string Wave_Location2_Object3_Name							= "";
	public string Wave_Location2_Object4_Name							= "";
	public string Wave_Location2_Object5_Name							= "";
	public string Wave_Location2_Object6_Name							= "";
	public string Wave_Location2_Object7_Name							= "";
	public string Wave_Location2_Object8_Name							= "";
	public string Wave_Location2_Object9_Name							= "";
	public string Wave_Location2_Object10_Name							= "";

	//Daily Quest
	public string Quest_Desc_ = "Quest_Desc_";
	/// <summary>
	/// Quest texts put the count in {0} and, where one is present, a name in {1}.
	/// </summary>
	public string Quest_Desc_Tap										= "Tap {0}x";
	public string Quest_Desc_UpgradeChar								= "Upgrade yourself {0}x";
	/// <summary>
	/// The count comes first and the name second, even though the name prints first: args 3 and a
	/// collaborator name give Upgrade &lt;name&gt; 3x.
	/// </summary>
	public string Quest_Desc_UpgradeCollab								= "Upgrade {1} {0}x";
	public string Quest_Desc_ClearWave									= "Capture {0} objects";
	public string Quest_Desc_CollabSkill								= "Activate {1}'s Skill {0}x";
	public string Quest_Desc_UseBooster									= "Use {1} {0}x";
	public string Quest_Desc_OpenChest									= "Open {1} {0}x";
	/// <summary>
	/// Takes only {0}, the number of locations.
	/// </summary>
	public string Quest_Desc_NewLocation								= "Visit {0} new location(s)";

	//HELPER

	public static String Translate(Translation key, params object[] args)
	{
		// Passes the enum member's name, not its number, to TextUtility.CachedTranslationOf and
		// formats the returned string with args. A template such as "Ends in {0}" with "05:00"
		// gives Ends in 05:00, and a template using {1} with only one argument throws
		// FormatException.
		return String.Format(TextUtility.CachedTranslationOf(key.ToString()), args);
    }

	public void LoadTranslation(String file)
	{
		var json = UnityUtility.LoadText(file);
		// FromJsonOverwrite sets only the public fields whose names appear as JSON keys, so a file
		// holding just {"Index":"ID"} changes Index and leaves every English string in place;
		// unknown keys are ignored.
		JsonUtility.FromJsonOverwrite(json, X);
	}
}
