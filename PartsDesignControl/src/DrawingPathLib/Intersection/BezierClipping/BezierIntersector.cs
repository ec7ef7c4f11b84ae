/*
 * Finds the points where two path segments cross, working either on Edge pairs or on Transition
 * pairs. When both segments are straight it uses line-to-line intersection. Otherwise any straight
 * segment becomes a cubic whose control points sit on its own endpoints, and the pair goes through
 * IntersectCurves, a Bezier clipping loop. That loop alternately narrows each curve's parameter
 * interval with the other curve's fat line. It splits curves through HalveCurvesAndPush when a
 * clip removes too little, and re-cuts the working curve from its uncut copy with CutDownCurve.
 * Each IntersectionResult carries the first curve's parameter, then the second's, then the point.
 */
using System;
using System.Collections;
using PartsDesignControl.MathLib;
using PartsDesignControl.DrawingPath;
using PartsDesignControl.DrawingPath.Transitions;
using PartsDesignControl.DrawingPathLib.Boolean;

namespace PartsDesignControl.DrawingPathLib.Intersection.BezierClipping
{
	/// <summary>
	/// Finds intersections between edges using bezier clipping.
	/// </summary>
	public class BezierIntersector : IntersectionFinder
	{
		
		public BezierIntersector()
		{

		}

		/// <summary>
		/// Returns an empty list unless Overlaps(e1, e2) holds.
		/// </summary>
		public override ArrayList GetIntersections(Edge e1, Edge e2)
		{
			ArrayList intList = new ArrayList();

			if(Overlaps(e1, e2))
			{
				if((e1 is BezierEdge || e2 is BezierEdge) == false)
				{
					//Use the Line Intersection Library here
					LineD line1 = new LineD();
					LineD line2 = new LineD();
					line1.Start = new PointD(e1.Start.X, e1.Start.Y);
					line1.End = new PointD(e1.End.X, e1.End.Y);
					line2.Start = new PointD(e2.Start.X, e2.Start.Y);
					line2.End = new PointD(e2.End.X, e2.End.Y);
					line1.GetIntersections(line2, intList);

				}
				else
				{
					
						CubicBezier P;
						CubicBezier Q;
						if(e1 is BezierEdge)
						{
							BezierEdge CubicP = (BezierEdge)e1;
							P = new CubicBezier(CubicP.Start, CubicP.End, CubicP.ControlPoint1, CubicP.ControlPoint2);
							
						}
						else
						{
							// A cubic with CP1 at the start and CP2 at the end traces the same
							// segment, but not at uniform speed: t = 0.25 lands 0.15625 of the way
							// along, because the weights are 0.84375 on start and 0.15625 on end.
							P = new CubicBezier(e1.Start, e1.End, e1.Start, e1.End);
							
						}
						if(e2 is BezierEdge)
						{
							BezierEdge CubicQ = (BezierEdge)e2;
							Q = new CubicBezier(CubicQ.Start, CubicQ.End, CubicQ.ControlPoint1, CubicQ.ControlPoint2);
							
						}
						else
						{
							Q = new CubicBezier(e2.Start, e2.End, e2.Start, e2.End);
							
						}

						IntersectCurves(P, Q, intList);

					// Because of that non-uniform speed, the straight side's parameter is
					// recomputed from the point. Only one side can be straight here, so either T
					// or U is replaced, never both.
					if(!(e1 is BezierEdge))
					{
						LineD temp = new LineD(e1.Start, e1.End);
						// Each result is written back at its own index, so the list order stays
						// the same.
						for(int i =0; i < intList.Count; i++)
						{
							IntersectionResult res = (IntersectionResult)intList[i];
							PointD p = res.intersectionPoint;
							res.T = getLineParam(temp, p);
							intList.RemoveAt(i);
							intList.Insert(i, res);
						}
					}
					else if(!(e2 is BezierEdge))
					{
						LineD temp = new LineD(e2.Start, e2.End);
						for(int i =0; i < intList.Count; i++)
						{
							IntersectionResult res = (IntersectionResult)intList[i];
							PointD p = res.intersectionPoint;
							res.U = getLineParam(temp, p);
							intList.RemoveAt(i);
							intList.Insert(i, res);
						}
					}
				}
			}
				
			return intList;
		}
		
