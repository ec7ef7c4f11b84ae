/*
 * Interface attribute carrying one optional API version string; at most one per interface and not
 * inherited by derived interfaces.
 */
using System;

namespace ZALRERIO.Dto.Common.Models.Generation
{
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public class ApiVersionsAttribute : Attribute
    {
        public ApiVersionsAttribute() { }
        public ApiVersionsAttribute(string apiVersion) { ApiVersion = apiVersion; }
        public string ApiVersion { get; set; }
    }
}
