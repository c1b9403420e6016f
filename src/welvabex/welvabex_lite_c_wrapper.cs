/*
 * Declares the managed entry points into the native welvabex library as internal static extern
 * methods, grouped into one class per area: a string map, game preferences, ranks and goods,
 * signing, ads, analytics and crash reporting. None of these classes has fields, so every call
 * goes straight to native code through P/Invoke marshalling. Native memory crosses as IntPtr
 * values that some calls hand out and matching cleanup calls take back. Text results either come
 * back as a returned string or are written into a StringBuilder that the caller supplies along
 * with its size. Delegates cross as function pointers, both for ad callbacks and for building
 * strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace welvabex
{
    /// <summary>
    /// The native library name "welvabex" is resolved per platform, and a missing library or entry
    /// point only throws on the first call. The unsafe keyword requires unsafe code to be enabled
    /// in the project, although no pointer types appear here. String and string are the same type,
    /// so mixing them in signatures changes nothing.
    /// </summary>
    unsafe class CMap_c
    {
        /// <summary>
        /// Returns an opaque native handle as an IntPtr that the runtime neither tracks nor frees;
        /// setValue and cleanup take this same value as their cmap argument.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "welvabex_cmap_init_str_str")]
        internal static extern System.IntPtr welvabex_cmap_init_str_str();

        /// <summary>
        /// Under default marshalling, key and value become temporary native copies that are
        /// released after the call, so a pointer to them kept on the native side past the call
        /// would dangle.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "welvabex_cmap_setValue_str_str")]
        internal static extern void welvabex_cmap_setValue_str_str(System.IntPtr cmap, string key, string value);

        /// <summary>
        /// The handle is passed by value, so the caller's IntPtr still holds the same address after
        /// this call; nothing here resets it.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "welvabex_cmap_cleanup")]
        internal static extern void welvabex_cmap_cleanup(System.IntPtr cmap);
    }
    /// <summary>
    /// Each getter takes a defaultValue argument and each setter a flush flag, and flush is also
    /// available as a call of its own.
    /// </summary>
    unsafe class GamePreferences_c
    {
        [DllImport("welvabex", EntryPoint = "Welvabex_GamePreferences_getInt")]
        internal static extern int Welvabex_GamePreferences_getInt(string key, int defaultValue);

        /// <summary>
        /// With no MarshalAs attribute, bool parameters and returns here and throughout this file
        /// use the default 4-byte Win32 BOOL marshalling, so the native signatures must use a
        /// 32-bit boolean.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_GamePreferences_setInt")]
        internal static extern void Welvabex_GamePreferences_setInt(string key, int value, bool flush);

        [DllImport("welvabex", EntryPoint = "Welvabex_GamePreferences_getFloat")]
        internal static extern float Welvabex_GamePreferences_getFloat(string key, float defaultValue);

        [DllImport("welvabex", EntryPoint = "Welvabex_GamePreferences_setFloat")]
        internal static extern void Welvabex_GamePreferences_setFloat(string key, float value, bool flush);

        /// <summary>
        /// The marshaller copies the returned native string and then frees its pointer with
        /// CoTaskMemFree, so the native side must allocate it in a way that call can free. The
        /// delegate passes as a function pointer that is only kept alive for the length of this
        /// call.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_GamePreferences_getString")]
        internal static extern string Welvabex_GamePreferences_getString(string key, string defaultValue, LyUtils.CreateStringDelegate stringDelegate);

        [DllImport("welvabex", EntryPoint = "Welvabex_GamePreferences_setString")]
        internal static extern void Welvabex_GamePreferences_setString(string key, string value, bool flush);

        [DllImport("welvabex", EntryPoint = "Welvabex_GamePreferences_flush")]
        internal static extern void Welvabex_GamePreferences_flush();

        [DllImport("welvabex", EntryPoint = "Welvabex_GamePreferences_hasKey")]
        internal static extern bool Welvabex_GamePreferences_hasKey(string key);

        [DllImport("welvabex", EntryPoint = "Welvabex_GamePreferences_deleteKey")]
        internal static extern void Welvabex_GamePreferences_deleteKey(string key, bool flush);
    }

    /// <summary>
    /// Every call except the two cleanup entries takes mode_id first, and the int results of the
    /// Sync calls are returned unchanged for the caller to interpret.
    /// </summary>
    unsafe class GameRank_c
    {
        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_updateRankInfoLocal")]
        internal static extern int Welvabex_GameRank_updateRankInfoLocal(String mode_id, String rank_mode);

        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_updateRankInfoNetSync")]
        internal static extern int Welvabex_GameRank_updateRankInfoNetSync(String mode_id, String rank_mode);

        /// <summary>
        /// The score travels as a string, so the caller must format a numeric score before calling.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_submitRankScoreSync")]
        internal static extern int Welvabex_GameRank_submitRankScoreSync(String mode_id, String score);

        /// <summary>
        /// Both arguments are ref, so native code writes back an array pointer and an element
        /// count. The pointer is raw memory that must be read with Marshal methods and then passed
        /// by ref to Welvabex_GameRank_cleanupRankInfo.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_getRankInfo")]
        internal static extern void Welvabex_GameRank_getRankInfo(String mode_id, String rank_mode, ref System.IntPtr rankItemArr, ref int rankItemArrSize);

        /// <summary>
        /// Because the pointer is taken by ref, native code can write a new value into the caller's
        /// variable, unlike welvabex_cmap_cleanup, which takes its handle by value.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_cleanupRankInfo")]
        internal static extern void Welvabex_GameRank_cleanupRankInfo(ref System.IntPtr rankItemArr);

        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_getSelfRankId")]
        internal static extern int Welvabex_GameRank_getSelfRankId(String mode_id, String rank_mode);

        /// <summary>
        /// Native code writes the score as text into paramBuffer. The marshaller allocates only the
        /// builder's Capacity, so paramBufferSize should not exceed it; a builder created with
        /// capacity 64, for example, pairs with a size of 64.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_getSelfRankScore")]
        internal static extern void Welvabex_GameRank_getSelfRankScore(String mode_id, String rank_mode, System.Text.StringBuilder paramBuffer, int paramBufferSize);

        /// <summary>
        /// userParams is a raw pointer that passes through unchanged, and nothing here ties its
        /// lifetime to this call.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_setDefaultUserInfo")]
        internal static extern void Welvabex_GameRank_setDefaultUserInfo(String mode_id, System.IntPtr userParams);

        /// <summary>
        /// Filled through a ref IntPtr in the same way as getRankInfo, with
        /// Welvabex_GameRank_cleanupUserInfo as its by-ref counterpart.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_getSelfInfo")]
        internal static extern void Welvabex_GameRank_getSelfInfo(string mode_id, ref System.IntPtr userInfo_c);

        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_cleanupUserInfo")]
        internal static extern void Welvabex_GameRank_cleanupUserInfo(ref System.IntPtr userInfo_c);

        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_submitUserInfoSync")]
        internal static extern int Welvabex_GameRank_submitUserInfoSync(String mode_id, System.IntPtr userParams);

        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_setDefaultGoodsNum")]
        internal static extern void Welvabex_GameRank_setDefaultGoodsNum(String mode_id, int goodsId, int goodsNum);

        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_getSelfGoods")]
        internal static extern int Welvabex_GameRank_getSelfGoods(String mode_id, int goodsId, int defNum);

        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_setSelfGoods")]
        internal static extern void Welvabex_GameRank_setSelfGoods(String mode_id, int goodsId, int goodsNum);

        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_addSelfGoods")]
        internal static extern void Welvabex_GameRank_addSelfGoods(String mode_id, int goodsId, int goodsNum, int defNum);

        /// <summary>
        /// setSelfGoods and addSelfGoods return nothing, so this is the only call that changes
        /// goods counts and reports an outcome, as a BOOL-marshalled bool.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_GameRank_useSelfGoods")]
        internal static extern bool Welvabex_GameRank_useSelfGoods(String mode_id, int goodsId, int goodsNum, int defNum);
    }

    /// <summary>
    /// Dates cross as plain int values: getCurrentDate and getLastSignDate return int, and
    /// getIntervalDay takes two ints, so their results fit its parameters without conversion.
    /// </summary>
    class GameSign_c
    {
        [DllImport("welvabex", EntryPoint = "Welvabex_GameSign_getLastSignDate")]
        internal static extern int Welvabex_GameSign_getLastSignDate(String mode_id);
        [DllImport("welvabex", EntryPoint = "Welvabex_GameSign_getSignNum")]
        internal static extern int Welvabex_GameSign_getSignNum(String mode_id);
        [DllImport("welvabex", EntryPoint = "Welvabex_GameSign_resetSignNum")]
        internal static extern void Welvabex_GameSign_resetSignNum(String mode_id);
        [DllImport("welvabex", EntryPoint = "Welvabex_GameSign_getCurrentDate")]
        internal static extern int Welvabex_GameSign_getCurrentDate();
        [DllImport("welvabex", EntryPoint = "Welvabex_GameSign_isNeedSign")]
        internal static extern bool Welvabex_GameSign_isNeedSign(String mode_id);
        [DllImport("welvabex", EntryPoint = "Welvabex_GameSign_signSync")]
        internal static extern int Welvabex_GameSign_signSync(String mode_id);

        [DllImport("welvabex", EntryPoint = "Welvabex_GameSign_getIntervalDay")]
        internal static extern int Welvabex_GameSign_getIntervalDay(int date1, int date2);
        [DllImport("welvabex", EntryPoint = "Welvabex_GameSign_getLastAndCurrentIntervalSignDay")]
        internal static extern int Welvabex_GameSign_getLastAndCurrentIntervalSignDay(String mode_id);
    }

    /// <summary>
    /// Every call that concerns a single position names the ad position as a string; isAdReady2
    /// adds a type string to the readiness check.
    /// </summary>
    unsafe class LyAds_c
    {
        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_isAdReady")]
        internal static extern bool Welvabex_Ads_isAdReady(String adPositionName);

        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_isAdReady2")]
        internal static extern bool Welvabex_Ads_isAdReady2(String adPositionName, string type);

        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_switchOnAd")]
        internal static extern void Welvabex_Ads_switchOnAd();

        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_switchOffAd")]
        internal static extern void Welvabex_Ads_switchOffAd();

        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_openAd")]
        internal static extern void Welvabex_Ads_openAd(String adPositionName);

        /// <summary>
        /// Both delegates are marshalled as function pointers that are only kept alive for this
        /// call. If native code invokes them after the call returns, the caller must keep the
        /// delegate instances referenced, or the garbage collector may reclaim them. Both callback
        /// types carry an int key alongside this call's key, so results can be matched to the
        /// request that made them.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_openAd_with_key")]
        internal static extern void Welvabex_Ads_openAd_with_key(String adPositionName, COpenAdResultCallback openResultCallback, COnAdCloseCallback onAdCloseCallback, int key);

        /// <summary> 关闭广告（目前仅支持banner广告） </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_closeAd")]
        internal static extern void Welvabex_Ads_closeAd(string adPositionName);

        /// <summary> 关闭所有Banner广告  </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_closeAllBannerAd")]
        internal static extern void Welvabex_Ads_closeAllBannerAd();

        /// <summary>
        /// This follows the same buffer rule as getSelfRankScore: paramSize should not exceed the
        /// StringBuilder's Capacity.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_getAdPositionParam")]
        internal static extern void Welvabex_Ads_getAdPositionParam(String adPositionName, String valueName, StringBuilder param, int paramSize);

        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_getVideoLimitOpenNum")]
        internal static extern int Welvabex_Ads_getVideoLimitOpenNum();

        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_loadNativeAdData")]
        internal static extern void Welvabex_Ads_loadNativeAdData(String adPositionName, int count);

        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_getLoadedNativeAdDataCount")]
        internal static extern int Welvabex_Ads_getLoadedNativeAdDataCount(String adPositionName);

        /// <summary>
        /// loadNativeAdData takes a count and getLoadedNativeAdDataCount returns one. This call
        /// returns an int id, which the value, exposure, click and destroy calls below take as
        /// nativeAdDataId.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_fetchNativeAdData")]
        internal static extern int Welvabex_Ads_fetchNativeAdData(String adPositionName);

        /// <summary>
        /// This also writes into a caller-sized StringBuilder, with paramBufferSize bounded by its
        /// Capacity.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_getNativeAdDataValue")]
        internal static extern void Welvabex_Ads_getNativeAdDataValue(int nativeAdDataId, String key, StringBuilder paramBuffer, int paramBufferSize);

        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_nativeAdDataOnExposured")]
        internal static extern void Welvabex_Ads_nativeAdDataOnExposured(int nativeAdDataId, String from);

        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_nativeAdDataOnClicked")]
        internal static extern void Welvabex_Ads_nativeAdDataOnClicked(int nativeAdDataId, String from);

        [DllImport("welvabex", EntryPoint = "Welvabex_Ads_destroyNativeAdData")]
        internal static extern void Welvabex_Ads_destroyNativeAdData(int nativeAdDataId);

        /// <summary>
        /// Without an UnmanagedFunctionPointer attribute, the default calling convention for
        /// marshalled delegates applies, so the native callback type must match it.
        /// </summary>
        internal delegate void COpenAdResultCallback(bool isSuccess, int key);

        /// <param name="key"> 广告标识， openAd 时传递的 key 值 </param>
        internal delegate void COnAdCloseCallback(bool isReward, int key);
    }

    /// <summary>
    /// The numbered variants take different or extra arguments than their base calls: a provider,
    /// item details, a label, an attributes pointer or a duration.
    /// </summary>
    unsafe class LyAnalytics_c
    {
        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_profileSignIn")]
        internal static extern void Welvabex_Analytics_profileSignIn(String uid);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_profileSignIn2")]
        internal static extern void Welvabex_Analytics_profileSignIn2(String provider, String uid);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_profileSignOff")]
        internal static extern void Welvabex_Analytics_profileSignOff();

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_setPlayerLevel")]
        internal static extern void Welvabex_Analytics_setPlayerLevel(int level);

        /// <summary>
        /// money is an int while coin and price are doubles, so fractional amounts can only go
        /// through the double parameters.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_pay")]
        internal static extern void Welvabex_Analytics_pay(int money, double coin, String payType);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_pay2")]
        internal static extern void Welvabex_Analytics_pay2(int money, String item, int number, double price, String payType);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_buy")]
        internal static extern void Welvabex_Analytics_buy(String item, int number, double price);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_use")]
        internal static extern void Welvabex_Analytics_use(String item, int number, double price);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_bonus")]
        internal static extern void Welvabex_Analytics_bonus(double coin, int trigger);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_bonus2")]
        internal static extern void Welvabex_Analytics_bonus2(string item, int number, double price, int trigger);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_startLevel")]
        internal static extern void Welvabex_Analytics_startLevel(String level);

        /// <summary>
        /// level and score are both strings, so the caller must format numeric values before
        /// calling.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_finishLevel")]
        internal static extern void Welvabex_Analytics_finishLevel(String level, String score);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_failLevel")]
        internal static extern void Welvabex_Analytics_failLevel(String level, String score);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_event")]
        internal static extern void Welvabex_Analytics_event(String eventId);

        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_event2")]
        internal static extern void Welvabex_Analytics_event2(String eventId, String label);

        /// <summary>
        /// attributes is a raw pointer that passes through untouched, and the marshaller does not
        /// manage its memory.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_event3")]
        internal static extern void Welvabex_Analytics_event3(String eventId, IntPtr attributes);

        /// <summary>
        /// This is event3 with an added int duration.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_Analytics_event4")]
        internal static extern void Welvabex_Analytics_event4(String eventId, IntPtr attributes, int duration);
    }

    /// <summary>
    /// priority and category are plain ints, and no enum in this file limits their values.
    /// </summary>
    unsafe class LyCrash_c
    {
        [DllImport("welvabex", EntryPoint = "Welvabex_LyCrash_printLog")]
        internal static extern void Welvabex_LyCrash_printLog(int priority, string text);

        [DllImport("welvabex", EntryPoint = "Welvabex_LyCrash_setUserSceneTag")]
        internal static extern void Welvabex_LyCrash_setUserSceneTag(string userSceneTag);


        [DllImport("welvabex", EntryPoint = "Welvabex_LyCrash_reportException")]
        internal static extern void Welvabex_LyCrash_reportException(int category, string type, string msg, string traceback);


        /// <summary>
        /// This is reportException plus quitProgram, a bool sent as a 4-byte BOOL.
        /// </summary>
        [DllImport("welvabex", EntryPoint = "Welvabex_LyCrash_reportException2")]
        internal static extern void Welvabex_LyCrash_reportException2(int category, string type, string msg, string traceback, bool quitProgram);
    };
}
