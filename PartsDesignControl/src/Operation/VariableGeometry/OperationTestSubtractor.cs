/*
 * Subtracts one clicked entity from another. Left clicks pick entities by hit-testing: the first
 * one hit becomes the major and the next one hit becomes the minor. Once both are set, MouseDown
 * runs the subtraction, replaces the two originals with the resulting entities and clears the
 * picks. A right click clears the picks instead.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows.Forms;

// ReSharper disable LocalizableElement
namespace PartsDesignControl.Operation.VariableGeometry
{
    public class OperationTestSubtractor : Operation
    {
        /// <summary>
        /// The picked entities: mMajor is kept and mMinor is subtracted from it, with null meaning
        /// not picked yet.
        /// </summary>
        private Entity mMajor;
        private Entity mMinor;

        public OperationTestSubtractor() : base()
        {

        }

        public override Operation NewInstance()
        {
            return new OperationTestSubtractor();
        }
        public override void MouseDown(DrawingSettings settings, Drawing m)
        {
            MouseDragInfo mouse = GetMouse();
            if(mouse.Button == MouseButtons.Right)
            {
                mMajor = null;
                mMinor = null;
            }
            else if (mMajor == null || mMinor == null)
            {
                // Hit-tests the editables of every world item. The first entity hit fills mMajor,
                // and each later entity hit, even in the same click, overwrites mMinor, so one
                // click over overlapping entities can set both.
                foreach (DrawingItem item in GetWorld())
                {
                    foreach (DrawingItem itemChild in item.GetEditables())
                    {
                        SelectionItem sel = null;

                        SelectionItem selItem = itemChild.HitTest(mouse.CurrentPoint.X, mouse.CurrentPoint.Y);
                        if (selItem != null)
                        {
                            sel = selItem;
                        }
                        else
                        {
                            continue;
                        }

                        if (sel.IsEntity())
                        {
                            if (mMajor == null)
                            {
                                mMajor = (Entity)sel.GetItem();
                            }
                            else
                            {
                                mMinor = (Entity)sel.GetItem();
                            }
                        }
                    }
                }
            }

            if (mMajor != null && mMinor != null)
            {
                // This runs in the same click that completes the pair. Both originals leave the
                // world, each entity in ModifiedEntities is added, and no command is recorded in
                // history.
                var dsm = new Command.VariableGeometry.DrawingPathContourSubtractor(m, mMajor);
                dsm.AddSubtractionEntity(mMinor);
                dsm.SubtractEntity();
                GetWorld().Remove(mMajor);
                GetWorld().Remove(mMinor);
                foreach (DrawingItem ent in dsm.ModifiedEntities)
                {
                    GetWorld().AddDrawingItem(ent);
                }
                mMajor = null;
                mMinor = null;
            }
        }

        /// <summary>
        /// Does no work; the subtraction happens only in MouseDown.
        /// </summary>
        public override Operation.OperationType Execute(params object[] args)
        {
            return Operation.OperationType.PersistentOperation;
        }
        public override string GetName()
        {
            return "Subtractor";
        }
    }
}
