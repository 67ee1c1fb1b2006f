/*
 * Maps each text key to an explicitly chosen int, so a member's number never depends on its
 * position, and members can be reordered or inserted without shifting others. Names start with a
 * section prefix, and several sections pair a bare prefix member ending in an underscore with
 * members that add a suffix such as an id or a count. Values are not contiguous, so casting an
 * arbitrary int yields an unnamed Translation.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Unity stores enum fields by their integer value, so changing a member's number breaks serialized
/// fields of this type while renaming it keeps them.
/// </summary>
[Serializable]
public enum Translation 
{
    /// <summary>
    /// Every value here is positive and below int.MaxValue (2147483647), as the int underlying type
    /// requires; a literal above that would not compile.
    /// </summary>
    Index = 1225024219,
    //Start
    Start_PickCharacter = 1392922293,
    /// <summary>
    /// Enum.GetValues returns members sorted by value, not declaration order:
    /// Achievement_ClaimAll_Button 1093666791 comes before Achievement_Header 1103162985 although
    /// it is declared after it.
    /// </summary>
    Start_PickCharacter_Button = 1393651143,
    //Collaborator
    Collaborator_New_Title = 1126705653,
    /// <summary>
    /// ToString and Enum.Parse work on member names, so renaming one changes what any name-based
    /// lookup produces or accepts.
    /// </summary>
    Collaborator_New_Name = 1126883871,
    Collaborator_New_Button = 1133824631,
    Collaborator_Upgrade_Effect = 1137471775,
    Collaborator_Upgrade_Additional = 1132215743,
    Collaborator_Upgrade_Equipment_Button = 1135080135,
    Collaborator_Upgrade_Switch_Button = 1124546167,
    Collaborator_Upgrade_Locked = 1137416955,
    Collaborator_PopUp_Header = 1129452207,
    Collaborator_PopUp_Ribbon = 1140566433,
    Collaborator_Button_Unassign_Button = 1128359573,
    Collaborator_PopUp_Subheader = 1129819533,
    Collaborator_PopUp_Assign_Button = 1127708559,
    //Equipment
    Equipment_PopUp_Header = 1163340123,
    /// <summary>
    /// A later Equipment block holds item names; one prefix may span separate blocks because only
    /// member names must be unique.
    /// </summary>
    Equipment_PopUp_Additional = 1170805711,
    Equipment_PopUp_NoItem_Title = 1170458459,
    Equipment_PopUp_NoItem_Desc = 1170941817,
    //Wave
    Wave_Boss_New_Title = 1468059743,
    Wave_Boss_New_Button = 1467188293,
    Wave_Boss_Timer = 1474919301,
    //Chest
    Booster_Chest_Header = 1115739022,
    /// <summary>
    /// These Booster headers sit under the Chest comment, apart from the Booster_Name_ and
    /// Booster_Desc_ groups further down.
    /// </summary>
    Booster_Booster_Header = 1113264740,
    Booster_Crystals_Header = 1112757518,
    Chest_Open_SameItem = 1132689337,
    //OfflineEarning
    OfflineEarning_Header = 1333910845,
    OfflineEarning_Upgrade_Button = 1337490093,
    OfflineEarning_Recommendation = 1339233721,
    OfflineEarning_Recommendation_Desc = 1337946143,
    OfflineEarning_Recommendation_Button = 1326790423,
    OfflineEarning_AdsWatched_Desc = 1335734945,
    OfflineEarning_AdsWatched_Button = 1332572715,
    //Achievement
    Achievement_Header = 1103162985,
    Achievement_ClaimAll_Button = 1093666791,
    Achievement_Claim_Button = 1093973475,
    Achievement_Reward = 1093018727,
    Achievement_Completed = 1095252973,
    //Map
    Map_UnlockedAt = 1294944301,
    //Profile
    Profile_FacebookLogin = 1347713744,
    Profile_LikesPerTap = 1355926876,
    Profile_IdleBitviews = 1355660236,
    Profile_TotalSubscribers = 1355663004,
    Profile_TotalMoney = 1343945102,
    Profile_TotalPlayTime = 1353376312,
    Profile_PlacardCollected = 1342902664,
    Profile_AchievementCleared = 1345324474,
    Profile_Collaborator = 1348694292,
    Profile_LocationUnlocked = 1348624006,
    //PopUp
    PopUp_Confirmation_Title = 1347720536,
    PopUp_Confirmation_Desc = 1350449042,
    PopUp_Confirmation_Button = 1342435548,

    /// <summary>
    /// Booster confirmations repeat the generic confirmation set but split the button into UseNow
    /// and UseLater.
    /// </summary>
    PopUp_Confirmation_Booster_Title = 1358031486,
    PopUp_Confirmation_Booster_Desc = 1352785692,
    PopUp_Confirmation_Booster_Button_UseNow = 1351589240,
    PopUp_Confirmation_Booster_Button_UseLater = 1343399218,
    //Notification
    Notification_AdsAvailable_Title = 1309003116,
    Notification_AdsAvailable_Desc = 1323186072,
    Notification_AdsAvailable_Button = 1318030244,
    //Local Notification
    LocalNotification_6hr_Desc = 1287425446,
    LocalNotification_24hr_Desc = 1281067312,
    LocalNotification_3d_Desc = 1288188730,
    //Ads
    Ads_Ribbon_Top = 1097553659,
    Ads_Ribbon_Bottom = 1107277141,
    Ads_Button = 1102227589,
    Ads_Desc = 1094212639,
    Ads_Reset = 1093359341,
    Ads_PopUp_Title = 1093482181,
    Ads_PopUp_Desc = 1096918823,
    Ads_PopUp_Button = 1098754837,
    
    //Collaborator
    Collaborator_Name_ = 1128154823,
    /// <summary>
    /// Each id from 31001 to 36001, stepping by 1000, has one Name, one Skill and one
    /// AdditionalEffect member: six ids times three groups gives 18 suffixed members beside the
    /// three bare prefixes.
    /// </summary>
    Collaborator_Name_31001 = 1124182269,
    Collaborator_Name_32001 = 1139765375,
    Collaborator_Name_33001 = 1139808225,
    Collaborator_Name_34001 = 1139649219,
    Collaborator_Name_35001 = 1138444485,
    Collaborator_Name_36001 = 1138497959,
    Collaborator_Skill_ = 1138502659,
    Collaborator_Skill_31001 = 1128502647,
    Collaborator_Skill_32001 = 1138947695,
    Collaborator_Skill_33001 = 1130479175,
    Collaborator_Skill_34001 = 1127278663,
    Collaborator_Skill_35001 = 1136789567,
    Collaborator_Skill_36001 = 1128321047,
    Collaborator_AdditionalEffect_ = 1125702425,
    Collaborator_AdditionalEffect_31001 = 1137899731,
    Collaborator_AdditionalEffect_32001 = 1125525961,
    Collaborator_AdditionalEffect_33001 = 1126415019,
    Collaborator_AdditionalEffect_34001 = 1135741153,
    Collaborator_AdditionalEffect_35001 = 1136634979,
    Collaborator_AdditionalEffect_36001 = 1124242137,
    //Booster
    Booster_Name_ = 1113323352,
    /// <summary>
    /// Name and Desc groups use the same seven suffixes, InstantViewFromWave through
    /// PermaCooldownRed, so every Booster_Name_X has a matching Booster_Desc_X.
    /// </summary>
    Booster_Name_InstantViewFromWave = 1115722118,
    Booster_Name_AutoTap4 = 1116353868,
    Booster_Name_LikePerSec5 = 1120865930,
    Booster_Name_MoreViewsFromWaveSec = 1113333174,
    Booster_Name_WaveSkip = 1118223910,
    Booster_Name_PermaBaseTapMul = 1113958604,
    Booster_Name_PermaCooldownRed = 1119708276,
    Booster_Desc_ = 1118989520,
    Booster_Desc_InstantViewFromWave = 1115441870,
    Booster_Desc_AutoTap4 = 1115057828,
    Booster_Desc_LikePerSec5 = 1121043938,
    Booster_Desc_MoreViewsFromWaveSec = 1119850990,
    Booster_Desc_WaveSkip = 1110962318,
    Booster_Desc_PermaBaseTapMul = 1119937956,
    Booster_Desc_PermaCooldownRed = 1111507324,
    //StackingAds
    StackingAds_WatchCount_Title_ = 1399563467,
    /// <summary>
    /// Title and Desc suffixes both run 1 to 12. Values do not follow suffix order: Title_1
    /// 1401148043 is greater than Title_2 1401147931, so GetValues lists Title_2 first.
    /// </summary>
    StackingAds_WatchCount_Title_1 = 1401148043,
    StackingAds_WatchCount_Title_2 = 1401147931,
    StackingAds_WatchCount_Title_3 = 1401147819,
    StackingAds_WatchCount_Title_4 = 1401148611,
    StackingAds_WatchCount_Title_5 = 1401148499,
    StackingAds_WatchCount_Title_6 = 1401148387,
    StackingAds_WatchCount_Title_7 = 1401148275,
    StackingAds_WatchCount_Title_8 = 1401147259,
    StackingAds_WatchCount_Title_9 = 1401147147,
    StackingAds_WatchCount_Title_10 = 1399163637,
    StackingAds_WatchCount_Title_11 = 1399163511,
    StackingAds_WatchCount_Title_12 = 1399163385,
    /// <summary>
    /// If two members ever shared a value, ToString on that value could return only one of their
    /// names.
    /// </summary>
    StackingAds_WatchCount_Desc_ = 1408527609,
    StackingAds_WatchCount_Desc_1 = 1393709401,
    StackingAds_WatchCount_Desc_2 = 1393709729,
    StackingAds_WatchCount_Desc_3 = 1393709621,
    StackingAds_WatchCount_Desc_4 = 1393709949,
    StackingAds_WatchCount_Desc_5 = 1393709841,
    StackingAds_WatchCount_Desc_6 = 1393710169,
    StackingAds_WatchCount_Desc_7 = 1393710061,
    StackingAds_WatchCount_Desc_8 = 1393708645,
    StackingAds_WatchCount_Desc_9 = 1393708537,
    StackingAds_WatchCount_Desc_10 = 1393946505,
    StackingAds_WatchCount_Desc_11 = 1393946393,
    StackingAds_WatchCount_Desc_12 = 1393946733,
    //Equipment
    Equipment_Item_Name_ = 1169272625,
    /// <summary>
    /// Item names take an id then 0, 1 or 2; ids are 0 and the six ids 31001 to 36001, giving seven
    /// ids times three, 21 members.
    /// </summary>
    Equipment_Item_Name_0_0 = 1164090491,
    Equipment_Item_Name_0_1 = 1164090409,
    Equipment_Item_Name_0_2 = 1164090659,
    Equipment_Item_Name_31001_0 = 1163650153,
    Equipment_Item_Name_31001_1 = 1163650051,
    Equipment_Item_Name_31001_2 = 1163649949,
    Equipment_Item_Name_32001_0 = 1165229147,
    Equipment_Item_Name_32001_1 = 1165229045,
    Equipment_Item_Name_32001_2 = 1165229355,
    Equipment_Item_Name_33001_0 = 1166227593,
    Equipment_Item_Name_33001_1 = 1166227491,
    Equipment_Item_Name_33001_2 = 1166227389,
    Equipment_Item_Name_34001_0 = 1163575379,
    Equipment_Item_Name_34001_1 = 1163575277,
    Equipment_Item_Name_34001_2 = 1163575587,
    Equipment_Item_Name_35001_0 = 1161388929,
    Equipment_Item_Name_35001_1 = 1161388827,
    Equipment_Item_Name_35001_2 = 1161388725,
    Equipment_Item_Name_36001_0 = 1157759731,
    Equipment_Item_Name_36001_1 = 1157759629,
    Equipment_Item_Name_36001_2 = 1157759939,
    /// <summary>
    /// These three descriptions have neither a bare prefix member nor an id suffix.
    /// </summary>
    Equipment_Default_Desc_MulLikesPerSec = 1161222277,
    Equipment_Default_Desc_MulLikesPerTap = 1164815117,
    Equipment_Default_Desc_MulViewsPerObj = 1164407799,
    //Chest
    Chest_Name_ = 1128346233,
    Chest_Name_FreeBox = 1126144033,
    Chest_Name_MegaBox = 1125318997,
    Chest_Name_UltraBox = 1138870281,
    //Wave
    Wave_Location1_Name = 1467918305,
    Wave_Location2_Name = 1470430687,
    Wave_Location1_Boss1_Name = 1475200907,
    Wave_Location1_Boss2_Name = 1461463721,
    Wave_Location1_Boss3_Name = 1473850555,
    Wave_Location1_Boss4_Name = 1473051153,
    Wave_Location1_Boss5_Name = 1467463491,
    Wave_Location1_Boss6_Name = 1459996929,
    Wave_Location2_Boss1_Name = 1473582057,
    Wave_Location2_Boss2_Name = 1462345723,
    Wave_Location2_Boss3_Name = 1466685917,
    Wave_Location2_Boss4_Name = 1459976655,
    Wave_Location2_Boss5_Name = 1476369985,
    Wave_Location2_Boss6_Name = 1467420403,
    Wave_Location1_Object1_Name = 1471348383,
    Wave_Location1_Object2_Name = 1461132737,
    Wave_Location1_Object3_Name = 1466159011,
    Wave_Location1_Object4_Name = 1476321925,
    Wave_Location1_Object5_Name = 1476348087,
    Wave_Location1_Object6_Name = 1467716889,
    Wave_Location1_Object7_Name = 1471764699,
    Wave_Location1_Object8_Name = 1469798493,
    Wave_Location1_Object9_Name = 1470171727,
    Wave_Location1_Object10_Name = 1472342601,
    Wave_Location2_Object1_Name = 1470493681,
    Wave_Location2_Object2_Name = 1469965103,
    Wave_Location2_Object3_Name = 1463570385,
    Wave_Location2_Object4_Name = 1475565799,
    Wave_Location2_Object5_Name = 1467521993,
    Wave_Location2_Object6_Name = 1464369223,
    Wave_Location2_Object7_Name = 1463744041,
    Wave_Location2_Object8_Name = 1467986303,
    Wave_Location2_Object9_Name = 1469364513,
    Wave_Location2_Object10_Name = 1476310119,
    //Quest
    Quest_Desc_ = 1361686549,
    /// <summary>
    /// Quest_Desc_ is followed by eight suffixed members.
    /// </summary>
    Quest_Desc_Tap = 1368987763,
    Quest_Desc_UpgradeChar = 1364095485,
    Quest_Desc_UpgradeCollab = 1361776083,
    Quest_Desc_ClearWave = 1374505695,
    Quest_Desc_CollabSkill = 1364896049,
    Quest_Desc_UseBooster = 1372318681,
    Quest_Desc_OpenChest = 1363573667,
    /// <summary>
    /// C# allows the trailing comma after the last member, so a member can be appended below
    /// without editing this line.
    /// </summary>
    Quest_Desc_NewLocation = 1366938123,
}
