// Stand-in for the welvabex ad and device SDK's managed classes, written for this game's calls.
// No ad network or device is behind it: ads are ready unless WELVABEX_ADS=off and then run to
// their end with a reward; a toast is printed; the safe-area insets come from WELVABEX_SAFE_INSETS.
using System;

namespace welvabex
{
    public delegate void OpenAdResultCallback(bool isSuccess);
    public delegate void OnAdCloseCallback(bool isReward);

    public class LyAds
    {
        public static bool isAdReady(string adPositionName)
        {
            return Environment.GetEnvironmentVariable("WELVABEX_ADS") != "off";
        }

        /// <summary>Banners and interstitials: the ad is only logged.</summary>
        public static void openAd(string adPositionName)
        {
            Console.WriteLine("ad: " + adPositionName);
        }

        public static void openAd(string adPositionName, OpenAdResultCallback openResultCallback, OnAdCloseCallback onAdCloseCallback)
        {
            bool ready = isAdReady(adPositionName);
            if (ready) openAd(adPositionName);
            openResultCallback?.Invoke(ready);
            if (ready) onAdCloseCallback?.Invoke(true);
        }
    }

    public class LyGames
    {
        public static void showToast(string text)
        {
            Console.WriteLine("toast: " + text);
        }

        /// <summary>WELVABEX_SAFE_INSETS=left,top,right,bottom in pixels; 0 where not set.</summary>
        public static Rect getSafeInsets()
        {
            var parts = (Environment.GetEnvironmentVariable("WELVABEX_SAFE_INSETS") ?? "").Split(',');
            int Part(int i) => i < parts.Length && int.TryParse(parts[i].Trim(), out int v) ? v : 0;
            return new Rect { left = Part(0), top = Part(1), right = Part(2), bottom = Part(3) };
        }
    }

    public class Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public class LyCrash
    {
        /// <summary>The crash reporter's start; there is nothing to report to here.</summary>
        public static void init()
        {
        }
    }
}
