/*
 * Method attribute holding an optional route string; at most one per method and not inherited by
 * overrides.
 */
using System;

namespace ZALRERIO.Dto.Common.Models.Generation
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class ApiPatchAttribute : Attribute
    {
        public ApiPatchAttribute() { }
        public ApiPatchAttribute(string route) { Route = route; }
        public string Route { get; set; }
    }
}
