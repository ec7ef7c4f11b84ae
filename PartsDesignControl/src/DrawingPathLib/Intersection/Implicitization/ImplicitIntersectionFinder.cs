/*
 * Finds where two straight or cubic Bezier segments cross, whether they come as Transitions or as
 * Edges, by writing each segment as polynomials in t. A pair of lines goes straight to
 * LineD.GetIntersections. Any pair that includes a Bezier goes to Intersect, which builds one
 * intersection equation and finds its roots in t on [0,1] by bisection. It then evaluates the
 * second pair at each root and recovers the other parameter from that point. Both overloads return
 * an empty list when Overlaps rejects the pair, and they rearrange the results when a line has to
 * be passed to Intersect after the Bezier.
 */
using PartsDesignControl.DrawingPath.Transitions;
using PartsDesignControl.DrawingPathLib.Boolean;
using PartsDesignControl.MathLib;
using PartsDesignControl.MathLib.Polynomial;
using PartsDesignControl.MathLib.Polynomial.RootFinder;
using System.Collections;
namespace PartsDesignControl.DrawingPathLib.Intersection.Implicitization
{
	public class ImplicitIntersectionFinder: IntersectionFinder
	{
		private const double RatioMin = 0.009;
		/// Constructor
		public ImplicitIntersectionFinder() {}   

		
		/// <summary>
		/// Returns an empty list, not null, when Overlaps fails or when the pair is neither two
		/// LineTransitions nor includes a CubicBezierTransition.
		/// </summary>
		public override ArrayList GetIntersections(Transition P, Transition Q)
		{
			ArrayList intersectList;
			intersectList = new ArrayList();
			// if the end-points of path and transition intersect each other then proceed else do nothing
			if (this.Overlaps(P,Q))
			{
				// Both transitions are straight lines
				if (P is LineTransition && Q is LineTransition) 
				{  
					LineD P1, Q1;
					P1 = new LineD();
					Q1 = new LineD();

					// get the LineD for Edge P
					P1.Start = new PointD(P.From.X, P.From.Y);
					P1.End    = new PointD(P.To.X, P.To.Y);
					// get the LineD for Edge Q
					Q1.Start = new PointD(Q.From.X, Q.From.Y);
					Q1.End   = new PointD(Q.To.X, Q.To.Y);
					P1.GetIntersections(Q1, intersectList);
				}
				else if(P is CubicBezierTransition || Q is CubicBezierTransition)
				{
					// The as casts leave P1 or Q1 null for a line; only the Bezier branches below
					// dereference them.
					CubicBezierTransition P1 = P as CubicBezierTransition;
					CubicBezierTransition Q1 = Q as CubicBezierTransition;

					// The two equations
					Polynomial px, py;
					Polynomial qx, qy;
					px = new Polynomial();
					py = new Polynomial();
					qx = new Polynomial();
					qy = new Polynomial();

					// Records whether P was built in the Bezier form with -x and -y terms; when it
					// was not, Intersect must get Q's polynomials first.
					bool blnBezierOfPEquationForm = false;
					if (P is LineTransition)
					{       
					 	// ( - P1 + P2).t + P1 
						px = this.LineParametricForm(P.From.X, P.To.X);

						// Ay = (DTo-DFrom).t + DFrom
						py = this.LineParametricForm(P.From.Y,P.To.Y);
					}
					else //BezierEdge
					{    
						blnBezierOfPEquationForm = true;
						// The Register call adds a unit constant, and MultiplyTermBy on that last
						// argument multiplies it by -x, so px reads Bx(t) - x; the y, qx and qy
						// forms get their -y or -x term the same way.
						px = PolynomialHelper.CubicBezierParametricForm(P1.From.X, P1.ControlPoint1.X, P1.ControlPoint2.X, P1.To.X);
						px.Register(1.0, "t", 0);
						px.MultiplyTermBy(px.Arguments.Count - 1, -1.0, "x", 1);						

						py = PolynomialHelper.CubicBezierParametricForm(P1.From.Y, P1.ControlPoint1.Y, P1.ControlPoint2.Y, P1.To.Y);
						py.Register(1.0, "t", 0);
						py.MultiplyTermBy(py.Arguments.Count - 1, -1.0, "y", 1);						
					}

					if (Q is LineTransition)
					{
						// ( - P1 + P2).t + P1 
						qx = this.LineParametricForm(Q.From.X, Q.To.X);

						// Ay = (DTo-DFrom).t + DFrom
						qy = this.LineParametricForm(Q.From.Y,Q.To.Y);
					}
					else //BezierEdge
					{
						qx = PolynomialHelper.CubicBezierParametricForm(Q.From.X, Q1.ControlPoint1.X, Q1.ControlPoint2.X, Q.To.X);
						qx.Register(1.0, "t", 0);
						qx.MultiplyTermBy(qx.Arguments.Count - 1, -1.0, "x", 1);						
						qy = PolynomialHelper.CubicBezierParametricForm(Q.From.Y, Q1.ControlPoint1.Y, Q1.ControlPoint2.Y, Q.To.Y);
						qy.Register(1.0, "t", 0);

						qy.MultiplyTermBy(qy.Arguments.Count - 1, -1.0, "y", 1);
					}

					// Here P is a line, so Intersect sees Q's Bezier first; its root t is P's
					// parameter and its p is Q's. Swapping U and T puts P's value where the else
					// branch leaves it.
					if (blnBezierOfPEquationForm == false)
					{
						Intersect(qx, qy, px, py, intersectList);

						for(int i = 0; i < intersectList.Count; i ++) 
						{    
							IntersectionResult ir = (IntersectionResult)intersectList[i];
							double t = ir.U;
							ir.U = ir.T;
							ir.T = t;
						}		
					}

					else
					{
						Intersect(px, py, qx, qy, intersectList);
					}
				}
			}	
			return intersectList;
		}

