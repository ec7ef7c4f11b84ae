/*
 * Drives one native NestLib session for the nesting domain. Parts and clusters are registered with
 * geometry writers, handed over as a part list, nested on a worker thread, and each laid-out sheet
 * becomes NestedSheet placements in a NestingResult. The name-keyed dictionaries are shared
 * between the registration methods and the NestLib callbacks, which find geometry writers and
 * record nested names by the same strings. Counters reset by ExecuteAsync are advanced by the
 * callbacks and turned into progress, utilization and the unnested list once NNestOrder returns.
 * Check turns every non-normal NestLib status into an exception that carries the last fatal
 * message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Nestlib;
using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Enums;
using PartsDesignControl.Nesting.Domain.Interfaces;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;
using NestLibCorner = PartsDesignControl.Operation.Positioning.Nesting.Nestlib.NestingCorner;
using NestLibDirection = PartsDesignControl.Operation.Positioning.Nesting.Nestlib.NestingDirection;

namespace PartsDesignControl.Nesting.Infrastructure.NestLib
{
    /// <summary>
    /// The nesting engine over the native NestLib (n64dll). NestLib keeps one nesting session:
    /// Initialize opens it and sets the callbacks, the parameters, part list and sheet are handed
    /// over in turn, ExecuteAsync nests the order, and Reset closes the session again.
    /// While nesting, NestLib asks for each part's geometry through a callback (the geometry
    /// provider registered for the part writes it) and reports each sheet laid out, which is read
    /// back through the NInq* queries.
    /// </summary>
    public class NestLibEngine : INestingEngine
    {
        /// <summary>
        /// Registered parts keyed by PartName. Registering a second part under the same name
        /// replaces the first. Used after the run to map reported names back to PartId and to find
        /// unnested parts.
        /// </summary>
        private readonly Dictionary<string, PartQuantity> mParts = new Dictionary<string, PartQuantity>();
        /// <summary>
        /// Geometry writers for single parts, keyed by the same PartName that NestLib passes back
        /// to OnPartGeometry.
        /// </summary>
        private readonly Dictionary<string, Action> mGeometryProviders = new Dictionary<string, Action>();
        /// <summary>
        /// Geometry writers for clusters, keyed by cluster name and looked up by OnClusterGeometry.
        /// </summary>
        private readonly Dictionary<string, Action> mClusterGeometryProviders = new Dictionary<string, Action>();
        /// <summary>
        /// Members of the clusters last handed over. They are kept out of the single-part list and
        /// are never reported as unnested, because they travel with their cluster.
        /// </summary>
        private readonly HashSet<PartQuantity> mClusterMembers = new HashSet<PartQuantity>();
        /// <summary>
        /// Every part or cluster name that appeared on a laid-out sheet during the current run.
        /// </summary>
        private readonly HashSet<string> mNestedNames = new HashSet<string>();

        // NestLib keeps the callbacks: the delegates must live as long as the session.
        private FPtrErrorHandlerCB mErrorHandler;
        private FPtrProgressFunctionCB mProgressHandler;
        private FPtrNewPartGeomHandleCB mPartGeometryHandler;
        private FPtrClusterLeadGeomHandleCB mClusterGeometryHandler;
        private FPtrNestedSheetResultCB mSheetResultHandler;

        /// <summary>
        /// Stays user-defined until ConfigureCluster overrides it. It is read when each cluster is
        /// started in AddPartsAndClustersToNestLib.
        /// </summary>
        private ClusterType mClusterType = ClusterType.NCLUSTER_USER_DEFINED;
        private bool mIsInitialized;
        private bool mOptimizerOpen;
        /// <summary>
        /// Units expected to be placed: the sum of single-part quantities plus one per cluster.
        /// Serves as the denominator of the progress percentage.
        /// </summary>
        private int mUnitsToNest;
        private int mUnitsNested;
        private int mTrialsRun;
        /// <summary>
        /// Net sheet area and placed part area, summed over sheets and weighted by each sheet's
        /// multiplicity. Their ratio gives the utilization.
        /// </summary>
        private double mSheetArea;
        private double mPartArea;
        /// <summary>
        /// Last fatal NestLib message or geometry-writer exception message. Check appends it to the
        /// exception text.
        /// </summary>
        private string mLastError;
        private NestingResult mResult;
        /// <summary>
        /// Receiver of progress for the current run, set by ExecuteAsync.
        /// </summary>
        private IProgress<NestingProgress> mProgress;

        public bool IsInitialized => mIsInitialized;

        public event EventHandler<PartNestedEventArgs> PartNested;
        public event EventHandler<NestingProgressEventArgs> ProgressChanged;
        public event EventHandler<NestingErrorEventArgs> Error;

        /// <summary>
        /// Opens the NestLib session with its temporary files in <paramref name="workingDirectory"/>.
        /// </summary>
        public void Initialize(string workingDirectory)
        {
            // The delegates are stored in fields before being passed in, so the garbage collector
            // does not collect them while NestLib still holds them.
            mErrorHandler = OnError;
            mProgressHandler = OnProgress;
            mPartGeometryHandler = OnPartGeometry;
            mClusterGeometryHandler = OnClusterGeometry;
            mSheetResultHandler = OnSheetNested;

            Check(NestCore.NOpenNestLib(workingDirectory, Bool.TRUE, mErrorHandler), "open");
            // Set as soon as the session is open, so that if a later callback step throws, Reset
            // and Stop still see an open session and Reset closes it.
            mIsInitialized = true;
            // Callbacks may only be set between NStartSettingCallBacks and NEndSettingCallBacks.
            Check(NestCore.NStartSettingCallBacks(), "start setting callbacks");
            Check(NestCore.NSetProgressFunctionCB(mProgressHandler), "set the progress callback");
            Check(NestCore.NSetNewPartGeomHandleCB(mPartGeometryHandler), "set the part geometry callback");
            Check(NestCore.NSetClusterLeadGeomHandleCB(mClusterGeometryHandler), "set the cluster geometry callback");
            Check(NestCore.NSetNestedSheetResultCB(mSheetResultHandler), "set the sheet result callback");
            Check(NestCore.NEndSettingCallBacks(), "end setting callbacks");
        }

        public void SetParameters(NestingConfiguration config)
        {
            SetParameters(config, null);
        }

        /// <summary>
        /// Sets the parameters of <paramref name="config"/>; <paramref name="setMore"/> may set
        /// further NestLib parameters while they are open for setting.
        /// </summary>
        public void SetParameters(NestingConfiguration config, Action setMore)
        {
            // NestLib accepts parameter calls only between NStartSetParams and NEndSetParam.
            // setMore runs inside that window for this reason.
            Check(NestCore.NStartSetParams(), "start setting parameters");
            Check(NestCore.NSetClearance(config.PartSpacing), "set the part spacing");
            setMore?.Invoke();
            Check(NestCore.NEndSetParam(), "end setting parameters");
        }

        /// <summary>
        /// Remembers a part and how to write its geometry; AddPartsAndClustersToNestLib hands it over.
        /// </summary>
        public void RegisterPart(PartQuantity part, Action geometryProvider)
        {
            // Both dictionaries use PartName as the key, because NestLib identifies parts only by
            // name in its callbacks.
            mParts[part.PartName] = part;
            mGeometryProviders[part.PartName] = geometryProvider;
        }

        public void RegisterParts(IEnumerable<PartQuantity> parts, Dictionary<Guid, Action> geometryProviders)
        {
            var list = new List<PartQuantity>();
            foreach (var part in parts)
            {
                // The provider is looked up by PartId. A part without an entry makes the
                // Dictionary indexer throw KeyNotFoundException before anything reaches NestLib.
                RegisterPart(part, geometryProviders[part.PartId]);
                list.Add(part);
            }

            // Hands over the list with no clusters, which also empties the remembered cluster
            // members.
            AddPartsAndClustersToNestLib(list, null);
        }

        public void RegisterClusterGeometryProvider(string clusterName, Action geometryProvider)
        {
            mClusterGeometryProviders[clusterName] = geometryProvider;
        }

        public void ConfigureCluster(ClusterConfiguration clusterConfig)
        {
            // Converted through int, so each NestingClusterType value must have the same number as
            // the matching NestLib ClusterType.
            mClusterType = (ClusterType)(int)clusterConfig.ClusterType;
        }

        /// <summary>
        /// Hands NestLib the part list: each single part, and each cluster with its members at
        /// their places in the group. The members of a cluster are nested with it, not alone.
        /// </summary>
        public void AddPartsAndClustersToNestLib(List<PartQuantity> parts, List<GroupCluster> clusters)
        {
            // Members are collected first so that the part loop below can skip any of them that
            // also appear in parts.
            mClusterMembers.Clear();
            if (clusters != null)
            {
                foreach (var cluster in clusters)
                {
                    mClusterMembers.UnionWith(cluster.Parts);
                }
            }

            // Example: single parts with quantities 2 and 3 plus one cluster give mUnitsToNest =
            // 6.
            mUnitsToNest = 0;
            Check(NestCore.NStartNewPartList(), "start the part list");
            foreach (var part in parts)
            {
                if (mClusterMembers.Contains(part))
                {
                    continue;
                }

                RectangleF box = part.Entity.GetBoundingRectangle();
                // Minimum and maximum quantity are both Quantity, and the size comes from the
                // entity's bounding rectangle. FitType is converted through int, so the domain
                // enum values must match NestLib's.
                Check(NestCore.NAddPartInfo(part.PartName, part.Quantity, part.Quantity, part.IsRectangular ? Bool.TRUE : Bool.FALSE,
                    box.Width, box.Height, 0.0, GrainDirection.GRAIN_NO_DIRN, 1, (FitType)(int)part.FitType,
                    CommonToolType.COMMONTOOL_DEFAULT, MirrorType.NO_MIRROR), $"add part {part.PartName}");
                mUnitsToNest += part.Quantity;
            }

            if (clusters != null)
            {
                foreach (var cluster in clusters)
                {
                    // Member offsets are taken relative to the group's bounding box. For example,
                    // a group box at (10, 5) and a member box at (12, 8) give an element offset of
                    // (2, 3).
                    RectangleF groupBox = cluster.Group.GetBoundingRectangle();
                    // Elements may only be added between NStartCluster and NEndCluster.
                    // NAddClusterInfo then enters the finished cluster into the part list.
                    Check(ClustApi.NStartCluster(cluster.ClusterName, mClusterType, Bool.FALSE, Bool.FALSE, Bool.FALSE), $"start cluster {cluster.ClusterName}");
                    foreach (var member in cluster.Parts)
                    {
                        RectangleF box = member.Entity.GetBoundingRectangle();
                        Check(ClustApi.NAddClusterElement(member.PartName, (int)ClusterElementType.NCLUSTER_PART_ELEMENT, box.X - groupBox.X, box.Y - groupBox.Y, 0.0),
                            $"add {member.PartName} to cluster {cluster.ClusterName}");
                    }

                    Check(ClustApi.NEndCluster(), $"end cluster {cluster.ClusterName}");
                    Check(ClustApi.NAddClusterInfo(cluster.ClusterName, 0.0, GrainDirection.GRAIN_NO_DIRN, 1, FitType.QUICKEST_FFIT, Bool.FALSE), $"add cluster {cluster.ClusterName}");
                    // A cluster counts as one unit for progress, however many members it has.
                    mUnitsToNest++;
                }
            }

            // The list must be closed before the sheet is added and the order is nested.
            Check(NestCore.NEndNewPartList(), "end the part list");
        }

        /// <summary>
        /// Hands NestLib the sheet: one rectangular sheet, nested from its lower left corner along X,
        /// with the sheet's margin as its collar. One sheet, since the layout is applied to one drawing.
        /// </summary>
        public void ConfigureSheet(SheetDefinition sheet)
        {
            // A single sheet, with quantity 1, is given with its length and width. The margin is
            // passed as the collar.
            Check(NestCore.NAddSheetInfo(sheet.SheetName, 1, NestType.FRESH_NEST, Bool.TRUE, sheet.Length, sheet.Width,
                Bool.FALSE, 0.0, 0.0, 0.0, 0.0, NestLibCorner.CORNER_LOWER_LEFT,
                NestLibDirection.X_DIRN, GrainDirection.GRAIN_NO_DIRN,
                Bool.TRUE, sheet.Margin, Bool.FALSE, 0), $"add sheet {sheet.SheetName}");
        }

        /// <summary>
        /// Lets NestLib try up to <paramref name="maxTrials"/> layouts within <paramref name="maxTimeSeconds"/>
        /// and keep the best; a trial must improve the best utilization by <paramref name="minImprovement"/>.
        /// </summary>
        public void EnableOptimizer(int maxTrials, int maxTimeSeconds, double minImprovement)
        {
            // The flag is set only after the open succeeds, so CloseOptimizer closes only what was
            // actually opened.
            Check(OptimApi.NOpenOptimizer(), "open the optimizer");
            mOptimizerOpen = true;
            // The casts to short wrap in an unchecked context. For example, 40000 becomes -25536.
            Check(OptimApi.NSetMaxTrials((short)maxTrials), "set the optimizer's trials");
            Check(OptimApi.NSetMaxTimeLimit((short)maxTimeSeconds), "set the optimizer's time limit");
            Check(OptimApi.NSetMinImprovementUtil(minImprovement), "set the optimizer's improvement");
        }

        /// <summary>
        /// Closes the optimizer if EnableOptimizer opened it.
        /// </summary>
        public void CloseOptimizer()
        {
            if (mOptimizerOpen)
            {
                // The flag is cleared before the close call, so a close that throws is not
                // attempted again.
                mOptimizerOpen = false;
                Check(OptimApi.NCloseOptimizer(), "close the optimizer");
            }
        }

        public void EnableNextGen(bool enableMultiPart, int maxTimeSeconds)
        {
            // Every setting goes through Check, so a refused setting throws and stops the
            // remaining calls.
            Check(NextGenApi.NSetEnableNextGenAlgorithmSettings(Bool.TRUE), "enable the next generation nesting");
            Check(NextGenApi.NSetEnableMultiPartNextGenNesting(enableMultiPart ? Bool.TRUE : Bool.FALSE), "set multi-part nesting");
            Check(NextGenApi.NSetNextGenMultiPartMaxTimeLimit(maxTimeSeconds), "set the multi-part time limit");
        }

        /// <summary>
        /// Nests the order on a worker thread; cancelling stops NestLib.
        /// </summary>
        public Task<NestingResult> ExecuteAsync(IProgress<NestingProgress> progress, CancellationToken cancellationToken)
        {
            // Per-run state is reset on the calling thread before the worker starts, so callbacks
            // from this run count from zero.
            mProgress = progress;
            mResult = new NestingResult();
            mNestedNames.Clear();
            mUnitsNested = 0;
            mTrialsRun = 0;
            mSheetArea = 0;
            mPartArea = 0;
            mLastError = null;

            // Passing the token to Task.Run means an already cancelled token leaves the task
            // cancelled without starting the order.
            return Task.Run(() =>
            {
                int status;
                // While NNestOrder blocks, cancelling calls Stop to ask NestLib to halt. Disposing
                // the registration afterwards keeps a later cancel from reaching NestLib.
                using (cancellationToken.Register(Stop))
                {
                    Check(NestCore.NStartNestOrder(), "start the nest order");
                    status = NestCore.NNestOrder();
                }

                // Cancellation is checked before the status, so a stopped run ends as a cancelled
                // task rather than as a NestLib error.
                cancellationToken.ThrowIfCancellationRequested();
                Check(status, "nest the order");

                // A registered part that never appeared on a sheet and is not a cluster member is
                // reported as unnested.
                foreach (var part in mParts.Values)
                {
                    if (!mNestedNames.Contains(part.PartName) && !mClusterMembers.Contains(part))
                    {
                        mResult.UnnestedParts.Add(part);
                    }
                }

                // Example: part area 30 on net sheet area 120 gives 25 percent. With no sheet area
                // the result is 0, avoiding a division by zero.
                mResult.Utilization = mSheetArea > 0 ? 100.0 * mPartArea / mSheetArea : 0;
                // Reports at least one trial even when the optimizer ended no trial.
                mResult.TrialsRun = Math.Max(1, mTrialsRun);
                return mResult;
            }, cancellationToken);
        }

        public void Stop()
        {
            // Only calls into NestLib while a session is open.
            if (mIsInitialized)
            {
                NestCore.NStopNesting(Bool.TRUE);
            }
        }

        /// <summary>
        /// Closes the NestLib session and forgets the parts: the next run starts afresh.
        /// </summary>
        public void Reset()
        {
            if (mIsInitialized)
            {
                // The flags are cleared with the session, so Stop and CloseOptimizer do nothing
                // until Initialize runs again.
                mIsInitialized = false;
                mOptimizerOpen = false;
                NestCore.NCloseNestLib();
            }

            // Registrations are cleared even when no session was open. Run results stay until the
            // next ExecuteAsync.
            mParts.Clear();
            mClusterMembers.Clear();
            mGeometryProviders.Clear();
            mClusterGeometryProviders.Clear();
        }

        public void Dispose()
        {
            Reset();
        }

        private void Check(int status, string step)
        {
            // Every status other than NERR_NORMAL is treated as failure, and the step text says
            // which call failed.
            if (status != (int)NestingErrorType.NERR_NORMAL)
            {
                throw new InvalidOperationException($"NestLib could not {step}: error {status}" + (mLastError != null ? $" ({mLastError})" : ""));
            }
        }

        private int OnError(NestingErrorType identifier, NestErrorMessageType type, WhomToInform whomToInform, string errorMessage)
        {
            // Only fatal and internal errors are remembered for Check, but every message raises
            // Error, with IsFatal telling the two kinds apart.
            bool fatal = type == NestErrorMessageType.NERR_TYPE_FATAL_ERROR || type == NestErrorMessageType.NERR_TYPE_INTERNAL_ERROR;
            if (fatal)
            {
                mLastError = errorMessage;
            }

            Error?.Invoke(this, new NestingErrorEventArgs { Code = (int)identifier, Message = errorMessage, IsFatal = fatal });
            // Returns 0 to NestLib for every message.
            return 0;
        }

        /// <summary>
        /// NestLib's progress: a part placed (named in <paramref name="typeOfProgress"/>) or a trial of the optimizer ended.
        /// </summary>
        private int OnProgress(ProgressCallBack progress, string typeOfProgress)
        {
            // Each ended optimizer trial adds one to the count that becomes TrialsRun.
            if (progress == ProgressCallBack.PROGRESS_OPT_ENDTRIAL)
            {
                mTrialsRun++;
            }
            else if (progress == ProgressCallBack.PROGRESS_PART_NESTED)
            {
                mUnitsNested++;
                PartNested?.Invoke(this, new PartNestedEventArgs { PartName = typeOfProgress });
                // Progress runs from 25 to 95 percent using integer arithmetic. With 3 of 4 units
                // placed: 25 + 210 / 4 = 77. Min keeps extra placements from pushing it past 95.
                Report(new NestingProgress
                {
                    Stage = NestingStage.Nesting,
                    PercentComplete = 25 + 70 * Math.Min(mUnitsNested, mUnitsToNest) / Math.Max(1, mUnitsToNest),
                    Message = $"Nested part {typeOfProgress}"
                });
            }

            return 0;
        }

        private void Report(NestingProgress progress)
        {
            // The same snapshot goes both to the IProgress given to ExecuteAsync and to
            // ProgressChanged handlers.
            mProgress?.Report(progress);
            ProgressChanged?.Invoke(this, new NestingProgressEventArgs { Progress = progress });
        }

        private int OnPartGeometry(string partName, FPtrErrorHandlerCB cb)
        {
            // NestLib asks by part name. The registered writer must emit the geometry through
            // GeomUtil during this call.
            return WriteGeometry(mGeometryProviders, partName);
        }

        private int OnClusterGeometry(string clusterName, FPtrErrorHandlerCB cb)
        {
            return WriteGeometry(mClusterGeometryProviders, clusterName);
        }

        private int WriteGeometry(Dictionary<string, Action> providers, string name)
        {
            // A name with no registered writer is reported back to NestLib as a part not in the
            // part list.
            if (!providers.TryGetValue(name, out Action provider))
            {
                return (int)NestingErrorType.NERR_PART_NOT_IN_PARTLIST;
            }

            try
            {
                provider();
                return (int)NestingErrorType.NERR_NORMAL;
            }
            catch (Exception ex)
            {
                // An exception must not unwind through NestLib: it is told the geometry failed.
                mLastError = ex.Message;
                return (int)NestingErrorType.NERR_PART_CANT_GET_DWG;
            }
        }

        /// <summary>
        /// NestLib laid out a sheet: reads the sheet and each nested instance of each part type.
        /// </summary>
        private int OnSheetNested(int multipleSheets)
        {
            // Buffer for the sheet name that NestLib writes into.
            var name = new StringBuilder(256);
            int instance = 0, totalParts = 0;
            Bool rectangular = Bool.TRUE;
            double length = 0, width = 0, collar = 0, netArea = 0, partArea = 0, cutArea = 0, nestedLength = 0, nestedWidth = 0;
            int status = Inquire.NInqNestedSheet(name, ref instance, ref rectangular, ref length, ref width, ref collar,
                ref netArea, ref totalParts, ref partArea, ref cutArea, ref nestedLength, ref nestedWidth);
            if (status != (int)NestingErrorType.NERR_NORMAL)
            {
                // A failed sheet query is passed back to NestLib unchanged, and no sheet is
                // recorded.
                return status;
            }

            var sheet = new NestedSheet { SheetName = name.ToString(), PartsNested = totalParts };
            // Sheet and part areas are counted multipleSheets times.
            mSheetArea += netArea * multipleSheets;
            mPartArea += partArea * multipleSheets;

            var partName = new StringBuilder(256);
            int instances = 0;
            // Part types are numbered from 1. The loop ends at the first type number the query
            // does not answer normally.
            for (int type = 1; Inquire.NInqNestedPartType(type, partName, ref instances) == (int)NestingErrorType.NERR_NORMAL; type++)
            {
                string nestedName = partName.ToString();
                mNestedNames.Add(nestedName);
                // A reported name that is not a registered part, such as a cluster's name, leaves
                // part null, and the placement gets Guid.Empty.
                mParts.TryGetValue(nestedName, out PartQuantity part);
                // Instances within a type are also numbered from 1.
                for (int i = 1; i <= instances; i++)
                {
                    double x = 0, y = 0, xMatrix = 0, yMatrix = 0, partLength = 0, partHeight = 0, angle = 0;
                    int mirror = 0, id = 0;
                    status = Inquire.NInqNestedInstance(type, i, ref x, ref y, ref xMatrix, ref yMatrix, ref partLength, ref partHeight,
                        ref angle, ref mirror, ref id);
                    if (status != (int)NestingErrorType.NERR_NORMAL)
                    {
                        return status;
                    }

                    sheet.Placements.Add(new NestedPartPlacement
                    {
                        PartId = part?.PartId ?? Guid.Empty,
                        PartName = nestedName,
                        X = x,
                        Y = y,
                        XMatrix = xMatrix,
                        YMatrix = yMatrix,
                        Angle = angle,
                        IsMirrored = mirror != 0
                    });
                }
            }

            // The sheet is added only after all its instances were read successfully.
            mResult.NestedSheets.Add(sheet);
            return (int)NestingErrorType.NERR_NORMAL;
        }
    }
}
