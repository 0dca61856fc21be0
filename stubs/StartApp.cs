// Stand-in for the StartApp ad SDK (StartApp.StartAppWrapper): no ads are served here, so each call prints
// one line with its method and arguments.
using System;

namespace StartApp
{
    public static class StartAppWrapper
    {
        public enum BannerType { AUTOMATIC }
        public enum BannerPosition { TOP }

        public static void addBanner(BannerType type, BannerPosition position) { Console.WriteLine("ad: addBanner(" + type + ", " + position + ")"); }
        public static void removeBanner(BannerPosition position) { Console.WriteLine("ad: removeBanner(" + position + ")"); }
        public static void loadAd() { Console.WriteLine("ad: loadAd()"); }
        public static void showAd() { Console.WriteLine("ad: showAd()"); }
    }
}
