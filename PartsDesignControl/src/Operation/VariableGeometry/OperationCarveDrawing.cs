using System;
using PartsDesignControl.Command;
using PartsDesignControl.Command.VariableGeometry;
using System.Collections;
using System.Drawing;
using PartsDesignControl.Operation.DrawingPathOperations;
using PartsDesignControl.DrawingPathLib;
using PartsDesignControl.DrawingPathLib.Boolean;



namespace PartsDesignControl.Operation.VariableGeometry
{
	/// <summary>
	/// Summary description for OperationCarveDrawing.
	/// </summary>
	
	public class OperationCarveDrawing : Operation
	{
		Selection mSelection;
		
		public OperationCarveDrawing() : base()
		{
			//Nothing to do
		}

		/// <summary>
		/// args: [0] Selection (else the current selection), [1] ArrayList that receives results,
		/// [2] step size as a boxed float (an int or double throws on unboxing). [2] is only read
		/// when [1] is also given.
		/// </summary>
		public override Operation.OperationType Execute(params object[] args)
		{
			//Need the current selection
			if (args.Length < 1)
				mSelection = GetWorld().GetSelection();
			else
				mSelection = (Selection) args[0];

			//Carve step size
			float carveStepSize = 3;
			if (args.Length > 2)
				carveStepSize = (float)args[2];


			//Build entity output
			ArrayList newEntities = null;
			bool clearWorld = false;
			if (args.Length > 1)
					newEntities = (ArrayList) args[1];
			else
			{
				newEntities =  new ArrayList();
				clearWorld = true;
			}
			
			foreach(SelectionItem item in mSelection)
			{
				DrawingItem seldi = item.GetItem();
				if ( seldi is Entity )
				{
					Entity sele = (Entity) seldi;					
					newEntities.AddRange(CarveEntity(sele, carveStepSize));
				}
				else
				{
					// Every non-Entity selection item must be a Group; only its direct Entity
					// editables are carved.
					Group selg = (Group) seldi;
					foreach ( DrawingItem di in selg.GetEditables() )
					{
						if ( di.IsEntity() )
						{
							Entity sele = (Entity) di;
							newEntities.AddRange(CarveEntity(sele, carveStepSize));
						}
					}
				}
			}
			
			// With no output list, the world is emptied and then holds only the carved entities;
			// unselected items are removed too.
			if (clearWorld)
			{
				GetWorld().ClearAll();
				foreach(Entity e in newEntities)
					GetWorld().Add(e);
			}


			return OperationType.OneTimeOperation;
		}


		private ArrayList CarveEntity(Entity e, float stepSize)
		{
			System.Drawing.RectangleF rect = e.GetBoundingRectangle(true);
			// Adds 10 above and below so each cutter reaches past the entity's top and bottom.
			rect.Inflate(0, 10);

			//Convert the entity to it's path representation
			OperationConvertToDrawingPath opConvert = new OperationConvertToDrawingPath();
            opConvert.Initialize(GetMouse(), GetWorld());
		
				
			//Process
			float curX = rect.Left + 0.5f;
			// The last cutter starts past the right edge. E.g. Left 0, Right 10, step 3: cuts at
			// 0.5, 3.5, 6.5, 9.5, 12.5; 15.5 exceeds 13.1 and stops.
			float stopX = rect.Right + stepSize+0.1f;


			ArrayList totalPolyResults = new ArrayList() ;
			ArrayList toBeProcessed = new ArrayList();
			toBeProcessed.Add(opConvert.ConvertToPath(e));
			ArrayList unusedContours = new ArrayList();

			while (curX <= stopX)
			{
				//Entity that we cut with, and sets up our start
				Entity cutFinDesign;
				// The cutter is the full width starting at curX, so it covers everything right of
				// curX.
				cutFinDesign  = CreateRectangle(new PointF(curX, rect.Bottom),
												rect.Size) ;
				//Add our new fin design to the path
				DrawingPathObject cutFinDesignDPO = opConvert.ConvertToPath(cutFinDesign);
				toBeProcessed.Add(cutFinDesignDPO);

				//Create our boolean operator with only subtraction comparison
				PolygonComparison mcalc = new PolygonComparison();
				mcalc.ExcludeMixedEdges(true, cutFinDesignDPO);

				//Take in previous resultes from previous calculation and add into our calc
				if (unusedContours.Count > 0)
				{
					foreach (Contour c in unusedContours)
						mcalc.AddContour(c);
					unusedContours.Clear();
				}

				//Do booleans	
				PolygonMergeResult booleanResult;

				booleanResult = mcalc.ProcessPaths(toBeProcessed);			
				// Cleared so the original path is compared only once; later steps compare the new
				// cutter with the intersection contours carried over from the step before.
				toBeProcessed.Clear();

				//Process subinterections for creating finished results	
				foreach (PolygonMergeResult.ComparisonResult pcr in booleanResult.Subtractions)
				{
					foreach(Object parentOb in pcr.Parents)
					{
						// Pieces whose parent is the cutter itself are not kept.
						if (((DrawingPathObject) parentOb).Parent != cutFinDesign)
						{
							totalPolyResults.Add(pcr.DrawingPath);
						}
					}

				}
			
				//No more subtractions, now add previous intersections to the next one
				foreach (PolygonMergeResult.ComparisonResult pcr in booleanResult.Intersections)
				{
					unusedContours.Add(pcr.AssociatedContour);
				}
				
				curX+= stepSize;
			}

			//All done, cut stuf								
			return ConvertAllToEntities(totalPolyResults);
		}


		/// <summary>
		/// Converts all 'dps' into entities
		/// </summary>
		/// <returns></returns>
		ArrayList ConvertAllToEntities(ArrayList dps)
		{
			ConvertDrawingPathToEntity convToEnt = new ConvertDrawingPathToEntity();
            convToEnt.Initialize(GetMouse(), GetWorld());
			ArrayList tempIn = new ArrayList();
			ArrayList tempOut = new ArrayList();
			foreach (DrawingPathObject d in dps)
				tempIn.Add(d);

			convToEnt.Execute(tempIn, tempOut, true);
			
			return tempOut;
		}
		



		/// <summary>
		/// loc is the corner at the larger Y; the rectangle extends toward smaller Y by the height.
		/// </summary>
		Entity CreateRectangle(PointF loc, SizeF size)
		{
			Entity newEnt = new Entity(GetSettings());
			newEnt.AddVertex(new Vertex(newEnt, loc.X, loc.Y));
			newEnt.AddVertex(new Vertex(newEnt, loc.X+size.Width, loc.Y));
			newEnt.AddVertex(new Vertex(newEnt, loc.X+size.Width, loc.Y-size.Height));
			newEnt.AddVertex(new Vertex(newEnt, loc.X, loc.Y-size.Height));
			newEnt.Loop();
			return newEnt;
		}



		public override Operation NewInstance()
		{
			return new OperationCarveDrawing();
		}

		public override string GetName()
		{
			return "Carve Drawing";
		}
	}
}