		/// <summary>
		/// Same path as the Edge overload, but for LineTransition and CubicBezierTransition inputs;
		/// lineP and lineQ are only used when both are lines.
		/// </summary>
		public override ArrayList GetIntersections(Transition P, Transition Q)
		{
			ArrayList intList = new ArrayList();
			if(Overlaps(P, Q))
			{
				LineD lineP = new LineD();
				LineD lineQ = new LineD();
				
				lineP.Start = new PointD((double)P.From.X, (double)P.From.Y);
				lineP.End = new PointD((double)P.To.X, (double)P.To.Y);

				lineQ.Start = new PointD((double)Q.From.X, (double)Q.From.Y);
				lineQ.End = new PointD((double)Q.To.X, (double)Q.To.Y);

				if(P is LineTransition && Q is LineTransition)
				{		
					lineP.GetIntersections(lineQ, intList);
				}
				else if(P is CubicBezierTransition || Q is CubicBezierTransition)
				{
					CubicBezier C1;
					CubicBezier C2;

					if(P is LineTransition)
					{
						C1 = new CubicBezier
							(	new PointD(P.From.X, P.From.Y),
								new PointD(P.To.X, P.To.Y),
								new PointD(P.From.X, P.From.Y),
								new PointD(P.To.X, P.To.Y)
							);
					}
					else
					{
						PointD p1 = new PointD(
							((CubicBezierTransition)P).ControlPoint1.X,
							((CubicBezierTransition)P).ControlPoint1.Y);
						PointD p2 = new PointD(
							((CubicBezierTransition)P).ControlPoint2.X,
							((CubicBezierTransition)P).ControlPoint2.Y);
						C1 = new CubicBezier
							( new PointD(P.From.X, P.From.Y),
							  new PointD(P.To.X, P.To.Y),
							  new PointD(p1.X, p1.Y),
							  new PointD(p2.X, p2.Y)
							);
					}
					if(Q is LineTransition)
					{
						
						C2 = new CubicBezier
							(	new PointD(Q.From.X, Q.From.Y),
								new PointD(Q.To.X, Q.To.Y),
								new PointD(Q.From.X, Q.From.Y),
								new PointD(Q.To.X, Q.To.Y)
							);
					}
					else
					{
						PointD p1 = new PointD(
							((CubicBezierTransition)Q).ControlPoint1.X,
							((CubicBezierTransition)Q).ControlPoint1.Y);
						PointD p2 = new PointD(
							((CubicBezierTransition)Q).ControlPoint2.X,
							((CubicBezierTransition)Q).ControlPoint2.Y);
						C2 = new CubicBezier
							( new PointD(Q.From.X, Q.From.Y),
							  new PointD(Q.To.X, Q.To.Y),
							  new PointD(p1.X, p1.Y),
							  new PointD(p2.X, p2.Y)
							);
					}

					IntersectCurves(C1, C2, intList);

					// Same re-parameterisation of the straight side as in the Edge overload.
					if(P is LineTransition)
					{
							
						LineD src1 = new LineD(new PointD(P.From.Location), new PointD(P.To.Location));
						for(int i =0; i < intList.Count; i++)
						{
							IntersectionResult res = (IntersectionResult)intList[i];
							PointD p = res.intersectionPoint;
							res.T = getLineParam(src1, p);
							intList.RemoveAt(i);
							intList.Insert(i, res);
						}
					}
					else if(Q is LineTransition)
					{
						LineD src2 = new LineD(new PointD(Q.From.Location), new PointD(Q.To.Location));
						for(int i =0; i < intList.Count; i++)
						{
							IntersectionResult res = (IntersectionResult)intList[i];
							PointD p = res.intersectionPoint;
							res.U = getLineParam(src2, p);
							intList.RemoveAt(i);
							intList.Insert(i, res);
						}
					}
				}
			}
			return intList;
		}

		/// <summary>
		/// Gives the fraction of the way from Start to End, using x unless the line is vertical.
		/// For example, the line (0,0)-(4,2) with the point (1,0.5) gives 0.25. A zero-length line
		/// divides 0 by 0.
		/// </summary>
		public double getLineParam(LineD line, PointD pt)
		{
			if(line.End.X - line.Start.X == 0)
				return (pt.Y - line.Start.Y)/(line.End.Y - line.Start.Y);
			else
				return (pt.X - line.Start.X)/(line.End.X - line.Start.X);
		}
		

		// Bezier Clipping Intersection
		//Input : 2 Cubic Beziers and a collection to hold the results.

