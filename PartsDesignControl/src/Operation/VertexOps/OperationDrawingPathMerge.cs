/*
 * Lets the user combine two closed shapes by a boolean operation chosen on a modal control form.
 * The two entities come either from the current selection (SetEntityValues, reached through the
 * "SetEntities" option) or from one preselected entity plus one picked with the mouse (MouseDown).
 * GeneratePaths then removes the originals from the drawing under one nested history command. Each
 * form option (union, intersection, either subtraction) replaces the preview wrappers kept in
 * mPathsInDrawing with freshly computed results. "Keep" converts the previews back into entities
 * inside that same nested command, while "Cancel" undoes it.
 */
using PartsDesignControl.Command;
using PartsDesignControl.DrawingPathLib.Boolean;
using PartsDesignControl.Operation.DrawingPathOperations;
using System;
using System.Collections;
using Forms = System.Windows.Forms;

namespace PartsDesignControl.Operation.VertexOps
{
    public class OperationDrawingPathMerge : Operation
    {
        /// <summary>
        /// One history entry covering the deletion of the originals and, after Keep, the addition
        /// of the results, so a single Undo reverts the whole merge.
        /// </summary>
        private NestedCommandCommand mNestedCommand;
        /// <summary>
        /// Result of PolygonComparison over the converted paths; its Subtractions, Intersections
        /// and Unions are the fallback previews when the SkiaPathHelper operation yields nothing.
        /// </summary>
        private PolygonMergeResult mPaths;

        /// <summary>
        /// Number of items picked in the current round; MouseDown only hit-tests while it is below
        /// 1 and opens the form when it is exactly 1.
        /// </summary>
        private int mSelected;
        /// <summary>
        /// Size of the drawing selection captured by Reset; MouseDown only opens the form when it
        /// is above zero.
        /// </summary>
        private int mOrigCount;
        private int mCurrentCount;

        /// <summary>
        /// Snapshot of the drawing selection taken by Reset, as opposed to mSelection, which holds
        /// the items picked for this merge.
        /// </summary>
        private Selection mOrigSelection;
        private Selection mSelection;

        private MouseDragInfo mMouseDrag;
        private Drawing mDrawing;
        private DrawingSettings mDrawingSettings;

        private Forms.Form mControlForm;

        private Entity mEntity1;
        private Entity mEntity2;

        /// <summary>
        /// Set true when SetEntityValues or MouseDown assigns an entity, and false in MouseDown
        /// when several items were preselected but only one was picked; the form reads it through
        /// "Get State".
        /// </summary>
        private Boolean mSubtractState;

        /// <summary>
        /// Preview wrappers currently added to mDrawing; ClearPaths removes each of them before any
        /// new preview is built.
        /// </summary>
        private ArrayList mPathsInDrawing;

        private DrawingPathObject mPath1;
        private DrawingPathObject mPath2;

        public OperationDrawingPathMerge()
        {
            mOrigCount = 0;
            mCurrentCount = 0;
            mSelected = 0;

            mPathsInDrawing = new ArrayList();

            mSubtractState = false;
            mEntity1 = null;
            mEntity2 = null;
        }

        public override Boolean ShouldDisplayVerticies()
        {
            return false;
        }

