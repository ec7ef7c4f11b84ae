/*
 * Collects the selected groups into one UnGroupCommand; when at least one group was found, the
 * command runs and is added to the history as a single command. The operation ends as a one-time
 * operation either way.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Ungroups the selected groups.
    /// </summary>
    public class OperationUnGroup : Operation
    {
        public OperationUnGroup()
        {
        }

        public override string GetName()
        {
            return "UnGroup";
        }

        public override Operation NewInstance()
        {
            return new OperationUnGroup();
        }

        public override OperationType Execute(params object[] args)
        {
            UnGroupCommand c = new UnGroupCommand(GetWorld(), GetSettings());
            int groups = 0;
            foreach (SelectionItem item in GetWorld().GetSelection())
            {
                if (item.IsGrouping())
                {
                    c.AddGrouping((Group)item.GetItem());
                    groups++;
                }
            }

            // With no group selected, nothing runs and no empty command reaches the history.
            if (groups > 0)
            {
                c.Execute();
                GetHistory().Add(c);
            }

            return OperationType.OneTimeOperation;
        }
    }
}