		/// <summary>
		/// Builds u + (v - u)t: the first Register adds u, the next two add -u and v to the t
		/// coefficient, and Simplify merges them. For u = 2 and v = 5 the result is 2 + 3t, which
		/// gives u at t = 0 and v at t = 1.
		/// </summary>
		private Polynomial LineParametricForm(double u, double v) 
		{
			Polynomial py = new Polynomial();
			py.Register(u,"t",0);
			py.Register(-1*u,"t",1);
			py.Register(v,"t",1);
			py.Simplify();
			return py;
		}


        /// <summary>
        /// Uses the same scheme as the Transition overload, but on Edges; the result is a fresh
        /// list that stays empty when Overlaps fails.
        /// </summary>
        public override ArrayList GetIntersections(Edge e1, Edge e2)
        {
            Polynomial px = new Polynomial();
            Polynomial py = new Polynomial();

            Polynomial px1 = new Polynomial();
            Polynomial py1 = new Polynomial();

            ArrayList intersectList = new ArrayList();
            // if the end-points of edges intersect each other then proceed else do nothing
            if (this.Overlaps(e1, e2)) 
            {
                bool blnBezierE1Loaded = false;
                bool blnBezierE2Loaded = false;
                if (e1 is BezierEdge)
                {
                    BezierEdge bE1 = (BezierEdge)e1;
                    px = PolynomialHelper.CubicBezierParametricForm(bE1.Start.X, bE1.ControlPoint1.X, bE1.ControlPoint2.X, bE1.End.X);
                    px.Clone();
                    px.Register(1.0, "t", 0);
                    px.MultiplyTermBy(px.Arguments.Count - 1, -1, "x", 1);

                    py = PolynomialHelper.CubicBezierParametricForm(bE1.Start.Y, bE1.ControlPoint1.Y, bE1.ControlPoint2.Y, bE1.End.Y);
                    py.Clone();
                    py.Register(1.0, "t", 0);
                    py.MultiplyTermBy(py.Arguments.Count - 1, -1, "y", 1);
                    blnBezierE1Loaded = true;
                }
                
                //get parametric equations of e1
                if (blnBezierE1Loaded == false)
                {
                    //px = (DTo - DFrom) * t + DFrom
                    px = this.LineParametricForm(e1.Start.X, e1.End.X);

                    //py = (ETo - EFrom) * t + EFrom
                    py = this.LineParametricForm(e1.Start.Y, e1.End.Y);
                }

                //get parametric equation of Path
                if (e2 is BezierEdge)
                {
                    BezierEdge bE2 = (BezierEdge)e2;
                    px1 = PolynomialHelper.CubicBezierParametricForm(bE2.Start.X, bE2.ControlPoint1.X, bE2.ControlPoint2.X, bE2.End.X);
                    px1.Clone();

                    py1 = PolynomialHelper.CubicBezierParametricForm(bE2.Start.Y, bE2.ControlPoint1.Y, bE2.ControlPoint2.Y, bE2.End.Y);
                    py1.Clone();
                    blnBezierE2Loaded = true;
                    // e2's Bezier form gets the -x and -y terms only when e1 is a line; when both
                    // edges are Bezier, e2 keeps its plain parametric form.
                    if (blnBezierE1Loaded == false)
                    {
                        px1.Clone(); px1.Register(1.0, "t", 0);
                        px1.MultiplyTermBy(px1.Arguments.Count - 1, -1, "x", 1);

                        py1.Clone(); py1.Register(1.0, "t", 0);
                        py1.MultiplyTermBy(py1.Arguments.Count - 1, -1, "y", 1);
                    }
                }
                            
                if (blnBezierE2Loaded == false)
                {
                    //px1 = (CTo - CFrom) * t + CFrom
                    px1 = this.LineParametricForm(e2.Start.X, e2.End.X);

                    //py1 = (FTo - FFrom) * t + FFrom
                    py1 = this.LineParametricForm(e2.Start.Y, e2.End.Y);
                }

                // e1 is a line and e2 a Bezier, so Intersect gets e2's polynomials first. Each
                // result is then rebuilt from its U, T and point, and the rebuilt copies replace
                // the list contents.
                if(blnBezierE1Loaded == false && blnBezierE2Loaded == true)
                {
                    Intersect(px1, py1, px, py, intersectList);
                    ArrayList r = new ArrayList();
                    for (int i = 0; i < intersectList.Count; i++)
                    {
                        r.Add (new IntersectionResult(((IntersectionResult)intersectList[i]).U, ((IntersectionResult)intersectList[i]).T, ((IntersectionResult)intersectList[i]).intersectionPoint));
                    }
                    intersectList.Clear();
                    intersectList.AddRange(r);
                }
                else if (blnBezierE1Loaded)
                {

                    Intersect(px, py, px1, py1, intersectList);
                }
                else
                {
                    // Both edges are lines, so the polynomials built above are not used for the
                    // crossing; LineD finds it directly from the end points.
                    LineD l = new LineD();
                    LineD p = new LineD();

                    l.Start = new PointD(e1.Start.X, e1.Start.Y);
                    l.End = new PointD(e1.End.X, e1.End.Y);
                    p.Start = new PointD(e2.Start.X, e2.Start.Y);
                    p.End = new PointD(e2.End.X, e2.End.Y);

                    ArrayList al = new ArrayList();
                    l.GetIntersections(p, al);
                    intersectList.AddRange(al);

                    foreach (IntersectionResult ar in al)
                    {
                        if ((e1 is BezierEdge))
                        {
                            px.AssignVal("x", ar.intersectionPoint.X);
                            py.AssignVal("y", ar.intersectionPoint.Y); 
                            intersectList.AddRange(px.SolveFor("t"));
                            intersectList.AddRange(py.SolveFor("t"));
                        }
                    }
                }
            }
            return intersectList;
        }
		
