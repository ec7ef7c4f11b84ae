/*
 * Interface attribute holding an optional route string; at most one per interface and not
 * inherited by derived interfaces.
 */
using System;

namespace ZALRERIO.Dto.Common.Models.Generation
{
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public class ApiRouteAttribute : Attribute
    {
        public ApiRouteAttribute() { }
        public ApiRouteAttribute(string route) { Route = route; }
        public string Route { get; set; }
    }
}
