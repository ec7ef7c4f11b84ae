/*
 * Defines thirteen string constants named as content cache keys, grouped by page area: home page
 * sections, how-to details, news, survey popups, downloads and training videos. Each value equals
 * its constant's name, so all thirteen are distinct; a new key needs its own value or it would
 * share a cache entry with another.
 */
namespace ZALRERIO.Dto.Common.Constants
{
    public static class ContentstackCacheKeys
    {
        public const string HomePageHeroBanner = "HomePageHeroBanner";
        public const string HomePageHowTo = "HomePageHowTo";
        public const string HomePageInPageBanner = "HomePageInPageBanner";
        public const string HomePageMediaText = "HomePageMediaText";
        public const string HomePageFaqAccordion = "HomePageFaqAccordion";

        public const string HowToPageDetails = "HowToPageDetails";

        public const string LatestNewsHomepage = "LatestNewsHomepage";
        public const string NewsArticleDetails = "NewsArticleDetails";

        public const string SurveyPopups = "SurveyPopups";

        public const string DownloadsHomepage = "DownloadsHomepage";
        public const string AllDownloads = "AllDownloads";

        public const string TrainingVideosHomepage = "TrainingVideosHomepage";
        public const string TrainingVideoDetails = "TrainingVideoDetails";
    }
}