        /// <summary>
        /// Converts every editable of every picked item to a drawing path, keeps the first two as
        /// mPath1 and mPath2, and runs the polygon comparison over all of them. Both selections are
        /// then deleted from the drawing and the two deletions are recorded as one nested command,
        /// so Cancel's single Undo brings the originals back.
        /// </summary>
        public void GeneratePaths()
        {
            OperationConvertToDrawingPath operationConvertToDrawingPath = new OperationConvertToDrawingPath();
            operationConvertToDrawingPath.Initialize(GetMouse(), GetWorld());
            PolygonComparison polygonComparison = new PolygonComparison();

            ArrayList paths = new ArrayList();
            foreach (SelectionItem item in mSelection)
            {
                foreach (DrawingItem drawingItem in item.GetItem().GetEditables())
                {
                    paths.Add(operationConvertToDrawingPath.ConvertToPath((Entity)drawingItem));
                }
            }

            // With fewer than two converted paths, mPath1 and mPath2 keep the null that Reset gave
            // them.
            if(paths.Count >= 2)
            {
                this.mPath1 = (DrawingPathObject)paths[0];
                this.mPath2 = (DrawingPathObject)paths[1];
            }

            mPaths = polygonComparison.ProcessPaths(paths);

            DeleteSelectionCommand delete = new DeleteSelectionCommand(mDrawing, mDrawing.DrawingSettings, mOrigSelection);
            delete.Execute();
            DeleteSelectionCommand delete2 = new DeleteSelectionCommand(mDrawing, mDrawing.DrawingSettings, mSelection);
            delete2.Execute();
            mNestedCommand = new NestedCommandCommand();
            mNestedCommand.AddCommand(delete);
            mNestedCommand.AddCommand(delete2);

            GetHistory().Add(mNestedCommand);
        }

        /// <summary>
        /// Clears the chosen entities and picked items and snapshots the drawing's current
        /// selection into mOrigSelection; it reads mDrawing, so it can only run after Initialize
        /// has assigned it.
        /// </summary>
        public void Reset()
        {
            mEntity1 = null;
            mEntity2 = null;
            mPath1 = null;
            mPath2 = null;

            mOrigSelection = new Selection();
            mSelection = new Selection();
            mSelected = 0;
            foreach (SelectionItem item in mDrawing.GetSelection())
            {
                mOrigSelection.Add(item, true);
            }
            mOrigCount = mOrigSelection.Count();
        }

        public void SetForm(Forms.Form controlForm)
        {
            mControlForm = controlForm;
        }

        public override void Initialize(MouseDragInfo m, DrawingSettings s, Drawing w)
        {
            mDrawing = w;
            mMouseDrag = m;
            mDrawingSettings = s;
            // ClearPaths and Reset both use mDrawing, so it is assigned first; leftover previews
            // from an earlier use are removed before the new selection snapshot is taken.
            ClearPaths();
            Reset();
            base.Initialize(m, s, w);
        }

        private void ClearPaths()
        {
            foreach (DrawingItem drawingItem in mPathsInDrawing)
            {
                mDrawing.RemoveDrawingItem(drawingItem);
            }
            mPathsInDrawing.Clear();
        }