		public void IntersectCurves(CubicBezier P, CubicBezier Q, ArrayList intersectList)
		{
			
			// epsilon is the parameter width at which an interval counts as converged; tinyEpsilon
			// is the fat-line thickness below which a curve is treated as flat.
			double epsilon = Math.Pow(10, -6);
			double tinyEpsilon = Math.Pow(10, -8);
			bool allCut = false;
			bool reachedMinDist = false;
			bool intersected = false;
			double intMin = 0;
			double intMax = 0;
			bool isFirstIter = true; //First time through the rect test, we don't have access to the final rect.
			CubicBezier phat = new CubicBezier();	// Distance function of the cubicbezier P
			CubicBezier qhat = new CubicBezier();	// Distance function of the cubicbezier Q
						
			CubicBezier curP, curQ; //Working Curves
			// The stack holds curve pairs, pushed two at a time and popped two at a time.
			Stack curveStack = new Stack();

			curveStack.Push(new CubicBezier(P.Start, P.End, P.ControlPoint1, P.ControlPoint2));  //Original Bezier
			// Q is pushed last, so the first pop makes curP the copy of Q; OriginalCurve records
			// which input each working curve came from.
			curveStack.Push(new CubicBezier(Q.Start, Q.End, Q.ControlPoint1, Q.ControlPoint2));  //Original Bezier
		
			while(curveStack.Count > 0)
			{
				
				allCut = false;
				reachedMinDist = false;
				curP = (CubicBezier)curveStack.Pop();
				curQ = (CubicBezier)curveStack.Pop();
				
				if(isFirstIter == true)
				{
					curP.OriginalCurve = Q;
					curQ.OriginalCurve = P;
					isFirstIter = false;
				}

				CubicBezier curPPerp;
				CubicBezier curQPerp;

			   
				curPPerp = new CubicBezier(curP.Start, curP.End, curP.ControlPoint1, curP.ControlPoint2); //Q(t) Each point shows |Q(ti) - L| ie. the distance
				curPPerp.Min = curP.Min;													// of each control point from the line.
				curPPerp.Max = curP.Max;

				curQPerp = new CubicBezier(curQ.Start, curQ.End, curQ.ControlPoint1, curQ.ControlPoint2); //P(t) Each point shows |P(ti) - L| ie. the distance
				curQPerp.Min = curQ.Min;													// of each control point from the line.
				curQPerp.Max = curQ.Max;

				curPPerp.AbsMin = curP.AbsMin;
				curPPerp.AbsMax = curP.AbsMax;
				curQPerp.AbsMin = curQ.AbsMin;
				curQPerp.AbsMax = curQ.AbsMax;

				curPPerp.OriginalCurve = curP.OriginalCurve;
				curQPerp.OriginalCurve = curQ.OriginalCurve;
				// Min and Max hold each curve's current parameter interval; clipping goes on until
				// both are no wider than epsilon.
				while((curPPerp.Max - curPPerp.Min) > epsilon || (curQPerp.Max - curQPerp.Min) > epsilon)
				{
					intersected = false;
					
					if(allCut == false)
					{
						// Once one interval has converged, the converged curve is swapped into the
						// Q role. From then on, only the other curve is clipped, and no more
						// splits or swaps happen.
						if((curPPerp.Max - curPPerp.Min < epsilon) || (curQPerp.Max - curQPerp.Min < epsilon))
						{
							allCut = true;
							if(curPPerp.Max - curPPerp.Min < epsilon)
							{
								this.Swap(ref curPPerp, ref curQPerp);
								this.Swap(ref curP, ref curQ);
								this.Swap(ref phat, ref qhat);
								continue;
							}
						}
					}
					// Fat lines are bands of signed distance around each curve's chord; mainLine
					// is P's chord, and nEnd and nStart measure Q's end points against it.
					Fatline FLperp = curQPerp.GenerateFatLine();
					Fatline FLPperp = curPPerp.GenerateFatLine();

					LineD mainLine = new LineD(curPPerp.Start, curPPerp.End);
					
					double nEnd = mainLine.GetSignedDistanceToLine(curQPerp.Start);
					double nStart = mainLine.GetSignedDistanceToLine(curQPerp.End);

					// When both bands are thinner than tinyEpsilon, both curves are nearly
					// straight, and the split tests below are skipped.
					if(reachedMinDist == false && FLPperp.Max - FLPperp.Min < tinyEpsilon
						&& FLperp.Max - FLperp.Min < tinyEpsilon)
					{
						//We have reached the minimum distance between the two lines.
						//As such, subsequent sections of the curves could intersect
						//but will never move the distance from the y axis in the range of tinyEpsilon
						reachedMinDist = true;

					}
					LineD curLine = new LineD();
					curLine.Start = curQPerp.Start;
					curLine.End = curQPerp.End;

					// The Y values of P's distance function are the signed distances of its four
					// control points from Q's chord.
					curPPerp.DistanceFunction[0].Y = curLine.GetSignedDistanceToLine(curPPerp.Start);
					curPPerp.DistanceFunction[1].Y = curLine.GetSignedDistanceToLine(curPPerp.ControlPoint1);
					curPPerp.DistanceFunction[2].Y = curLine.GetSignedDistanceToLine(curPPerp.ControlPoint2);
					curPPerp.DistanceFunction[3].Y = curLine.GetSignedDistanceToLine(curPPerp.End);
					
					// If either end of P's distance function lies inside Q's band, Q is halved and
					// each half is queued against P. The break abandons this pair, and since
					// neither interval changed, nothing is recorded for it.
					if(FLperp.Max - FLperp.Min > tinyEpsilon && reachedMinDist == false && allCut == false)
					{
						if((curPPerp.DistanceFunction[0].Y >= FLperp.Min && curPPerp.DistanceFunction[0].Y <= FLperp.Max)
							|| (curPPerp.DistanceFunction[3].Y >= FLperp.Min && curPPerp.DistanceFunction[3].Y <= FLperp.Max) )
						{
							HalveCurvesAndPush(curQPerp, curPPerp, curveStack);
							break;
						}
					}
					// The same kind of test the other way round, using Q's end distances from P's
					// chord; when it holds, P is halved instead.
					if(FLPperp.Max - FLPperp.Min > tinyEpsilon && reachedMinDist == false && allCut == false)
					{
						if((nEnd >= FLPperp.Min && nEnd <= FLPperp.Max)
							|| (nStart >= FLPperp.Min && nStart <= FLPperp.Min) )
						{
							HalveCurvesAndPush(curPPerp, curQPerp, curveStack);
							break;
						}
					}
					// phat is only built from a curve that has not been cut yet. CutDownCurve
					// marks its output IsNew = false, so later clips keep splitting this first
					// distance curve, and intMin and intMax stay in the parameter space of the
					// uncut curP.
					if(curPPerp.IsNew == true)
					{
						phat = new CubicBezier
							(	curPPerp.DistanceFunction[0],
								curPPerp.DistanceFunction[3],
								curPPerp.DistanceFunction[1],
								curPPerp.DistanceFunction[2]			
							);
						
					}
					// Where the convex hull of the distance points crosses Q's band gives the
					// range of parameters (the X values) where P can lie inside the band.
					ArrayList ConvexHull = ZALRERIOMathFunctions.GetConvexHull(curPPerp.DistanceFunction);
					ArrayList intList = new ArrayList();

					foreach(LineD line in ConvexHull)
					{
						intList.AddRange(FLperp.GetIntersections(line));
					}

					if(intList.Count > 0)
					{
						
						// The smallest and largest crossing X become the new interval [intMin,
						// intMax].
						IntersectionResult iRes = (IntersectionResult)intList[0];
						intMin = iRes.intersectionPoint.X;
						iRes = (IntersectionResult)intList[0];
						intMax = iRes.intersectionPoint.X;

						for(int i = 1; i < intList.Count; i++)
						{
							intMin = Math.Min(intMin, ((IntersectionResult)intList[i]).intersectionPoint.X);
							intMax = Math.Max(intMax, ((IntersectionResult)intList[i]).intersectionPoint.X);
						}
						intersected = true;
					}

					// If the clip removed 20% or less, the wider curve is split instead. For
					// example, clipping [0,1] to [0.05,0.9] removes 0.15, which is at most 0.2, so
					// a split follows; clipping to [0.3,0.8] removes 0.5, so clipping goes on.
					if(reachedMinDist == false && allCut == false && intersected == true)
					{
						if((curPPerp.Max - intMax) + (intMin - curPPerp.Min) <= ((curPPerp.Max - curPPerp.Min)*0.2))
						{
							if((curPPerp.Max - curPPerp.Min) > (curQPerp.Max - curQPerp.Min))
								HalveCurvesAndPush(curPPerp, curQPerp, curveStack);
							else
								HalveCurvesAndPush(curQPerp, curPPerp, curveStack);
							break;
						}
					}

					// The curve is re-cut from the uncut curP and phat, rather than from the
					// already-cut curPPerp.
					if(intersected == true)
					{
						curPPerp = CutDownCurve(curPPerp, curP, phat, intMin, intMax);
						curPPerp.Min = intMin;
						curPPerp.Max = intMax;
					}
					// No crossing with the band ends work on this pair without recording anything.
					if(intersected == false)
					{
						break;
					}

					// Roles alternate each pass, so P and Q take turns being clipped.
					if(allCut == false)
					{
						this.Swap(ref curPPerp, ref curQPerp);
						this.Swap(ref curP, ref curQ);
						this.Swap(ref phat, ref qhat);
					}

				}

				// Both intervals have converged, so an intersection is recorded for this pair.
				if((curPPerp.Max - curPPerp.Min) <= epsilon && (curQPerp.Max - curQPerp.Min) <= epsilon)
				{
					// Maps the local Min into the input curve's parameter. For example, AbsMin
					// 0.5, AbsMax 0.75 and Min 0.4 give 0.5 + 0.25 × 0.4 = 0.6.
					double QAbsMin = curPPerp.AbsMin + (curPPerp.AbsMax - curPPerp.AbsMin) * curPPerp.Min;
					double QAbsMax = curQPerp.AbsMin + (curQPerp.AbsMax - curQPerp.AbsMin) * curQPerp.Min;
					curPPerp = CutDownCurve(curPPerp, curP, phat, curPPerp.Min, curPPerp.Max);
					// The two parameters are swapped when needed, so the first one always belongs
					// to P and the second to Q.
					if(curP.OriginalCurve.Equals(P))
					{			
						intersectList.Add(new IntersectionResult(QAbsMin, QAbsMax, new PointD(curPPerp.Start.X, curPPerp.Start.Y)));
					}
					else
					{
						intersectList.Add(new IntersectionResult(QAbsMax, QAbsMin, new PointD(curPPerp.Start.X, curPPerp.Start.Y)));
					}
				}
			}	
			// Fallback when clipping found nothing: shared end points are matched by exact
			// coordinate equality, and up to two results can be added.
			if(intersectList.Count == 0)
			{
				if((P.Start.X == Q.Start.X && P.Start.Y == Q.Start.Y)||
					(P.Start.X == Q.End.X && P.Start.Y == Q.End.Y))
				{
					//point is the start point of P, returning 0 or 1 here is slightly unreliable because either can be end
					//or have a spot in the bezier.
					//if P is the End of Q, return 1;
					//if P is the start of Q, return 0;
					double val = 0;
					if(P.Start.X == Q.End.X)
					{
						if(P.Start.Y == Q.End.Y)
							val = 1;
					}
					// P's start matches Q's start, giving (0, 0), or Q's end, giving (0, 1).
					intersectList.Add(new IntersectionResult(0, val, P.Start));
				}
				if((P.End.X == Q.End.X && P.End.Y == Q.End.Y)||
					(P.End.X == Q.Start.X && P.End.Y == Q.Start.Y))
				{
					//point is the end point of P, returning 0 or 1 here is slightly unreliable because either can be end
					//or have a spot in the bezier.
					//if P is the End of Q, return 1;
					//if P is the start of Q, return 0;
					double val = 1;
					if(P.End.X == Q.Start.X)
					{
						if(P.End.Y == Q.Start.Y)
							val = 0;
					}
					// For example, when P runs (0,0)-(1,1) and Q starts at (1,1), this adds (1, 0)
					// at P's end.
					intersectList.Add(new IntersectionResult(1, val, P.End));
				}
			}
		}


