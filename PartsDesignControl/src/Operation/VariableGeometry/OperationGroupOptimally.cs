using System;
using System.Drawing;
using System.Collections;

using PartsDesignControl.Command;

namespace PartsDesignControl.Operation.VariableGeometry
{
	/// <summary>
	/// Summary description for OperationGroupOptimally.
	/// </summary>
	public class OperationGroupOptimally : Operation
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public OperationGroupOptimally()
		{
			//nothing to do
		}


		/// <summary>
		/// And here's the tricky bit... find a way to group all the holes... and bumpers... together...
		/// </summary>
		public override Operation.OperationType Execute(params object[] args)
		{
			// Collects the ungroup step and every new group into one undo entry.
			NestedCommandCommand ncCmd = new NestedCommandCommand();
			UnGroupCommand ungrouper = new UnGroupCommand(GetWorld(), GetSettings());

			GetWorld().GetSelection().RemoveAll(true);
			GetWorld().RemoveAllEditable();

			//First of all ungroup all the groups...
			int groupCount = 0;
			// Groups are only collected here; the ungroup runs after the loop, so the world does
			// not change while it is enumerated.
			foreach(DrawingItem di in GetWorld())
			{
				if ( di is Group )
				{
					ungrouper.AddGrouping((Group) di);
					groupCount++;
				}
			}		

			// With no groups, the ungrouper is neither executed nor recorded.
			if ( groupCount > 0 )
			{
				ncCmd.AddCommand(ungrouper);
				ungrouper.Execute();
			}

			ArrayList listGrouping = new ArrayList();

			//Now make new groups...
			foreach(DrawingItem di in GetWorld())
			{
				if ( di.IsEntity() && !((Entity) di).GuideEntity )
				{
					string coverageName = GetSettings().LookupCoverage(((Entity) di).CoverageId);
					if ( coverageName != null )
					{
						if (coverageName.Equals("Bumper") || coverageName.Equals("Hood"))
						{
							Entity eBumperOrFin = (Entity) di;
							RectangleF eBumperOrFinBnds = eBumperOrFin.GetBoundingRectangle(true);
							// Inflate grows each side by 4, so a 10 x 20 box becomes 18 x 28
							// centred on the same point.
							eBumperOrFinBnds.Inflate(new SizeF(4,4));
							Selection selOnlyOne = new Selection();
							selOnlyOne.Add(eBumperOrFin.GetSelectionItem(), true);

							//Run every other drawing item to see if it is within the bounds of this bumper
							foreach(DrawingItem di2 in GetWorld())
							{
								if (( di != di2 ) && ( di2.IsEntity() ) && !((Entity) di2).GuideEntity)
								{
									string coverageName2 = GetSettings().LookupCoverage(((Entity) di2).CoverageId);
									// Any coverage whose name contains "Hole" (case-sensitive)
									// counts.
									if ((coverageName2 != null) && (coverageName2.IndexOf("Hole") >=0))
									{
										RectangleF diBnds = di2.GetBoundingRectangle(true);

										if (( eBumperOrFinBnds. Contains(diBnds)) ||
											( eBumperOrFinBnds.IntersectsWith(diBnds)))
											selOnlyOne.Add(di2.GetSelectionItem(), true);
									}
								}
							}//end for each drawing item

							// The selection always holds the bumper or hood itself, so a group
							// needs at least one hole next to it.
							if ( selOnlyOne.Count() > 1 )
							{
								// Group commands are only built during the scan and run after it,
								// so the world is not regrouped while it is enumerated.
								GroupCommand gcmd = new GroupCommand(GetWorld(), GetSettings(), selOnlyOne);
								listGrouping.Add(gcmd);
							}
						}//End if coverage name == Bumper
					}//end if coverageName != null
				}//End if di.IsEntity()
			}//End for each drawing item


			//Iterate our entire group command list
			foreach(GroupCommand gcmd in listGrouping)
			{
				gcmd.Execute();
				ncCmd.AddCommand(gcmd);
			}
			

			// Recorded even when it holds no commands.
			GetHistory().Add(ncCmd);

			//Done - unselect everything, had trouble when we didn't do this, something wasn't hit tested
			GetWorld().GetSelection().RemoveAll(true);
			GetWorld().RemoveAllEditable();

            return OperationType.OneTimeOperation;
		}



		public override Operation NewInstance()
		{
			return new OperationGroupOptimally();
		}

		public override string GetName()
		{
			return "Group Optimally";
		}
	}
}
