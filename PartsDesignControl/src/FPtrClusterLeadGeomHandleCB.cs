using System.Runtime.InteropServices;

/// <summary>
/// NestLib asks for the geometry of a cluster (by its name) as it asks for a part's with
/// FPtrNewPartGeomHandleCB: the handler writes it through the NDwg* calls and returns 0.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrClusterLeadGeomHandleCB(string ClusterName, FPtrErrorHandlerCB cb);