		//Cuts the curve to begin and end at the intMin and intMax. Then creates another curve that tracks its position on the original.

		public CubicBezier CutDownCurve(CubicBezier cutdown, CubicBezier original, CubicBezier originalDistance, double min, double max)
		{
			CubicBezier newCurve = new CubicBezier(original.Start, original.End, original.ControlPoint1, original.ControlPoint2);
			// Split is used here as in HalveCurvesAndPush: it keeps the part before t in the curve
			// and returns the part after it, so first covers [min, 1].
			CubicBezier first = (CubicBezier)(newCurve.Split(min));
			// Rescales max into first's own parameter. For example, min 0.2 and max 0.6 give 0.4 /
			// 0.8 = 0.5, and 0.5 of [0.2, 1] is 0.6, so first ends up covering [min, max].
			first.Split((max - min) / (1 - min)); //third

			double min2 = cutdown.AbsMin;
			double max2 = cutdown.AbsMax;
			
			// IsNew = false stops phat being rebuilt, and WasCut = true makes HalveCurvesAndPush
			// map Min and Max through AbsMin and AbsMax.
			CubicBezier CutCurve = new CubicBezier(first.Start, first.End, first.ControlPoint1, first.ControlPoint2)
			{AbsMin = min2, AbsMax = max2, IsNew = false, OriginalCurve = original.OriginalCurve, WasCut = true
			};

			// The distance curve is cut the same way, so its X values stay parameters on the uncut
			// curve.
			CubicBezier newDistance = new CubicBezier(originalDistance.Start, originalDistance.End, originalDistance.ControlPoint1, originalDistance.ControlPoint2);
					
			first = (CubicBezier)(newDistance.Split(min));
			first.Split((max - min) / (1 - min));

			CutCurve.DistanceFunction[0].X = first.Start.X;
			CutCurve.DistanceFunction[1].X = first.ControlPoint1.X;
			CutCurve.DistanceFunction[2].X = first.ControlPoint2.X;
			CutCurve.DistanceFunction[3].X = first.End.X;

			CutCurve.DistanceFunction[0].Y = first.Start.Y;
			CutCurve.DistanceFunction[1].Y = first.ControlPoint1.Y;
			CutCurve.DistanceFunction[2].Y = first.ControlPoint2.Y;
			CutCurve.DistanceFunction[3].Y = first.End.Y;

			return CutCurve;
		}


