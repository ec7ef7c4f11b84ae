/*
 * Hands the removal of guide entities to a PurgeGuideEntitiesCommand built from the drawing and
 * settings, runs it once and records it in the history.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Removes the guide entities.
    /// </summary>
    public class OperationPurgeGuideEntities : Operation
    {
        #region Methods - Public
        public OperationPurgeGuideEntities()
        {
        }

        public override Operation NewInstance()
        {
            return new OperationPurgeGuideEntities();
        }

        public override string GetName()
        {
            return "Purge Guide Entities";
        }

        public override OperationType Execute(params object[] args)
        {
            ICommand cmd = new PurgeGuideEntitiesCommand(GetWorld(), GetSettings());
            cmd.Execute();
            GetHistory().Add(cmd);
            // One-time, so the tool does not stay active.
            return OperationType.OneTimeOperation;
        }
        #endregion
    }
}
