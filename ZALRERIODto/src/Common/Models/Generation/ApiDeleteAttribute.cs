/*
 * Method attribute holding an optional route string; at most one per method and not inherited by
 * overrides.
 */
using System;

namespace ZALRERIO.Dto.Common.Models.Generation
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class ApiDeleteAttribute : Attribute
    {
        public ApiDeleteAttribute() { }
        public ApiDeleteAttribute(string route) { Route = route; }
        public string Route { get; set; }
    }
}
