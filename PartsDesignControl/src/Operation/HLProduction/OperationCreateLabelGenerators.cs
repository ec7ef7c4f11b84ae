/*
 * Replaces the world's label generators with a fixed list: coverage abbreviation, order id, part
 * number, part count and defective dimensions, each built with its own string argument. A single
 * argument equal to "use full coverages" puts a coverage generator ahead of them.
 */
using PartsDesignControl.EntityLabeling;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationCreateLabelGenerators.
	/// </summary>
	public class OperationCreateLabelGenerators : Operation
	{
        #region Constructors

		public OperationCreateLabelGenerators()
        {
		}

        #endregion

        #region Operation Overrides

        public override Operation.OperationType Execute( params object[] args )
		{
			GetWorld().ClearLabelGenerators();

		    // With any other argument count the cast is skipped. The match must be exact and
		    // case-sensitive.
		    if (args.Length == 1 && (string) args[0] == "use full coverages")
		    {
                GetWorld().AddLabelGenerator(new CoverageLabelGenerator(" "));
		    }

			GetWorld().AddLabelGenerator( new CoverageAbbreviationLabelGenerator( " " ) );
			GetWorld().AddLabelGenerator( new OrderIdLabelGenerator("\n") );
			GetWorld().AddLabelGenerator( new PartNumberLabelGenerator( ":" ) );
			GetWorld().AddLabelGenerator( new PartCountLabelGenerator( "" ) );
			GetWorld().AddLabelGenerator( new DefectiveEntityDimensionsLabelGenerator( "\n" ) );
            return OperationType.OneTimeOperation;
        }

        public override Operation NewInstance()
		{
			return new OperationCreateLabelGenerators();
		}

        public override string GetName()
		{
			return "Create Headlight Label Generators";
		}

		#endregion
	}
}
