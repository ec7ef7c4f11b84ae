/*
 * Tests shared data helpers: the Result factories, OData request parsing, and how Refit sends
 * those requests, plus the registration of access policies. IODataProbe is a Refit interface aimed
 * at LocalListener, so the test can read the query parameters the client actually sent. The
 * authorization test builds a small container with only logging and the two policies, then asks
 * whether principals holding one role each are allowed.
 */
using System;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Refit;
using Xunit;
using ZALRERIO.Dto;
using ZALRERIO.Dto.Common.Extensions;
using ZALRERIO.Dto.Common.Models;
using ZALRERIO.Dto.Common.Models.Auth;
using ZALRERIO.Dto.Common.Models.Auth.AccessPolicies;
using ZALRERIO.Dto.Models;

namespace DAP.Tests
{
    public class DtoTests
    {
        /// <summary>
        /// Refit generates the implementation. [Query] spreads the request object's properties into
        /// query parameters.
        /// </summary>
        public interface IODataProbe
        {
            [Get("/odata")]
            Task Get([Query] ODataRequest request);

            [Get("/export")]
            Task Export([Query] ODataExportRequest request);
        }

        [Fact]
        public void ResultHelpersSetSuccessAndMessage()
        {
            // FromEx takes the exception's message as ErrorMessage and marks the result as failed.
            var failed = Result<string>.FromEx(new InvalidOperationException("boom"));
            Assert.Equal((false, "boom"), (failed.Success, failed.ErrorMessage));
            Assert.Equal((false, "no"), (Result<string>.WithErrorMessage("no").Success, Result<string>.WithErrorMessage("no").ErrorMessage));
            Assert.Equal(("x", true), (Result<string>.WithResponse("x").Response, Result<string>.WithResponse("x").Success));
            // A null response counts as a failure even through WithResponse.
            Assert.False(Result<string>.WithResponse(null).Success);
            Assert.True(Result.WithSuccess().Success);
            Assert.Equal((false, "e"), (Result.FromEx(new Exception("e")).Success, Result.FromEx(new Exception("e")).ErrorMessage));
            Assert.Equal((false, "m"), (Result.WithErrorMessage("m").Success, Result.WithErrorMessage("m").ErrorMessage));
        }

        [Fact]
        public async Task ODataRequestsParseTheDollarNamesAndGoOutAsQuery()
        {
            // The quoted value keeps its inner &, so 'A&B' is not split at it. "TRUE" reads as
            // "true", and Select stays null because no $select is given.
            var request = new ODataRequest("$filter=name eq 'A&B'&$top=10&$skip=20&$orderby=name&$count=TRUE");
            Assert.Equal(("name eq 'A&B'", 10, 20, "name", "true", null), (request.Filter, request.Top, request.Skip, request.OrderBy, request.Count, request.Select));
            var export = new ODataExportRequest("$filter=a eq 'x&y'&$orderby=b");
            // Count defaults to "false" when the export string has no $count.
            Assert.Equal(("a eq 'x&y'", "b", "false"), (export.Filter, export.OrderBy, export.Count));

            using var api = new LocalListener(200, "{}");
            var probe = RestService.For<IODataProbe>(new HttpClient { BaseAddress = api.BaseAddress });
            await probe.Get(request);
            // The names keep their $ prefix on the wire. The filter arrives with its & intact, so
            // it was encoded when sent, and Top and Skip come back as strings.
            Assert.Equal(("name eq 'A&B'", "10", "20", "true"), (api.Query["$filter"], api.Query["$top"], api.Query["$skip"], api.Query["$count"]));
            await probe.Export(export);
            Assert.Equal(("a eq 'x&y'", "b"), (api.Query["$filter"], api.Query["$orderby"]));
        }

        [Fact]
        public async Task AccessPoliciesAuthorizeOnlyHoldersOfTheirRoles()
        {
            // An open-generic ILogger<> mapped to NullLogger<> satisfies the authorization
            // service's logger without any logging setup.
            var services = new ServiceCollection().AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
            services.AddAuthorizationCore(options =>
            {
                options.AddPartSearchPageAccessPolicy();
                options.AddLocationsAggregatePageAccessPolicy();
            });
            var authorization = services.BuildServiceProvider().GetRequiredService<IAuthorizationService>();
            // The principal carries one role claim. Passing an authentication type makes the
            // identity authenticated.
            async Task<bool> Allows(string role, string policy) =>
                (await authorization.AuthorizeAsync(new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Role, role) }, "test")), policy)).Succeeded;

            Assert.True(await Allows(PartsClaimRoles.PartSearchFull, AccessPolicyExtensions.PartSearchPageAccessPolicy));
            Assert.False(await Allows(HomePageClaimRoles.HomePageView, AccessPolicyExtensions.PartSearchPageAccessPolicy));
            // This policy comes from AccessPolicyExtension, a different class from
            // AccessPolicyExtensions used above, and the test checks it against the literal role
            // "LocationsView".
            Assert.True(await Allows("LocationsView", AccessPolicyExtension.LocationsAggregatePageAccessPolicy));
            Assert.False(await Allows(PartsClaimRoles.PartSearchFull, AccessPolicyExtension.LocationsAggregatePageAccessPolicy));
        }
    }
}