        /// <summary>
        /// Dispatches on the command string in args[0]. Each boolean option first clears the
        /// current preview and then builds new previews; only "Get State" returns a value, and
        /// every other option returns null.
        /// </summary>
        public override object AdditionalInput(params object[] args)
        {
            String option = (String)args[0];

            // "Form" is tested with its own if, so after args[1] is stored the chain below is
            // still checked and the call returns null.
            if (option == "Form")
            {
                mControlForm = (Forms.Form)args[1];
            }

            if(option == "Get State")
            {
                return mSubtractState;
            }
            // Previews Difference(mEntity2, mEntity1), the part of entity2 outside entity1; each
            // result path gets mEntity2 as its Parent.
            if (option == "Subtract A")
            {
                ClearPaths();

                if (mEntity1 != null && mEntity2 != null)
                {
                    var results = global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.Difference(mEntity2, mEntity1, mDrawingSettings);
                    foreach (Entity entity in results)
                    {
                        var drawingPath = EntityToDrawingPath(entity);
                        if (drawingPath != null)
                        {
                            drawingPath.Parent = mEntity2;

                            var wrapper = new DrawingPathWrapper(drawingPath);
                            mPathsInDrawing.Add(wrapper);
                            mDrawing.AddDrawingItem(wrapper);
                        }
                    }
                }

                // Fallback when the Skia operation produced nothing or an entity is unset: shows
                // the precomputed subtractions whose parent path belongs to mEntity2.
                if (mPathsInDrawing.Count == 0)
                {
                    if (mEntity2 != null)
                    {
                        foreach (PolygonMergeResult.ComparisonResult res in mPaths.Subtractions)
                        {
                            foreach (DrawingPathObject subtraction in res.Parents)
                            {
                                if (subtraction.Parent == mEntity2)
                                {
                                    DrawingPathWrapper wrapper = new DrawingPathWrapper(res.DrawingPath);
                                    mPathsInDrawing.Add(wrapper);
                                    mDrawing.AddDrawingItem(wrapper);
                                }
                            }
                        }
                    }
                }
            }
            else if (option == "Subtract B")
            {
                // Mirror of "Subtract A": previews entity1 minus entity2, parents the results to
                // mEntity1, and filters the fallback on mEntity1.
                ClearPaths();

                if (mEntity1 != null && mEntity2 != null)
                {
                    var results = global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.Difference(mEntity1, mEntity2, mDrawingSettings);
                    foreach (Entity entity in results)
                    {
                        var drawingPath = EntityToDrawingPath(entity);
                        if (drawingPath != null)
                        {
                            drawingPath.Parent = mEntity1;

                            var wrapper = new DrawingPathWrapper(drawingPath);
                            mPathsInDrawing.Add(wrapper);
                            mDrawing.AddDrawingItem(wrapper);
                        }
                    }
                }

                if (mPathsInDrawing.Count == 0)
                {
                    if (mEntity1 != null)
                    {
                        foreach (PolygonMergeResult.ComparisonResult res in mPaths.Subtractions)
                        {
                            foreach (DrawingPathObject subtraction in res.Parents)
                            {
                                if (subtraction.Parent == mEntity1)
                                {
                                    DrawingPathWrapper wrapper = new DrawingPathWrapper(res.DrawingPath);
                                    mPathsInDrawing.Add(wrapper);
                                    mDrawing.AddDrawingItem(wrapper);
                                }
                            }
                        }
                    }
                }

            }
            else if (option == "Intersection")
            {
                // Intersection results get no Parent, and the fallback shows every precomputed
                // intersection without filtering.
                ClearPaths();

                if (mEntity1 != null && mEntity2 != null)
                {
                    var results = global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.Intersection(mEntity1, mEntity2, mDrawingSettings);
                    foreach (Entity entity in results)
                    {
                        var drawingPath = EntityToDrawingPath(entity);
                        if (drawingPath != null)
                        {
                            var wrapper = new DrawingPathWrapper(drawingPath);
                            mPathsInDrawing.Add(wrapper);
                            mDrawing.AddDrawingItem(wrapper);
                        }
                    }
                }

                if (mPathsInDrawing.Count == 0)
                {
                    foreach (PolygonMergeResult.ComparisonResult res in mPaths.Intersections)
                    {
                        DrawingPathWrapper wrapper = new DrawingPathWrapper(res.DrawingPath);
                        mPathsInDrawing.Add(wrapper);
                        mDrawing.AddDrawingItem(wrapper);
                    }
                }
            }
            else if (option == "Union")
            {
                ClearPaths();

                if (mEntity1 != null && mEntity2 != null)
                {
                    var results = global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.Union(mEntity1, mEntity2, mDrawingSettings);
                    foreach (Entity entity in results)
                    {
                        var drawingPath = EntityToDrawingPath(entity);
                        if (drawingPath != null)
                        {
                            var wrapper = new DrawingPathWrapper(drawingPath);
                            mPathsInDrawing.Add(wrapper);
                            mDrawing.AddDrawingItem(wrapper);
                        }
                    }
                }

                if (mPathsInDrawing.Count == 0)
                {
                    // Union fallback items are cast directly to DrawingPathObject, whereas the
                    // subtraction and intersection lists hold ComparisonResult entries.
                    foreach (var res in mPaths.Unions)
                    {
                        DrawingPathWrapper wrapper = new DrawingPathWrapper((DrawingPathObject)res);
                        mPathsInDrawing.Add(wrapper);
                        mDrawing.AddDrawingItem(wrapper);
                    }
                }
            }
            else if (option == "Cancel")
            {
                // Undo reverts the nested command pushed by GeneratePaths, restoring the deleted
                // originals before the previews are removed.
                GetHistory().Undo();
                ClearPaths();
                Reset();
            }
            else if (option == "Keep")
            {
                // Clears the selection so that only the kept results end up selected and colored.
                mDrawing.GetSelection().RemoveAll(true);
                ArrayList path = new ArrayList();
                ConvertDrawingPathToEntity operationConvertToDrawingPath = new ConvertDrawingPathToEntity();
                operationConvertToDrawingPath.Initialize(GetMouse(), GetWorld());

                ArrayList list = new ArrayList();

                foreach (DrawingPathWrapper drawingItem in mPathsInDrawing)
                {
                    list.Add(drawingItem.DrawingPath);
                }

                // Converts the preview paths back into entities, filling the path list.
                operationConvertToDrawingPath.Execute(list, path);

                foreach (Entity entity in path)
                {
                    // Each add is appended to the nested command already in history, so undoing
                    // that entry removes the results and restores the originals together.
                    AddDrawingItemToDrawingCommand command = new AddDrawingItemToDrawingCommand(mDrawing, entity);
                    mNestedCommand.AddCommand(command);
                    command.Execute();
                    GetWorld().GetSelection().Add(entity.GetSelectionItem(), true);
                    GetSettings().GetColorizer().SetColor(entity.GetSelectionItem(), GetSettings().GetColorizer().GetSelectedEntityColor());
                }
                ClearPaths();
                Reset();
            }
            else if (option == "Reset")
            {
                Reset();
            }
            else if (option == "SetEntities")
            {
                // Any exception from SetEntityValues, including its selection-count and group
                // checks and failures while showing the form, is reported with a localized error
                // box instead of the exception's own message.
                try
                {
                    SetEntityValues();
                }
                catch (Exception)
                {
                    global::PartsDesignControl.Localization.MessageBoxExPdc.Show(Localization.PdcLanguageManager.GetMessagesString("Error.PathMergeAdditional", ""), Localization.PdcLanguageManager.GetMessagesString("Title.Error", "Error"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the previews to entities and adds them straight to mDrawing; unlike Keep, it
        /// creates no command and leaves the selection as it is.
        /// </summary>
        public void AddToDrawing()
        {
            ConvertDrawingPathToEntity operationConvertToDrawingPath = new ConvertDrawingPathToEntity();
            operationConvertToDrawingPath.Initialize(GetMouse(), GetWorld());

            ArrayList list = new ArrayList();
            ArrayList entities = new ArrayList();
            foreach (DrawingPathWrapper drawingItem in mPathsInDrawing)
            {
                list.Add(drawingItem.DrawingPath);
            }

            operationConvertToDrawingPath.Execute(list, entities);
            foreach (Entity entity in entities)
            {
                mDrawing.Add(entity);
            }
        }

        /// <summary>
        /// Requires exactly two selected items whose runtime type is exactly Entity, so a group or
        /// subclass fails the check. The first becomes mEntity1 and the second mEntity2; paths are
        /// then generated and the form is shown modally, so the call returns only after the form
        /// closes. mControlForm must already be set through SetForm or the "Form" option.
        /// </summary>
        public void SetEntityValues()
        {
            if (mDrawing.GetSelection().Count() != 2)
            {
                if (mDrawing.GetSelection().Count() > 2)
                {
                    throw new Exception("You can only have two entities selected to merge. Please unselect additional entities.");
                }
                throw new Exception("Before you can merge entities, you must select two intersecting entities to merge together.");
            }

            mSelected = 0;
            foreach (SelectionItem item in mDrawing.GetSelection())
            {
                if (item.GetItem().GetType() != typeof(Entity))
                {
                    throw new Exception("You have selected a grouped entity. Please ungroup before you can proceed with Path Merge.");
                }

                mSelection.Add(item, true);
                mSubtractState = true;

                if (mSelected == 0)
                {
                    mEntity1 = (Entity)item.GetItem();
                }
                else
                {
                    mEntity2 = (Entity)item.GetItem();
                }
                mSelected++;
            }
            // Shuffle reorders mSelection only; mEntity1 and mEntity2 keep their selection order.
            Shuffle(ref mEntity1, ref mEntity2);
            GeneratePaths();
            this.mControlForm.TopMost = true;
            if (this.mControlForm.Owner != null)
                this.mControlForm.ShowDialog(this.mControlForm.Owner);
            else
                this.mControlForm.ShowDialog();
        }

        
        // Moves the first selected item to the end of the selection
        // when the first entity lies further right than the second.
        private void Shuffle(ref Entity mEntity1, ref Entity mEntity2)
        {
            // Despite their names, these hold each entity's smallest X, its leftmost point. If an
            // entity has no points its value stays null, the lifted comparison below is false, and
            // nothing is reordered.
            float? maxLeft1 = null;
            float? maxLeft2 = null;

            foreach (var item in mEntity1.GetPoints())
            {
                if (maxLeft1 == null)
                    maxLeft1 = item.X;

                if (maxLeft1 > item.X)
                    maxLeft1 = item.X;
            }

            foreach (var item in mEntity2.GetPoints())
            {
                if (maxLeft2 == null)
                    maxLeft2 = item.X;

                if (maxLeft2 > item.X)
                    maxLeft2 = item.X;
            }

            // Example: leftmost X 40 for entity1 and 10 for entity2 gives 40 > 10, so a selection
            // [A, B] becomes [B, A] and GeneratePaths converts B first.
            if (maxLeft1 > maxLeft2)
            {
                int i = 0;
                Selection newSelection = new Selection();
                // This initial item is replaced by the first element of mSelection whenever
                // mSelection is non-empty.
                EntitySelectionItem item = new EntitySelectionItem(mEntity2);

                foreach (SelectionItem s in mSelection)
                {
                    if (i++ == 0)
                    {
                        item = (EntitySelectionItem)s;
                        continue;
                    }

                    newSelection.Add(s, true);
                }
                newSelection.Add(item, true);

                mSelection = newSelection;
            }
        }

        public override void MouseDown(DrawingSettings settings, Drawing m)
        {
            // Only left clicks pick, and only while nothing has been picked this round; the first
            // item whose outline is hit and which is not already selected goes into both
            // selections and is colored as selected.
            if (mSelected < 1 && GetMouse().Button == Forms.MouseButtons.Left)
            {
                Boolean added = false;
                foreach (DrawingItem drawingItem in m)
                {
                    if (drawingItem.HitTestOutLine(GetMouse().CurrentPoint.X, GetMouse().CurrentPoint.Y))
                    {
                        SelectionItem item = drawingItem.GetSelectionItem();
                        if (item != null && !mDrawing.GetSelection().Contains(item))
                        {
                            mSelection.Add(item, true);
                            mDrawing.GetSelection().Add(item, true);
                            GetSettings().GetColorizer().SetColor(item, GetSettings().GetColorizer().GetSelectedEntityColor());
                            mSelected++;
                            added = true;
                        }
                        if (added)
                        {
                            break;
                        }
                    }
                }
            }
            // Example: one preselected entity plus one pick gives mOrigCount 1 and mCurrentCount
            // 1, so the preselected entity becomes mEntity1 and the picked one mEntity2. With two
            // or more preselected and one pick, mSubtractState is cleared and the entities keep
            // the values Reset left, so each option falls back to mPaths.
            if (mSelected == 1 && !mControlForm.Visible && mOrigCount > 0)
            {
                mCurrentCount = mSelection.Count();
                if (mCurrentCount <= 1 && mOrigCount > 1)
                {
                    mSubtractState = false;
                }
                else
                {
                    if (mOrigCount == 1)
                    {
                        foreach (SelectionItem item in mOrigSelection)
                        {
                            if (item.GetItem() is Entity)
                            {
                                mEntity1 = (Entity)item.GetItem();
                                mSubtractState = true;
                            }
                        }
                    }
                    if (mCurrentCount == 1)
                    {
                        foreach (SelectionItem item in mSelection)
                        {
                            if (item.GetItem() is Entity)
                            {
                                mEntity2 = (Entity)item.GetItem();
                                mSubtractState = true;
                            }
                        }
                    }
                }
                // GeneratePaths deletes both the preselected and the picked items, and ShowDialog
                // blocks until the form closes.
                GeneratePaths();
                this.mControlForm.TopMost = true;
                if (this.mControlForm.Owner != null)
                    this.mControlForm.ShowDialog(this.mControlForm.Owner);
                else
                    this.mControlForm.ShowDialog();
            }
        }

        public override OperationType Execute(params object[] args)
        {
            // Returns at once; the work happens in MouseDown and AdditionalInput.
            return OperationType.OneTimeOperation;
        }

        public override Operation NewInstance()
        {
            return new OperationDrawingPathMerge();
        }

        public override String GetName()
        {
            return "Merge Paths";
        }

        /// <summary>
        /// Rebuilds an entity's outline as a counterclockwise DrawingPathObject starting at vertex
        /// 0; returns null for a null entity or one with fewer than two vertices.
        /// </summary>
        private DrawingPathObject EntityToDrawingPath(Entity entity)
        {
            if (entity == null || entity.VertexCount < 2)
                return null;

            Vertex v0 = entity.myVerticies[0];
            var drawingPath = new DrawingPathObject(v0.Position.X, v0.Position.Y, DrawingPathObject.WindingOrderEnum.Counterclockwise);

            int curveCount = 0;
            int lineCount = 0;

            // Vertices contain in/out control points, we traverse pairs (current, next)
            for (int i = 0; i < entity.VertexCount; ++i)
            {
                var current = entity.myVerticies[i];
                // The modulo wraps the last vertex back to vertex 0, so n vertices yield n
                // transitions; with 4 vertices the fourth runs from vertex 3 to vertex 0.
                var next = entity.myVerticies[(i + 1) % entity.VertexCount];

                // A segment becomes a cubic Bézier only when the current vertex leaves as a curve
                // and both its outgoing and the next vertex's incoming control points exist;
                // otherwise it is a straight line.
                bool isCurve =
                    current.EgressType.IsCurve &&
                    current.EgressControlPoint != null &&
                    next.IngressControlPoint != null;

                if (isCurve)
                {
                    var v = new global::PartsDesignControl.DrawingPath.Vertex(next.Position.X, next.Position.Y);

                    // The handles are passed in path order, the current vertex's egress control
                    // point first and the next vertex's ingress control point second.
                    var transition = new global::PartsDesignControl.DrawingPath.Transitions.CubicBezierTransition(
                        null,
                        v,
                        current.EgressControlPoint.Position,
                        next.IngressControlPoint.Position
                    );

                    drawingPath.AppendTransition(transition);
                    curveCount++;
                }
                else
                {
                    var v = new global::PartsDesignControl.DrawingPath.Vertex(next.Position.X, next.Position.Y);
                    var transition = new global::PartsDesignControl.DrawingPath.Transitions.LineTransition(null, v);

                    drawingPath.AppendTransition(transition);
                    lineCount++;
                }
            }

            // Ensure closure (should already be looped, but safe)
            if (!drawingPath.isClosed() && drawingPath.NumTransitions() >= 2)
            {
                drawingPath.ClosePath();
            }

            return drawingPath;
        }
    }
}
