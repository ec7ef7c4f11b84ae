/*
 * Loads binary XPL drawing data into the world, either as one undoable nested command or as direct
 * additions, and can select what was read. Execute does no work, so callers use ReadDrawing after
 * the operation has been initialized, since it relies on the mouse, settings, world and history
 * accessors. The parser fills a temporary list first, so nothing reaches the world if parsing
 * fails or throws.
 */
using PartsDesignControl.Command;
using System.Collections;

namespace PartsDesignControl.Operation.IO
{
    public class OperationReadXPL : Operation
    {
        public OperationReadXPL() : base()
        {
        }

        public override OperationType Execute(params object[] args)
        {
            return OperationType.OneTimeOperation;
        }

        public OperationType ReadDrawing(BinaryReader r, float factor, bool makeItemSelected, bool asUndoable)
        {
            NestedCommandCommand subcommands = new NestedCommandCommand();

            ArrayList temp = new ArrayList();   // This will hold our DrawingItems until we can decide what to do with them

            XPLParser xplp = new XPLParser();
            xplp.Initialize(GetMouse(), GetSettings(), GetWorld());
            try
            {
                // Any result other than OneTimeOperation stops before anything is added and
                // returns the parser's result and error text.
                var result = xplp.ReadDrawing(r, temp, factor, false);
                if (result != OperationType.OneTimeOperation)
                {
                    SetErrorText(xplp.GetErrorText());
                    return result;
                }
            }
            catch (EndOfStreamException)
            {
                // A truncated stream surfaces as EndOfStreamException; it and any other exception
                // become OneTimeOperationError with a message.
                SetErrorText("Error reading XPL data: The data is incomplete or corrupted.");
                return OperationType.OneTimeOperationError;
            }
            catch (Exception ex)
            {
                SetErrorText("Error reading XPL data: " + ex.Message);
                return OperationType.OneTimeOperationError;
            }

            foreach (DrawingItem di in temp)
            {
                if (asUndoable)
                {
                    // Each item is added through its own command, which is executed at once and
                    // collected in subcommands; the size filter below does not apply on this path.
                    AddDrawingItemToDrawingCommand aditdc = new(GetWorld(), di);
                    subcommands.AddCommand(aditdc);
                    aditdc.Execute();
                }
                else
                {
                    // Skip anything super small, since that's likely a mistake.
                    if (di is Entity)
                    {
                        Entity e = (Entity)di;
                        RectangleF rect = e.GetBoundingRectangle();
                        // Entities are skipped only when both width and height are below 0.03125:
                        // an entity 0.02 by 0.5 is kept, while one 0.02 by 0.01 is dropped.
                        if (rect.Width < 0.03125f)
                        {
                            rect = e.GetBoundingRectangle();
                            if (rect.Height < 0.03125f)
                            {
                                continue;
                            }
                        }
                    }

                    GetWorld().Add(di);
                }
            }

            if (makeItemSelected)
            {
                foreach (DrawingItem di in temp)
                {
                    GetWorld().AddEditable(di);
                    GetSettings().GetColorizer().SetColor(di.GetSelectionItem(), GetSettings().GetColorizer().GetSelectedEntityColor());
                    GetWorld().GetSelection().Add(di.GetSelectionItem(), true);
                }
            }
            if (asUndoable)
            {
                // The nested command is recorded once, so a single undo removes every item from
                // this read.
                GetHistory().Add(subcommands);
            }

            return OperationType.OneTimeOperation;
        }

        public override String GetName()
        {
            return "Read XPL";
        }

        public override Operation NewInstance()
        {
            return new OperationReadXPL();
        }
    }
}
