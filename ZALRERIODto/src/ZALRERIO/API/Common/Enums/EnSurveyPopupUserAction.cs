/*
 * Survey popup user actions. None is 0, so it is the value an unassigned field of this type holds.
 */
namespace ZALRERIO.API.Common.Enums
{
    public enum EnSurveyPopupUserAction
    {
        None = 0,
        Impression = 1,
        RemindLater = 2,
        Dismiss = 3,
        CTAClicked = 4,
    }
}
