/*
 * Six content types in lowercase snake case, numbered 1 to 6; ToString returns exactly these
 * names.
 */
namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnContentstackContentType
    {
        homepage = 1,
        how_to_videos = 2,
        news_article = 3,
        all_downloads = 4,
        zalrerio_training_videos_landing_page = 5,
        training_videos = 6
    }
}
