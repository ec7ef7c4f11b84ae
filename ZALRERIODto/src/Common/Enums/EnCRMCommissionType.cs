/*
 * Lists four commission types; Description attributes give readable labels to every member except
 * None.
 */
using System.ComponentModel;

namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnCRMCommissionType
    {
        None = 1,
        [Description("Flag Hours")]
        FlagHours = 2,
        [Description("Piece of Work")]
        PieceWork = 3,
        [Description("Percentage of Ticket")]
        PercentOfTicket = 4
    }
}
