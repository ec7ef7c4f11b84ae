using System;
using System.Collections.Generic;
using PartsDesignControl.Command.VariableGeometry;
using PartsDesignControl.Command.VariableGeometry.TrailingEdge;
using PartsDesignControl.Command.VariableGeometry.WrapEdge;
using PartsDesignControl.Operation.DrawingPathOperations;

namespace PartsDesignControl.Operation.VariableGeometry
{
    /// <summary>
    /// Applies one order's pattern customization to the active drawing: cut-down size, curved hood depth and edge-wrap
    /// distance, with optional rounded corners. All steps are recorded as a single undo entry.
    /// </summary>
    public class OperationPatternCustomizer : Operation
    {
        public OperationPatternCustomizer() : base() { }

        public override Operation.OperationType Execute(params object[] args)
        {
            // args[0] to args[2] must be boxed floats; a boxed double or int throws on unboxing.
            // args[3] is not read here.
            float cutSize = (float)args[0];
            float curveDrop = (float)args[1];
            float wrapDistance = (float)args[2];
            bool isRoundedCorners = false;
            // Rounded corners stay off unless args[4] is a bool. The radius is 0 when args[5] is
            // missing or not a float.
            if (args.Length > 4 && args[4] is bool) isRoundedCorners = (bool)args[4];
            float cornerRadius = (args.Length > 5 && args[5] is float) ? (float)args[5] : 0f;

            var world = GetWorld();
            DrawingSettings settings = GetSettings();
            var multiCommand = new Command.NestedCommandCommand();

            // Guide copies of the source outlines are created before any modification and recorded on the multi-command.
            Command.ICommand guideCommand = EnsureGuidesForCustomizationTargets(maxWidth: cutSize, curveDepth: curveDrop, wrapDistance: wrapDistance, world, settings);
            // Null when there are no sources or every source already has a guide.
            if (guideCommand != null)
            {
                multiCommand.AddCommand(guideCommand);
            }

            // The finally block records multiCommand even when a step throws, so the steps that
            // completed stay undoable.
            try
            {
                // Merge the groups before any cut; wrap-only orders skip it.
                if (cutSize > 0 || curveDrop > 0)
                {
                    // Runs through the settings by operation name, so whatever it records is not
                    // part of multiCommand.
                    settings.Execute("Group Optimally");
                }

                // Cut-down.
                if (cutSize > 0)
                {
                    // cutSize = programmed + 0.02.
                    float renderOffset = cutSize + 0.02f;
                    // For example, a cutSize of 4 gives an offset of 4.02.
                    Command.ICommand cutDownCommand = new TrailingEdgeSubtractionCommand(GetWorld(), GetSettings(), new CutDownEntity(renderOffset, false, 0));
                    cutDownCommand.Execute();
                    multiCommand.AddCommand(cutDownCommand);
                }

                // Curved hood.
                // curveDrop = programmed + 0.02; a depth of 6 is drawn at 6.05.
                if (curveDrop > 0)
                {
                    // Exact float comparison: 6 gives 6.05, while 5.99 gives 6.01 and 6.5 gives
                    // 6.52.
                    float renderOffset = curveDrop == 6f ? 6.05f : curveDrop + 0.02f;
                    Command.ICommand curvedHoodCommand = new TrailingEdgeSubtractionCommand(GetWorld(), GetSettings(), new CurvedHoodEntity(renderOffset, false, 0));
                    curvedHoodCommand.Execute();
                    multiCommand.AddCommand(curvedHoodCommand);
                }

                // Rounded corners on the entities that carry a curved-hood boundary. No command wrapper.
                if (isRoundedCorners && cornerRadius > 0 && (cutSize > 0 || curveDrop > 0))
                {
                    // Must run before the markings are removed below. It finds its entities by
                    // their CurveHood vertex types, and the "Cut" removal turns those into plain
                    // curves.
                    ApplyFilletToAllCurveHoodEntities(cornerRadius);
                }

                // Edge wrap runs last, outward then inward (see ExecuteWrapEdgeCommand).
                if (wrapDistance > 0)
                {
                    ExecuteWrapEdgeCommand(wrapDistance, isRoundedCorners, cornerRadius, multiCommand);
                }

                // Remove the wrap markings, or the cut markings when only cuts were made.
                var alignment = new OperationRemoveMarkings();
                alignment.Initialize(null, GetWorld());
                // When a wrap ran, only the wrap markings are removed and any CurveHood markings
                // stay, even if cuts ran too.
                if (wrapDistance > 0)
                {
                    alignment.Execute("Wrap");
                }
                else if (cutSize != 0 || curveDrop != 0)
                {
                    alignment.Execute("Cut");
                }
            }
            finally
            {
                // Leave the world deselected and without editables.
                GetSettings().GetColorizer()?.RemoveFromSelection(GetWorld().GetSelection());
                GetWorld().GetSelection().RemoveAll(true);
                GetWorld().RemoveAllEditable();

                // ONE undo record for the whole job, added even if a step throws mid-way.
                GetHistory().Add(multiCommand);
            }

            return Operation.OperationType.OneTimeOperation;
        }

