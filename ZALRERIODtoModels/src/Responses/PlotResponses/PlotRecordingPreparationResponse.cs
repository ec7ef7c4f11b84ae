using System.Collections.Generic;

namespace ZALRERIO.Dto.Models.Responses.PlotResponses
{
    /// <summary>
    /// Data for recording a plot: the signed-in user's settings, the station ids and the user list.
    /// This class and SignedInUser live in PlotRecordingPreparationResponse.cs. Both lists stay
    /// null unless assigned, so callers must check them before iterating.
    /// </summary>
    public class UserPlotInfoResponse
    {
        /// <summary>
        /// This is the user plotting the racord
        /// </summary>
        public SignedInUser SignedInUser { get; set; }

        /// <summary>
        /// This is list of station IDs
        /// </summary>
        public List<int> StationIds { get; set; }

        /// <summary>
        /// This is the list of users with username
        /// </summary>
        public List<UserInfo> Users { get; set; }
    }

    /// <summary>
    /// User info from the user that plots
    /// </summary>
    public class SignedInUser
    {
        /// <summary>
        /// This is an amount of the cut bank.
        /// </summary>
        public decimal CutBankAmount { get; set; }

        /// <summary>
        /// Do not show access fee to user.
        /// </summary>
        public bool HideAccessFee { get; set; }

        /// <summary>
        /// Do not show material cost to user
        /// </summary>
        public bool HideMaterialCost { get; set; }

        /// <summary>
        /// Do not show total to user
        /// </summary>
        public bool HideTotal { get; set; }

        /// <summary>
        /// Line item allowing showing plot credit request.
        /// </summary>
        public bool ShowPlotCreditRequest { get; set; }

        /// <summary>
        /// How to measure (metric or english)
        /// </summary>
        public string StandardOfMeasurement { get; set; }

        /// <summary>
        /// Time local to the user
        /// </summary>
        public string UserLocalTime { get; set; }

        /// <summary>
        /// If User is using DAPCutBank.
        /// </summary>
        public bool UsesCutBank { get; set; }
    }
}