		/// <summary>
		/// Splits P at its midpoint and queues each half paired with a copy of Q; the second half
		/// is popped first.
		/// </summary>
		public void HalveCurvesAndPush(CubicBezier P, CubicBezier Q, Stack curveStack)
		{
			CubicBezier Q1, Q2;
			CubicBezier newQ = new CubicBezier(Q.Start, Q.End, Q.ControlPoint1, Q.ControlPoint2);
			
			Q1 = new CubicBezier(P.Start, P.End, P.ControlPoint1, P.ControlPoint2); //First
			Q2 = (CubicBezier)(Q1.Split(0.5)); //Second

			Q1.OriginalCurve = P.OriginalCurve;
			Q2.OriginalCurve = P.OriginalCurve;
			newQ.OriginalCurve = Q.OriginalCurve;

			// Local intervals are halved: Q1 takes [Min, mid] and Q2 takes [mid, Max].
			Q1.Min = P.Min;
			Q1.Max = (P.Max + P.Min) * 0.5;
			Q2.Min = Q1.Max;
			Q2.Max = P.Max;
			
			// For a cut curve, the local interval is first mapped into absolute parameters, then
			// halved. For example, AbsMin 0, AbsMax 0.5, Min 0.2 and Max 0.6 give [0.1, 0.3],
			// split into [0.1, 0.2] and [0.2, 0.3].
			if(P.WasCut == true)
			{
				double min = (P.Min * (P.AbsMax - P.AbsMin)) + P.AbsMin;
				double max = (P.Max * (P.AbsMax - P.AbsMin)) + P.AbsMin;
				//Halve the original abs min and abs max
				Q1.AbsMin = min; 
				Q1.AbsMax = min + ((max - min) * 0.5);

				Q2.AbsMin = Q1.AbsMax;
				Q2.AbsMax = max;
			}
			else
			{
				Q1.AbsMin = P.AbsMin;
				Q1.AbsMax = (P.AbsMax + P.AbsMin) * 0.5;

				Q2.AbsMin = Q1.AbsMax;
				Q2.AbsMax = P.AbsMax;
			}

			// The unsplit curve keeps its local interval, and its absolute range is narrowed the
			// same way when it was cut.
			newQ.Min = Q.Min;
			newQ.Max = Q.Max;
			if(Q.WasCut == true)
			{
				newQ.AbsMin = Q.AbsMin + (Q.AbsMax - Q.AbsMin) * Q.Min;
				newQ.AbsMax = Q.AbsMin + (Q.AbsMax - Q.AbsMin) * Q.Max;
			}
			else
			{
				newQ.AbsMin = Q.AbsMin;
				newQ.AbsMax = Q.AbsMax;
			}
	
			// Pairs go on as (half, other) so that each pop of two gives curP = newQ and curQ = a
			// half.
			curveStack.Push(Q1);
			curveStack.Push(newQ);
			curveStack.Push(Q2);
			curveStack.Push(newQ);
	
		}

		/// <summary>
		/// Exchanges two references; callers swap the working curve, its clipped copy and the
		/// distance curve together, so the three stay matched.
		/// </summary>
		public void Swap(ref CubicBezier obj1, ref CubicBezier obj2)
		{
			CubicBezier temp = obj1;
			obj1 = obj2;
			obj2 = temp;
		}
	}
}
