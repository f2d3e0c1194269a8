// Stand-in for the Together ad SDK (Together.TGSDK): no ad network is reached. An ad can be shown
// once preloaded, and it is always watched to the end.
using System;

namespace Together
{
    public static class TGSDK
    {
        static bool preloaded;
        public static Action<string, string, string> AdShowFailedCallback;
        public static Action<string, string, bool> AdCloseCallback;
        public static Action<string, string> AdClickCallback;

        public static void Initialize(string appid)
        {
            TGSDK.preloaded = false;
        }

        public static void PreloadAd()
        {
            TGSDK.preloaded = true;
        }

        public static bool CouldShowAd(string scene)
        {
            return TGSDK.preloaded;
        }

        public static void ShowAd(string scene)
        {
            TGSDK.AdCloseCallback(scene, scene, true);
        }
    }
}
