/*
 * Declares a Refit interface for work-order calls: Refit fills path placeholders from parameters
 * of the same name and wraps each reply in ApiResponse, so status and error can be inspected.
 */
using Refit;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Responses.PatternResponses;
using ZALRERIO.Dto.Models.Responses.PartMediaResponses;
using ZALRERIO.Api.DAP;

namespace ZALRERIO.Api.DAP
{
    [Headers("Authorization: Bearer")]
    public interface IWorkOrdersApi
    {
        [Get("/api/v3/crm/workOrders/{workOrderId}/parts/{workOrderPartLineId}/details")]
        Task<ApiResponse<Result<ZALRERIO.Dto.Models.V3.Response.CRMWorkOrderResponses.GetWorkOrderLinePartDetailsResponse>>> GetLinePartDetailsAsync(int workOrderId, int workOrderPartLineId);

        /// <summary>
        /// crmWorkOrderId fills the path; the request object has no matching placeholder, so Refit
        /// sends it as the body, and the reply lists line parts.
        /// </summary>
        [Post("/api/v3/crm/workOrders/{crmWorkOrderId}/parts")]
        Task<ApiResponse<Result<List<ZALRERIO.Dto.Models.V3.Response.CRMWorkOrderResponses.GetWorkOrderLinePartsResponse>>>> AddLinePartAsync(int crmWorkOrderId, ZALRERIO.Dto.Models.V3.Requests.CRMWorkOrderRequests.AddWorkOrderLinePartRequest addWorkOrderPartRequest);

        [Get("/api/v3/crm/workOrders/technicians")]
        Task<ApiResponse<Result<List<ZALRERIO.Dto.Models.KeyValuePair>>>> GetAllTechniciansAsync();
    }
}