		/// <summary>
		/// Intersect is the method that finds the intersections
		/// between two cubic parametric equations.
		/// </summary> 
		public void Intersect(Polynomial px, Polynomial py, Polynomial qx, Polynomial qy, ArrayList intersectList) 
		{			
			// Combines both polynomial pairs into one equation in t; the code below treats its
			// roots as parameter values on qx and qy.
			IntersectionEquation eqsDiff = new IntersectionEquation();
			eqsDiff.GenerateIntersectionEquationFromCubics("t","x","y", px, py, qx, qy);
						
			BisectionRootFinder rf = new BisectionRootFinder();
			// Searches for roots only inside [0,1], the segment's parameter range, so a crossing
			// on an extension past either end is not returned.
			ArrayList a = (ArrayList)rf.FindRoots("t",eqsDiff.Equation(),0.0,1.0);
			
			foreach(double t in a)
			{
                double X = qx.EvaluateAt("t", t);
                double Y = qy.EvaluateAt("t", t);
                // Recovers the other curve's parameter from the point; a return of -1 is treated
                // as no match, and that root is dropped.
                double p = eqsDiff.GetParameterValue(X, Y);
				
				if (p != -1)
				{
					// The recovered parameter p is passed first and the root t second; callers
					// that swap the pair order rearrange these afterwards.
					intersectList.Add(new IntersectionResult(p,t, new PointD(X, Y)));
				}
			}
		}
	}
}