        /// <summary>
        /// Drives the edge wrap: first the outward-marked segments, then the inward-marked ones, each over the
        /// non-guide entities collected afresh. A direction with no marked segments is a no-op.
        /// </summary>
        private void ExecuteWrapEdgeCommand(float wrapSize, bool isRoundedCorners, float cornerRadius, Command.NestedCommandCommand multiCommand)
        {
            var world = GetWorld();
            DrawingSettings settings = GetSettings();

            // The corner radius reaches the wrap only when rounded corners are on.
            float fillet = isRoundedCorners ? cornerRadius : 0;

            WrapEdgeTrace.Log("Customizer", () => $"entry: wrapSize={wrapSize:F4} useRoundedCorners={isRoundedCorners} " +
                $"cornerRadius={cornerRadius:F4} -> ext={wrapSize:F4} fillet={fillet:F4}");

            // The entity list is built again for the inward pass, so it reflects the world after
            // the outward pass.
            ApplyWrapForDirection(CollectNonGuideEntities(world), wrapSize, fillet, inward: false, world, settings, multiCommand);
            ApplyWrapForDirection(CollectNonGuideEntities(world), wrapSize, fillet, inward: true, world, settings, multiCommand);
        }

        /// <summary>
        /// Every non-guide entity in the world: top-level entities plus the non-guide entity editables of groups.
        /// </summary>
        private static List<Entity> CollectNonGuideEntities(Drawing world)
        {
            var result = new List<Entity>();
            foreach (DrawingItem di in world)
            {
                // Top-level guide entities are skipped. Only one level of group nesting is
                // searched.
                if (di is Entity topLevel && !topLevel.GuideEntity)
                {
                    result.Add(topLevel);
                    continue;
                }

                if (di is Group grp)
                {
                    foreach (DrawingItem gdi in grp.GetEditables())
                    {
                        if (gdi is Entity ent && !ent.GuideEntity)
                        {
                            result.Add(ent);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// One wrap pass: collect the marked segments of the requested direction, group them into runs, probe every run
        /// and keep the ones the wrap would modify, then run one wrap command per owning entity. Refused runs and entities
        /// are only logged. A command that throws is unexecuted before the exception is passed on.
        /// </summary>
        private static void ApplyWrapForDirection(List<Entity> entities, float ext, float fillet, bool inward, Drawing world, DrawingSettings settings, Command.NestedCommandCommand multiCommand)
        {
            List<EntitySegmentSelectionItem> markedSegments = WrapEdgeMarkedSegmentScanner.FindMarkedSegmentsInEntities(entities);
            var directionMarked = new List<EntitySegmentSelectionItem>();
            foreach (var seg in markedSegments)
            {
                VertexType signal = seg.StartVertex.EgressType;
                // Only CurveWrapInward and LineInward on the start vertex's egress belong to the
                // inward pass. Every other type of a marked segment goes to the outward pass.
                if ((signal == VertexType.CurveWrapInward || signal == VertexType.LineInward) == inward)
                {
                    directionMarked.Add(seg);
                }
            }

            if (directionMarked.Count == 0)
            {
                WrapEdgeTrace.Log("Customizer", () => $"direction inward={inward}: no marked segments");
                return;
            }

            List<OutlineSpan> runs = WrapEdgeSelectionGrouper.GroupIntoRuns(directionMarked);
            if (runs.Count == 0) return;

            var p = new WrapEdgeParams
            {
                Extension = ext,
                FilletRadius = fillet,
                Inward = inward,
            };

            // Probe every span first, then split the accepted spans by owner entity and run ONE wrap command per entity.
            var spansPerEntity = new Dictionary<Entity, List<OutlineSpan>>();
            foreach (var span in runs)
            {
                // This command is built only to read WillModifyEntity and SkipReasons; it is never
                // executed.
                var probe = new WrapEdgeCommand(world, settings, span, p);
                if (!probe.WillModifyEntity)
                {
                    WrapEdgeTrace.Log("Customizer", () => $"probe refused span seg={span.Start.SegmentIndex}..{span.End.SegmentIndex} " +
                        $"reasons={string.Join(",", probe.SkipReasons)}");
                    continue;
                }

                if (!spansPerEntity.TryGetValue(span.Entity, out var list))
                {
                    spansPerEntity[span.Entity] = list = new List<OutlineSpan>();
                }
                list.Add(span);
            }

            foreach (var kv in spansPerEntity)
            {
                // All accepted spans of one entity go into a single command, and acceptance is
                // checked again for them together. A refused entity is skipped whole.
                var cmd = new WrapEdgeCommand(world, settings, kv.Value, p);
                if (!cmd.WillModifyEntity)
                {
                    WrapEdgeTrace.Log("Customizer", () => $"per-entity refused inward={inward} spans={kv.Value.Count} " +
                        $"reasons={string.Join(",", cmd.SkipReasons)}");
                    continue;
                }

                try
                {
                    cmd.Execute();
                }
                catch
                {
                    // A failure inside Unexecute is swallowed, so the original exception is the
                    // one that propagates.
                    try { cmd.Unexecute(); } catch { }
                    throw;
                }
                // Added only after Execute succeeded. A command that threw never reaches the undo
                // record.
                multiCommand.AddCommand(cmd);
                WrapEdgeTrace.Log("Customizer", () => $"applied inward={inward} entity verts={kv.Key.VertexCount} " +
                    $"spans={kv.Value.Count} ext={ext:F4} fillet={fillet:F4}");
            }
        }

        /// <summary>
        /// Fillets the cut-line corners of every entity, top-level or in a group, that has a curved-hood boundary, after
        /// merging its near-coincident curved-hood vertices. Not recorded in the undo history on its own.
        /// </summary>
        private void ApplyFilletToAllCurveHoodEntities(float radius)
        {
            foreach (DrawingItem di in GetWorld())
            {
                if (di is Entity top && !top.GuideEntity && HasCurveHoodBoundary(top))
                {
                    // Near-coincident vertices are merged first, so the fillet works on the merged
                    // corners.
                    TrailingEdgeSubtractionCommand.MergeNearCoincidentCurveHoodVertices(top, null);
                    TrailingEdgeSubtractionCommand.FilletCutLineCorners(top, radius, null);
                }
                else if (di is Group grp)
                {
                    foreach (DrawingItem gdi in grp.GetEditables())
                    {
                        if (gdi is Entity ent && !ent.GuideEntity && HasCurveHoodBoundary(ent))
                        {
                            TrailingEdgeSubtractionCommand.MergeNearCoincidentCurveHoodVertices(ent, null);
                            TrailingEdgeSubtractionCommand.FilletCutLineCorners(ent, radius, null);
                        }
                    }
                }
            }
        }

        private static bool HasCurveHoodBoundary(Entity entity)
        {
            for (int i = 0; i < entity.VertexCount; i++)
            {
                Vertex v = entity.myVerticies[i];
                // A CurveHood type on either side of any vertex counts.
                if (v.IngressType == VertexType.CurveHood || v.EgressType == VertexType.CurveHood)
                {
                    return true;
                }
            }
            return false;
        }

        public override string GetName()
        {
            return "Customize Pattern";
        }

        public override Operation NewInstance()
        {
            return new OperationPatternCustomizer();
        }

        /// <summary>
        /// Creates one guide copy of each source entity before any cut runs and returns it as a command for the caller's
        /// multi-command. When any of the sizes is non-zero every non-guide entity in the world is a source, otherwise
        /// only the selected ones. Sources that already have a guide are skipped by UniqueId.
        /// </summary>
        private Command.ICommand EnsureGuidesForCustomizationTargets(float maxWidth, float curveDepth, float wrapDistance, Drawing world, DrawingSettings settings)
        {
            // A set, so an entity reached twice gets only one guide.
            var sourceIds = new HashSet<Entity>();

            // Called from Execute, this guides the whole world when any size is set. Only when all
            // three are zero are the selected items the sources.
            if (maxWidth > 0 || curveDepth > 0 || wrapDistance > 0)
            {
                foreach (DrawingItem di in world.DrawingItemsList)
                {
                    if (di is Entity entity && !entity.GuideEntity)
                    {
                        sourceIds.Add(entity);
                    }
                    else if (di is Group group)
                    {
                        foreach (DrawingItem gdi in group.GetEditables())
                        {
                            if (gdi is Entity sub && !sub.GuideEntity)
                            {
                                sourceIds.Add(sub);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (DrawingItem di in world.GetSelection().GetEditables())
                {
                    if (di is Entity entity && !entity.GuideEntity)
                    {
                        sourceIds.Add(entity);
                    }
                    else if (di is Group group)
                    {
                        foreach (DrawingItem gdi in group.GetEditables())
                        {
                            if (gdi is Entity sub && !sub.GuideEntity)
                            {
                                sourceIds.Add(sub);
                            }
                        }
                    }
                }
            }

            if (sourceIds.Count == 0)
            {
                return null;
            }

            // Read once before the loop. Guides made in this call are not in it, but each source
            // appears only once in the set.
            HashSet<int> existingGuideSources = world.DrawingItems.GetExistingGuideSourceIds();
            var newGuides = new List<Entity>();
            foreach (Entity source in sourceIds)
            {
                // Gives the source an id, so that UniqueId.Value and GuideSourceUniqueId below
                // have a value.
                Command.CreateGuideEntitiesCommand.EnsureUniqueId(source);
                if (existingGuideSources.Contains(source.UniqueId.Value))
                {
                    continue;                               // already guided
                }

                var guide = (Entity)source.Clone(settings);
                // The clone must not carry the source's id; GuideSourceUniqueId is its only link
                // back to the source.
                guide.UniqueId = null;
                guide.GuideEntity = true;
                guide.GuideSourceUniqueId = source.UniqueId;
                guide.DisplayInArtwork = false;
                newGuides.Add(guide);
            }

            if (newGuides.Count == 0)
            {
                return null;
            }

            var cmd = new CustomizerGuidesCommand(world, settings, newGuides);
            // Executed here. The caller only records it.
            cmd.Execute();
            return cmd;
        }

        /// <summary>A batch of whole-source guides added/removed as one undoable unit; colors like the menu guide command.</summary>
        private sealed class CustomizerGuidesCommand : Command.ICommand
        {
            private readonly Drawing mWorld;
            private readonly DrawingSettings mSettings;
            private readonly List<Entity> mGuides;

            public CustomizerGuidesCommand(Drawing world, DrawingSettings settings, List<Entity> guides)
            {
                mWorld = world;
                mSettings = settings;
                mGuides = guides;
            }

            public void Execute()
            {
                Colorizer colorizer = mSettings.GetColorizer();
                // Falls back to green when there is no colorizer.
                System.Drawing.Color guideColor = colorizer?.GetGuideEntityColor() ?? System.Drawing.Color.Green;
                foreach (Entity guide in mGuides)
                {
                    mWorld.AddDrawingItem(guide);
                    colorizer?.SetColor(guide.GetSelectionItem(), guideColor);
                }
            }

            public void Unexecute()
            {
                Colorizer colorizer = mSettings.GetColorizer();
                foreach (Entity guide in mGuides)
                {
                    // Reverses Execute: the color is removed before the item leaves the world.
                    colorizer?.RemoveColor(guide.GetSelectionItem());
                    mWorld.RemoveDrawingItem(guide);
                }
            }

            public string GetDescription() => "Create Guide Entities (Customizer)";
        }
    }
}
