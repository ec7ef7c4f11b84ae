/*
 * Collects the outcome of a polygon comparison in three lists. Unions holds whatever is added to
 * it directly. Subtractions and Intersections hold ComparisonResult values, each pairing a result
 * path with the parent paths it came from and, for intersections, a contour built from it.
 * CheckForPathIntersection scans the intersections to tell whether a given path was one of their
 * parents.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using PartsDesignControl.DrawingPath;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
    public class PolygonMergeResult
    {
        #region Local Variables
        private ArrayList mSubtractions;
        private ArrayList mUnions;
        private ArrayList mIntersections;
        #endregion

        #region Constructor
        public PolygonMergeResult()
        {
            mSubtractions = new ArrayList();
            mUnions = new ArrayList();
            mIntersections = new ArrayList();
        }
        #endregion

        #region Public Methods
        public ArrayList Subtractions
        {
            get { return mSubtractions; }
        }
        public void AddSubtraction(DrawingPathObject dpo, DrawingPathObject parent)
        {
            mSubtractions.Add(new ComparisonResult(dpo, parent));
        }

        public void AddIntersection(DrawingPathObject dpo, ArrayList parents, Contour c)
        {
            mIntersections.Add(new ComparisonResult(dpo, parents, c));
        }

        /// <summary>
        /// Returns true at the first intersection that lists dpo among its parents; subtractions
        /// are not checked.
        /// </summary>
        public bool CheckForPathIntersection(DrawingPathObject dpo)
        {
            foreach (ComparisonResult currIntersection in mIntersections)
            {
                //Check to see if the DPO parents equal passed DPO and return results.
                if (currIntersection.WasSplit(dpo))
                {
                    return true;
                }
            }
            //If the passed DPO was never used to make a split; return false.
            return false;
        }

        public ArrayList Unions
        {
            get { return mUnions; }
            // The setter replaces the list itself, so references to the old list no longer see
            // later additions.
            set { mUnions = value; }
        }
        public ArrayList Intersections
        {
            get { return mIntersections; }
        }
        #endregion

        #region Nested Struct
        /// <summary>
        /// Because this is a struct, copies share the same parents list object, while the path and
        /// contour references are copied.
        /// </summary>
        public struct ComparisonResult
        {
            #region Local Variables
            private Contour mContour;
            private DrawingPathObject mDrawingPath;
            private ArrayList mParents;
            #endregion

            #region Constructor
            /// <summary>
            /// A subtraction has exactly one parent and no contour attached.
            /// </summary>
            public ComparisonResult(DrawingPathObject dpo, DrawingPathObject p)
            {
                mParents = new ArrayList();
                mDrawingPath = dpo;
                mParents.Add(p);
                mContour = null;
            }
            /// <summary>
            /// Copies the given parents into a new list, so later changes to the caller's list do
            /// not reach this result.
            /// </summary>
            public ComparisonResult(DrawingPathObject dpo, ArrayList p)
            {
                mParents = new ArrayList();
                mDrawingPath = dpo;
                mParents.AddRange(p);
                mContour = null;
            }
            public ComparisonResult(DrawingPathObject dpo, ArrayList p, Contour c)
                : this(dpo, p)
            {
                mContour = c;
            }
            #endregion

            #region Local Properties
            public ArrayList Parents
            {
                get { return mParents; }
            }
            public Contour AssociatedContour
            {
                get { return mContour; }
            }
            public DrawingPathObject DrawingPath
            {
                get { return mDrawingPath; }
            }
            #endregion

            #region Public Methods
            /// <summary>
            /// Uses ArrayList.Contains, which tests each parent with Equals.
            /// </summary>
            public bool WasSplit(DrawingPathObject dpo)
            {
                return mParents.Contains(dpo);
            }
            #endregion
        }
        #endregion
    }
}
