/*
 * Exposes the exported functions of the native library n64dll.dll as static C# methods, so the
 * rest of the program can configure and run a nest through plain calls. Each extern names its
 * export explicitly and uses the Cdecl convention. All but one return an int status that is passed
 * back to the caller unread. The declarations fall into groups: opening and closing the library,
 * registering callback delegates, setting parameters, defining parts and groups, defining sheets
 * and their torch settings, and starting the nest. The externs are static and touch no managed
 * field, so nothing here links one call to the next, and any call sequence is left to the callers
 * and the native side.
 */
using System.Runtime.InteropServices;

namespace PartsDesignControl.Operation.Positioning.Nesting.Nestlib
{
    

    /// <summary>
    /// The class is not static, but every extern in it is, so the externs are called through the
    /// type name and need no instance. Only the single field below belongs to an object.
    /// </summary>
    public class NestCore
    {
        /// <summary>
        /// A four-element double buffer created with each instance and starting as zeros. The
        /// static externs below cannot reach it.
        /// </summary>
        double[] nestedRecArea = new double[4];
        
        /// <summary>
        /// Strings declared without a CharSet are marshaled as ANSI by default, so a temp directory
        /// path with characters outside the current code page may not arrive intact. The error
        /// handler delegate becomes a native function pointer, and that pointer does not keep the
        /// delegate alive. Keep a managed reference to the delegate for as long as the library may
        /// call it.
        /// </summary>
        [DllImport("n64dll.dll",EntryPoint="NOpenNestLib",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NOpenNestLib(string TempDirectory,Bool IfCleanTempDir,FPtrErrorHandlerCB ErrorHandler);
	
	    /// <summary>
	    /// Takes an id, a NestErrorMessageType value and an ANSI string. As with the other externs,
	    /// the returned int is the only sign of success, so callers must check it themselves.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetMessage",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetMessage(int MessageId,NestErrorMessageType MessageType,string MessageString);

	    /// <summary>
	    /// Opens a Start/End pair. The callback setters are declared between this call and
	    /// NEndSettingCallBacks, and each takes only its delegate.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NStartSettingCallBacks",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NStartSettingCallBacks();

	    /// <summary>
	    /// The same delegate-lifetime rule as NOpenNestLib applies here: the handler must stay
	    /// referenced from managed code while the native side can still invoke it.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetErrorHandlerCB",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetErrorHandlerCB(FPtrErrorHandlerCB cb);

	    /// <summary>
	    /// The delegate type FPtrProgressFunctionCB is reused by NSetRuntimePartAdditionCB and
	    /// NSetRuntimeSheetAdditionCB, so one signature serves all three registrations.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetProgressFunctionCB",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetProgressFunctionCB(FPtrProgressFunctionCB cb);

	    /// <summary>
	    /// The part, cluster-lead and sheet geometry setters each take their own delegate type, so
	    /// passing a delegate built for one of them to another fails at compile time rather than at
	    /// run time.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetNewPartGeomHandleCB",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetNewPartGeomHandleCB(FPtrNewPartGeomHandleCB cb);

	    [DllImport("n64dll.dll",EntryPoint="NSetClusterLeadGeomHandleCB",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetClusterLeadGeomHandleCB(FPtrClusterLeadGeomHandleCB cb);

	    [DllImport("n64dll.dll",EntryPoint="NSetNewSheetGeomHandleCB",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetNewSheetGeomHandleCB(FPtrNewSheetGeomHandleCB cb);

	    /// <summary>
	    /// The sheet result and order result callbacks also use distinct delegate types. Both
	    /// follow the same lifetime rule as every other delegate handed across.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetNestedSheetResultCB",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetNestedSheetResultCB(FPtrNestedSheetResultCB cb);

	    [DllImport("n64dll.dll",EntryPoint="NSetNestedOrderResultCB",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetNestedOrderResultCB(FPtrNestedOrderResultCB cb);

        /// <summary>
        /// Closes the bracket opened by NStartSettingCallBacks. It takes no arguments and returns
        /// only a status.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NEndSettingCallBacks", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NEndSettingCallBacks();

	    /// <summary>
	    /// Opens the parameter block. The setters declared from here down to NEndSetParam pass
	    /// scalars and enums by value, with no conversion or range check on the managed side.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NStartSetParams",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NStartSetParams();

	    /// <summary>
	    /// Doubles cross as 8-byte values exactly as given. Units and scaling are whatever the
	    /// native side applies; nothing here converts them.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetResolution",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetResolution(double Resolution);

	    [DllImport("n64dll.dll",EntryPoint="NSetCutterDiameter",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetCutterDiameter(double CutterDiameter);

	    [DllImport("n64dll.dll",EntryPoint="NSetLargestCutterDiameter",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetLargestCutterDiameter(double LargestCutterDiameter);

	    [DllImport("n64dll.dll",EntryPoint="NSetClearance",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetClearance(double Clearance);

	    /// <summary>
	    /// Pairs the Bool switch with a fraction. HeightFraction is forwarded unchanged, so keeping
	    /// it in a sensible range is up to the caller.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetFlatEndParams",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetFlatEndParams(Bool IfFlatEnd ,double HeightFraction);

	    /// <summary>
	    /// Enum arguments such as SequenceMethod are marshaled as their underlying integer. The
	    /// numeric values of the enum members must therefore match the constants the native
	    /// function expects, and reordering enum members changes what is sent.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetPartSeqMethod",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetPartSeqMethod(SequenceMethod PartSequenceMethod);

	    [DllImport("n64dll.dll",EntryPoint="NSetFitMaxOnLast",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetFitMaxOnLast(Bool IfMaxOnLastSheet);

	    [DllImport("n64dll.dll",EntryPoint="NSetFitClusterFirst",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetFitClusterFirst(Bool IfFitClusterFirst);

	    /// <summary>
	    /// Takes two values: a PartInPart enum followed by a Bool. They are bound by position.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetFitPartInPart",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetFitPartInPart(PartInPart IfFitPartInPart,Bool IfPreferHoleFilling);

	    /// <summary>
	    /// Takes a plain int rather than the Bool type, as do NSetThicknessAndMaterialSelection,
	    /// NSetEnableEdgeMatching, NSetEnableNestPartIfNestAllQuantity,
	    /// NSetNestFillersUptoNestedHeight, NSetPartToPartXYSpacing and NSetEnableTurboMode.
	    /// Callers pass integers directly for these.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetNestPartsAlongSheetWidth",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetNestPartsAlongSheetWidth(int flag);


	    [DllImport("n64dll.dll",EntryPoint="NSetExactDistance",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetExactDistance(ExactDistanceType IfExactDistance);

	    [DllImport("n64dll.dll",EntryPoint="NSetConnectingDistance",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetConnectingDistance(double ConnectingDistance);

	    [DllImport("n64dll.dll",EntryPoint="NSetClusterCutoffUtil",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetClusterCutoffUtil(double CutoffUtil);

	    [DllImport("n64dll.dll",EntryPoint="NSetMinComnEdgeLength",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetMinComnEdgeLength(double MinComnEdgeLen);

	    [DllImport("n64dll.dll",EntryPoint="NSetEdgeMatchingPartSheetDist",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetEdgeMatchingPartSheetDist(double edgeMatchPartSheetDist);

	    /// <summary>
	    /// Takes two independent int flags in thickness-then-material order. Swapping them compiles
	    /// but exchanges their meaning.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetThicknessAndMaterialSelection",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetThicknessAndMaterialSelection(int ifSetThickness, int ifSetMaterial);

	    [DllImport("n64dll.dll",EntryPoint="NSetEnableEdgeMatching",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetEnableEdgeMatching(int ifEnableEdgeMatching);

	    [DllImport("n64dll.dll",EntryPoint="NSetEnableNestPartIfNestAllQuantity",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetEnableNestPartIfNestAllQuantity(int ifNestPartOnlyIfEntireQuantityCanBeNested);
	    [DllImport("n64dll.dll",EntryPoint="NSetComnEdgeProximity",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetComnEdgeProximity(double Proximity);

	    /// <summary>
	    /// Type is a raw int rather than an enum, so no compile-time check limits it.
	    /// ExpectedUtilisation is forwarded as given.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetMasterPlateParams",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetMasterPlateParams(Bool IfMasterPlate, int Type, double ExpectedUtilisation);

	    [DllImport("n64dll.dll",EntryPoint="NSetMasterPlateNoDefaultNest",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetMasterPlateNoDefaultNest(Bool ifNoDefaultNest);

	    [DllImport("n64dll.dll",EntryPoint="NSetMasterPlateOptimumUtil",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetMasterPlateOptimumUtil(Bool ifOptimumUtil);

	    [DllImport("n64dll.dll",EntryPoint="NSetMasterPlateHonorPriority",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetMasterPlateHonorPriority(Bool ifHonorPartPriority);

	    [DllImport("n64dll.dll",EntryPoint="NSetCircleGridType",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetCircleGridType(Bool IfHexagonal);

	    /// <summary>
	    /// Closes the block opened by NStartSetParams. The export name is singular while the opener
	    /// is plural; EntryPoint must match the export exactly, so keep this spelling.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NEndSetParam",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NEndSetParam();

	    /// <summary>
	    /// Opens the part list. NDefineAngleList, the per-part thickness and material lists,
	    /// NAddPartInfo and the group calls are declared between this call and NEndNewPartList.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NStartNewPartList",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NStartNewPartList();

	    /// <summary>
	    /// A double[] crosses as a pointer to its first element and carries no length, which is why
	    /// size is passed separately. For example, angList {0, 90, 180} goes with size 3. size must
	    /// not exceed angList.Length.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NDefineAngleList",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NDefineAngleList(int size, double[] angList);


	    /// <summary>
	    /// Follows the same pointer-plus-count pattern as NDefineAngleList. PartName is the key
	    /// that ties the list to a part.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NDefinePartThicknessList",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NDefinePartThicknessList(string PartName,int thicknessListArraysize,
                                                     double[] thicknessList);

	    /// <summary>
	    /// A string[] is marshaled as an array of ANSI string pointers. materialListArraysize
	    /// carries the count, because the pointer array has no length of its own.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NDefinePartMaterialList",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NDefinePartMaterialList(string PartName,int materialListArraysize,
                                                     string[] materialList);

	    /// <summary>
	    /// All twelve arguments bind by position. Several neighbours share a type: MinQuantity and
	    /// MaxQuantity are both int, and Length and Width are both double. Swapping either pair
	    /// compiles cleanly but changes the part that is described.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NAddPartInfo",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NAddPartInfo(string PartName, int MinQuantity, int MaxQuantity, Bool IfRectangular,
		              double Length, double Width,double StepAngle, GrainDirection GrainDirection, int Priority,
		              FitType TypeOfFit, CommonToolType CommonTool, MirrorType IfMirror);

	    /// <summary>
	    /// A group is built from this call, any number of NAddGroupMember calls and NEndGroup.
	    /// Members are named by string with their own Qty, and GroupType serves as both the group
	    /// status and each member's status.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NStartGroup",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NStartGroup(string GroupName, GroupType GroupStatus, int Quantity, int Priority, int MaxQty);

	    [DllImport("n64dll.dll",EntryPoint="NAddGroupMember",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NAddGroupMember(string Member, int Qty, GroupType MemberStatus);

	    /// <summary>
	    /// Closes the group opened by NStartGroup. It takes no name, so it refers to whichever
	    /// group was started last.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NEndGroup",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NEndGroup();

	    /// <summary>
	    /// Closes the part list opened by NStartNewPartList.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NEndNewPartList",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NEndNewPartList();

	    /// <summary>
	    /// The NChgPart setters address a part only by name string, the same key that NAddPartInfo
	    /// takes. A misspelled name reaches the native side unchanged, and any failure shows only
	    /// in the returned int.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NChgPartMinQty",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NChgPartMinQty(string PartName, int MinQuantity);

	    [DllImport("n64dll.dll",EntryPoint="NChgPartMaxQty",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NChgPartMaxQty(string PartName, int MaxQuantity);

	    [DllImport("n64dll.dll",EntryPoint="NChgPartPriority",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NChgPartPriority(string PartName, int Priority);

	    [DllImport("n64dll.dll",EntryPoint="NChgPartTypeOfFit",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NChgPartTypeOfFit(string PartName, FitType TypeOfFit);

        /// <summary>
        /// NStartNestOrder and NNestOrder take no arguments. Everything the nest works from
        /// therefore reaches the native side through the earlier calls.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NStartNestOrder", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NStartNestOrder();

        [DllImport("n64dll.dll", EntryPoint = "NNestOrder", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NNestOrder();

        /// <summary>
        /// Mirrors NDefinePartThicknessList for sheets, keyed by SheetName, with the same
        /// pointer-plus-count marshaling.
        /// </summary>
        [DllImport("n64dll.dll",EntryPoint="NDefineSheetThicknessList",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NDefineSheetThicknessList(string SheetName,int thicknessListArraysize,
                                                      double[] thicknessList);

	    [DllImport("n64dll.dll",EntryPoint="NDefineSheetMaterialList",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NDefineSheetMaterialList(string SheetName,int materialListArraysize,
                                                      string[] materialList);

	    /// <summary>
	    /// All eighteen arguments bind by position. The local area is four doubles in XMin, YMin,
	    /// XMax, YMax order, the same order NSetCurrentSheetLocalArea uses. For example, an area
	    /// from (0,0) to (1000,500) is passed as 0, 0, 1000, 500. Collar here is a single double.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NAddSheetInfo",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NAddSheetInfo(string SheetName, int Quantity, NestType TypeOfNesting, Bool IfRectangular,
                      double Length, double Width, Bool IfLocalAreaNest, double LocalXMin, double LocalYMin, double LocalXMax, double LocalYMax, NestingCorner StartingCorner,
                      NestingDirection NestingDirection, GrainDirection GrainDirection, Bool IfUniformCollar, double Collar, Bool IfHolesOverlap, int LeadInOutType);

	    /// <summary>
	    /// Sets a sheet's priority by name, so it can only refer to a sheet that has a name.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NAddSheetPriority",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NAddSheetPriority(string SheetName, int SheetPriority);

	    /// <summary>
	    /// Nine arguments for one sheet. The four trailing values mix double and Bool, so the
	    /// compiler catches some misorderings, but not a swap between MinimumTorchDistance,
	    /// RoundOffFactor and CutoffUtilisation, which are all double.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NChgSheetSetMultiTorch",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NChgSheetSetMultiTorch(string SheetName, MultipleTorchNestingMethodType NestingMethod,
            int MaximumTorches, double MinimumTorchDistance, double RoundOffFactor, double CutoffUtilisation, Bool IfSingleTorchLast,
            Bool IfCompaction, Bool IfOptimize);

	    /// <summary>
	    /// Adds the mirror options for a sheet's multi-torch setup. MaxTorchChanges is a plain int.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NChgSheetSetMultiTorchMirror",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NChgSheetSetMultiTorchMirror(string SheetName,Bool IfMirrorMT, int MaxTorchChanges,
		                                                Bool IfSingleTorchWithMirrorMT);

	    /// <summary>
	    /// The torch constraint, rail direction and constant-distance setters are all keyed by
	    /// SheetName. The last of them takes an int flag rather than Bool.
	    /// </summary>
	    [DllImport("n64dll.dll",EntryPoint="NSetMTTorchConstraints",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetMTTorchConstraints(string SheetName, MultipleTorchConstraint Constraint);

	    [DllImport("n64dll.dll",EntryPoint="NSetMTRailDirection",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetMTRailDirection(string SheetName, RailDirection RailDirection);

	    [DllImport("n64dll.dll",EntryPoint="NSetMTConstTorchDist",CallingConvention=CallingConvention.Cdecl)]
	    public static extern int NSetMTConstTorchDist(string SheetName, int ConstTorchDistFlag);


        /// <summary>
        /// Counterpart to NOpenNestLib. It takes no arguments and returns only a status.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NCloseNestLib", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NCloseNestLib();

        /// <summary>
        /// The only extern here that returns void, so the caller gets no status to check.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetPartDistType", CallingConvention = CallingConvention.Cdecl)]
        public static extern void NSetPartDistType(PartDistType DistType);

        /// <summary>
        /// The two multiple-corner switches below are plain Bool setters with no sheet or part key.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetEnableDynamicLocalAreaForMultipleCorner", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetEnableDynamicLocalAreaForMultipleCorner(Bool ifEnableDynamicLocalAreaForMultipleCorner);

        [DllImport("n64dll.dll", EntryPoint = "NSetPreferMultipleCornerNestingOnLastSheet", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetPreferMultipleCornerNestingOnLastSheet(Bool ifPreferMultipleCornerNestingOnLastSheet);

        /// <summary>
        /// Takes an int, while its last-sheet variant below takes the Bool type. The two are passed
        /// differently despite their related names.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetNestFillersUptoNestedHeight", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetNestFillersUptoNestedHeight(int TrueFalse);

        [DllImport("n64dll.dll", EntryPoint = "NSetNestFillersUptoNestedHeightOnlyForLastSheet", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetNestFillersUptoNestedHeightOnlyForLastSheet(Bool ifNestFillersUptoNestedHeightOnlyForLastSheet);

        /// <summary>
        /// Takes the bounds in the same XMin, YMin, XMax, YMax order as the local-area arguments of
        /// NAddSheetInfo.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetCurrentSheetLocalArea", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetCurrentSheetLocalArea(double XMin, double YMin, double XMax, double YMax);

        /// <summary>
        /// Takes a CommitActionType enum and an int OrientationId, both marshaled by value.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NCommitNestedOrientation", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NCommitNestedOrientation(CommitActionType NextAction, int OrientationId);

        /// <summary>
        /// Takes two coordinates, a rotation angle and a Bool mirror flag, all by value. The
        /// angle's unit is not converted here.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NPlaceMyPart", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NPlaceMyPart(double llx, double lly, double rotAngle, Bool ifMirror);

        [DllImport("n64dll.dll", EntryPoint = "NSetNoOfQualityTypes", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetNoOfQualityTypes(int TotalQualityTypes);

        [DllImport("n64dll.dll", EntryPoint = "NSetGuillotineCut", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetGuillotineCut(Bool IfGuillotineCut);

        /// <summary>
        /// NSetOffDistLeadins and NSetMaxSplitDistance are per-part setters keyed by PartName, each
        /// with a single double.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetOffDistLeadins", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetOffDistLeadins(string PartName, double OffDistLeadins);

        [DllImport("n64dll.dll", EntryPoint = "NSetMaxSplitDistance", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetMaxSplitDistance(string PartName, double maxSplitdist);

        /// <summary>
        /// The output path is marshaled as an ANSI string, like every other string here.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetDXFOutputParams", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetDXFOutputParams(Bool ifNestlibOutputInDXF, string Path);

        [DllImport("n64dll.dll", EntryPoint = "NSetApplyBestNestingDirection", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetApplyBestNestingDirection(Bool BestNestingDirectionFlag);

        /// <summary>
        /// NSetAllowPunchProfileOutsideSheetBoundary and its "2" variant are separate exports, and
        /// each takes its own Bool.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetAllowPunchProfileOutsideSheetBoundary", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetAllowPunchProfileOutsideSheetBoundary(Bool AllowPunchProfileOutsideSheetBoundary);

        [DllImport("n64dll.dll", EntryPoint = "NSetAllowPunchProfileOutsideSheetBoundary2", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetAllowPunchProfileOutsideSheetBoundary2(Bool AllowPunchProfileOutsideSheetBoundary2);

        [DllImport("n64dll.dll", EntryPoint = "NSetAllowClearanceForPunchProfiles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetAllowClearanceForPunchProfiles(Bool AllowClearanceForPunchProfiles);

        [DllImport("n64dll.dll", EntryPoint = "NSetAllowClearanceWhenNoPunchOverlap", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetAllowClearanceWhenNoPunchOverlap(Bool AllowClearanceWhenNoPunchOverlap);

        [DllImport("n64dll.dll", EntryPoint = "NSetAllowCommonPunchOnlyForSamePartInstances", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetAllowCommonPunchOnlyForSamePartInstances(Bool AllowCommonPunchOnlyForSamePartInstances);

        [DllImport("n64dll.dll", EntryPoint = "NSetAllowCommonPunchWithMultiTorch", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetAllowCommonPunchWithMultiTorch(Bool AllowCommonPunchwithMultiTorch);

        /// <summary>
        /// The three guillotine values below are plain doubles forwarded unchanged.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetGuillotineCutMinimumPhysicalDistance", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetGuillotineCutMinimumPhysicalDistance(double MinimumPhysicalDistance);

        [DllImport("n64dll.dll", EntryPoint = "NSetGuillotineCutSmallPartDistance", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetGuillotineCutSmallPartDistance(double SmallPartDistance);

        [DllImport("n64dll.dll", EntryPoint = "NSetGuillotineCutDistanceRatio", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetGuillotineCutDistanceRatio(double DistanceRatio);

        [DllImport("n64dll.dll", EntryPoint = "NSetEnableTurboMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetEnableTurboMode(int turboMethodType);

        /// <summary>
        /// Registers a delegate of the progress callback type for runtime part addition. The same
        /// lifetime rule applies: keep the delegate referenced while the native side may call it.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetRuntimePartAdditionCB", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetRuntimePartAdditionCB(FPtrProgressFunctionCB cb);

        [DllImport("n64dll.dll", EntryPoint = "NSetRuntimeSheetAdditionCB", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetRuntimeSheetAdditionCB(FPtrProgressFunctionCB cb);

        [DllImport("n64dll.dll", EntryPoint = "NSetPreferLocalAreaToCollarWidth", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetPreferLocalAreaToCollarWidth(string SheetName, Bool ifPreferLocalAreaToCollarWidth);

        /// <summary>
        /// The read and write part-data setters each take their own delegate type, and both follow
        /// the same lifetime rule.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetReadPartDataCB", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetReadPartDataCB(FPtrReadPartDataCB cb);

        [DllImport("n64dll.dll", EntryPoint = "NSetWritePartDataCB", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetWritePartDataCB(FPtrWritePartDataCB cb);

        [DllImport("n64dll.dll", EntryPoint = "NSetIfOnlyPreprocessing", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetIfOnlyPreprocessing(Bool ifOnlyPreprocessing);

        [DllImport("n64dll.dll", EntryPoint = "NSetPartEnableCaching", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetPartEnableCaching(string PartName, Bool IfEnableCaching);

        /// <summary>
        /// Takes the buffer size as an int, which caps it at int.MaxValue in whatever unit the
        /// native side reads.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetCacheMaxBufferSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetCacheMaxBufferSize(int sizeInKb);

        [DllImport("n64dll.dll", EntryPoint = "NSetGrpMaxElmtSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetGrpMaxElmtSize(int MemberSize);

        /// <summary>
        /// NSetGrpMaxElmtSize and NSetMaxProfilesInADrawing take plain int limits with no
        /// managed-side check.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetMaxProfilesInADrawing", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetMaxProfilesInADrawing(int MaxNumberOfProfiles);

        [DllImport("n64dll.dll", EntryPoint = "NSetPartApplyMultipleCorners", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetPartApplyMultipleCorners(string PartName, int Value);

        [DllImport("n64dll.dll", EntryPoint = "NSetDisablePartOrientationPreCheck", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetDisablePartOrientationPreCheck(Bool ifDisable);

        /// <summary>
        /// Per-sheet counterpart to NSetPartApplyMultipleCorners, but it takes a MultipleCornerType
        /// enum where the part version takes an int.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetSheetApplyMultipleCorners", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetSheetApplyMultipleCorners(string SheetName, MultipleCornerType MltplCornerType);

        /// <summary>
        /// NSetStopNesting and NStopNesting are separate exports that both take a Bool.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetStopNesting", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetStopNesting(Bool ifStopNest);

        /// <summary>
        /// Selects a part by name string, with the same name-keyed addressing as the NChgPart
        /// setters.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSelectUserPart", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSelectUserPart(string PartName);

        [DllImport("n64dll.dll", EntryPoint = "NSetIfAllowUserPart", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetIfAllowUserPart(Bool IfAllowUserPartSelection);

        [DllImport("n64dll.dll", EntryPoint = "NSetAccuNest", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetAccuNest(Bool ifAccurateNesting);

        [DllImport("n64dll.dll", EntryPoint = "NSetIfPrefIsleFill", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetIfPrefIsleFill(Bool ifPreferMatIsleFill);

        [DllImport("n64dll.dll", EntryPoint = "NSetComnFlameRemoveLeadins", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetComnFlameRemoveLeadins(Bool ifIgnoreLeadEntities);

        [DllImport("n64dll.dll", EntryPoint = "NSetParamsEnableCutterPathGeneration", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetParamsEnableCutterPathGeneration(Bool ifGenerateCutterPath);

        [DllImport("n64dll.dll", EntryPoint = "NSetParamsSetCPGBladeWidth", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetParamsSetCPGBladeWidth(double bladeWidth);

        /// <summary>
        /// The two out doubles cross as pointers that the native side writes through. Check the
        /// returned int before using unTwistX and unTwistY.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NGetUnTwistPtsFromTwistPts", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NGetUnTwistPtsFromTwistPts(double twistX, double twistY, out double unTwistX, out double unTwistY);

        /// <summary>
        /// Matches NAddSheetInfo argument for argument, except that collar is a double[]. It
        /// crosses as a bare pointer with no length, so the array must hold as many values as the
        /// native side reads.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NAddSheetInfo2", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NAddSheetInfo2(string SheetName, int Quantity, NestType TypeOfNesting, Bool IfRectangular, double Length, double Width, Bool IfLocalAreaNest, double LocalXMin, double LocalYMin, double LocalXMax, double LocalYMax, NestingCorner StartingCorner, NestingDirection NestDirection, GrainDirection GrainDirection, Bool IfUniformCollar, double[] collar, Bool IfHolesOverlap, int LeadInOutType);

        /// <summary>
        /// Takes a file path marshaled as an ANSI string.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetLicenseFilePath", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetLicenseFilePath(string licenseFilePath);

        [DllImport("n64dll.dll", EntryPoint = "NSetPartAvoidNestingInHoles", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetPartAvoidNestingInHoles(string PartName, Bool ifAvoidPartHoleNesting);

        /// <summary>
        /// Passes a single int count with no managed-side check against the number of parts
        /// actually added.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetTotalPartListSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetTotalPartListSize(int totalPartListSize);

        /// <summary>
        /// Attaches a double cost to a sheet by name.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NAddSheetCost", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NAddSheetCost(string SheetName, double SheetCost);

        /// <summary>
        /// Pairs a Bool switch with its double value. The value is forwarded even when the switch
        /// is off.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetAllowTolerance", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetAllowTolerance(Bool IfToleranceOn, double ToleranceValue);

        /// <summary>
        /// Uses the same NestingDirection enum that NAddSheetInfo takes, marshaled as its integer
        /// value.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetLastSheetNestDirn", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetLastSheetNestDirn(NestingDirection NestDirn);

        [DllImport("n64dll.dll", EntryPoint = "NSetIfTubeNesting", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetIfTubeNesting(Bool ifTubeNesting);

        /// <summary>
        /// NSetOffsetCornerType takes an enum and NSetDisableCornerCorrectionInOffset a Bool. Both
        /// are global setters.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetOffsetCornerType", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetOffsetCornerType(OffsetCornerType CornerType);

        [DllImport("n64dll.dll", EntryPoint = "NSetDisableCornerCorrectionInOffset", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetDisableCornerCorrectionInOffset(Bool IfDisableCornerCorrection);

        [DllImport("n64dll.dll", EntryPoint = "NCheckDongleStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NCheckDongleStatus();

        [DllImport("n64dll.dll", EntryPoint = "NDisableLicenseFileDialog", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NDisableLicenseFileDialog(Bool ifDisableLicenseFileDialog);

        [DllImport("n64dll.dll", EntryPoint = "NSetDLLEnableKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetDLLEnableKey(string keyString);

        /// <summary>
        /// Takes an int switch followed by the X spacing and then the Y spacing. The two doubles
        /// bind by position.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetPartToPartXYSpacing", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetPartToPartXYSpacing(int ifXYSpacing, double PartSpacingInXDirection, double PartSpacingInYDirection);

        /// <summary>
        /// Takes two plain ints, Type and Id, with no enum to constrain them.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NSetDLLType", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetDLLType(int Type, int Id);

        /// <summary>
        /// Separate export from NSetStopNesting, although both take a single Bool.
        /// </summary>
        [DllImport("n64dll.dll", EntryPoint = "NStopNesting", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NStopNesting(Bool StopFlag);

    }
}
