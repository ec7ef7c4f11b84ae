/*
 * Mirrors the current selection and then joins each original open entity to its mirrored copy.
 * Execute stops with an error when no selected entity is open, runs a CopyAndFlipCommand with an
 * optional mirror value from args[1], and then asks GetOpenEntities for pairs of open entities
 * whose open end vertices lie within 0.012 of each other. Each pair is joined with an
 * AttachEntityCommand, and if the newest editable is then an open entity whose two ends meet, a
 * SelfAttachEntityCommand closes it. Each command is added to the operation history, and after a
 * full run the view is zoomed to the drawing extents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using PartsDesignControl.Localization;

namespace PartsDesignControl.Operation
{
  public class OperationCopyAndFlipRight : Operation
  {
    public OperationCopyAndFlipRight() : base()
    {
    }

    public override OperationType Execute(params object[] args)
    {
      // Stays true unless an open entity is found among the editables of the selected items, so a
      // selection with only closed entities, or with no entities at all, ends in the error below.
      bool hasClosedEntity = true;

      if (GetWorld().GetSelection().Count() > 0)
      {
        foreach (SelectionItem sItem in GetWorld().GetSelection())
        {
          foreach (DrawingItem editable in sItem.GetItem().GetEditables())
          {
            if(editable.GetSelectionItem().IsEntity())
            {
              if(!((Entity)editable).IsClosed())
              {
                hasClosedEntity = false;
              }
            }
          }
        }

        if (hasClosedEntity)
        {
          SetErrorText("At least one selected entity must be open in order to perform a mirror operation.");
          return OperationType.OneTimeOperationError;
        }

        float MirrorTransform = 0;
        if (args.Length >= 2)
        {
          // The cast unboxes args[1], so a caller passing two or more arguments must put a boxed
          // float there; with fewer arguments the mirror value stays 0.
          MirrorTransform = (float)args[1];
        }

        Selection selCopy = GetWorld().GetSelection().Clone();

        global::PartsDesignControl.Command.ICommand command = new global::PartsDesignControl.Command.CopyAndFlipCommand(GetWorld(), GetSettings(),
            GetWorld().GetSelection(), MirrorTransform);
        command.Execute();
        GetHistory().Add(command);
        GetWorld().GetSelection().FireSelectionChangedAddManual();

        // Each element is a DrawingItem array meant to hold an entity and its mirrored partner; an
        // array of one element marks a selection that could not be paired.
        ArrayList openEntitiesList = GetOpenEntities();

        for(int idx = 0; idx< openEntitiesList.Count; idx++ )
        {
          DrawingItem[] openEntities = (DrawingItem[])openEntitiesList[idx];
          // The first array with fewer than two items stops the loop; pairs already attached stay
          // attached, and the final zoom is skipped.
          if(openEntities.Count() < 2)
          {
            MessageBox.Show(PdcLanguageManager.GetMessagesString("Error.Mirror.Invalid", "You are attempting an invalid mirror. Please check the drawing details."), 
              PdcLanguageManager.GetMessagesString("Title.MirroringError","Error in Mirroring"));
            return OperationType.OneTimeOperation;
          }
          Entity firstEntity = (Entity)openEntities[0];
          Entity secondEntity = (Entity)openEntities[1];

          // Both entities are joined at their first vertex, and each vertex is passed along with
          // its parent entity.
          Vertex firstStart = firstEntity.GetVertexAtPosition(0);
          Vertex secondStart = secondEntity.GetVertexAtPosition(0);

          global::PartsDesignControl.Command.AttachEntityCommand attachCommand = new global::PartsDesignControl.Command.AttachEntityCommand(GetWorld(), GetSettings(),
            firstStart.GetParentEntity(), firstStart, secondStart.GetParentEntity(), secondStart);
          GetHistory().Add(attachCommand);
          attachCommand.Execute();
          GetWorld().GetSelection().FireSelectionChangedAddManual();

          Entity selfAttachEntity = null;
          // The result of the attach is read from the end of EditablesList; if a group is there,
          // its first open entity is used instead.
          DrawingItem lastItem = GetWorld().EditablesList[GetWorld().EditablesList.Count - 1];
          if (lastItem is Entity)
          {
            var lastEnt = (Entity)lastItem;
            if (!lastEnt.IsClosed())
            {
              selfAttachEntity = lastEnt;
            }
          }
          else if (lastItem is Group)
          {
            var lastGroup = (Group)lastItem;

            selfAttachEntity = GetOpenEntityInGroup(lastGroup);
          }

          if (selfAttachEntity != null)
          {
            Vertex startVertex = selfAttachEntity.GetVertexAtPosition(0);
            Vertex endVertex = selfAttachEntity.GetVertexAtPosition(selfAttachEntity.VertexCount - 1);

            // When the start still has an ingress but the end has no egress, the start's ingress
            // is cleared before the two ends are compared.
            if ((startVertex.IngressType != VertexType.None) && (endVertex.EgressType == VertexType.None))
            {
              startVertex.IngressType = VertexType.None;
            }

            // The entity is closed only if its ends lie within 0.012 on both axes; for example,
            // ends at (5.000, 2.000) and (5.010, 1.995) qualify.
            if (DoVerticesMatch(startVertex, endVertex))
            {
              global::PartsDesignControl.Command.SelfAttachEntityCommand selfAttach = new global::PartsDesignControl.Command.SelfAttachEntityCommand(
                GetWorld(), GetSettings(), selfAttachEntity, false);
              GetHistory().Add(selfAttach);
              selfAttach.Execute();
            }
          }
        }

        ZoomHelper.ZoomExtents(GetWorld(), GetSettings());
      }
      
      return OperationType.OneTimeOperation;
    }

    /// <summary>
    /// The tolerance is checked on each axis, not as a distance: both |dX| and |dY| must be
    /// strictly below 0.012, so (0, 0) and (0.011, 0.011) match although they are about 0.0156
    /// apart.
    /// </summary>
    private bool DoVerticesMatch(Vertex v1, Vertex v2)
    {
      if (Math.Abs(v1.Position.X - v2.Position.X) < .012)
      {
        if (Math.Abs(v1.Position.Y - v2.Position.Y) < .012)
        {
          return true;
        }
      }
      return false;
    }

    public override string GetName()
    {
      return "Copy And Flip Right";
    }

    public override Operation NewInstance()
    {
      return new OperationCopyAndFlipRight();
    }

    /// <summary>
    /// Builds the list of entity pairs to attach. If one item is selected and the world holds
    /// exactly two drawing items, those two are paired directly. Otherwise each selected entity
    /// found in DrawingItemsList is recorded in firstMatches, and the scan continues for a later
    /// open entity that meets it, which is appended right after it. Groups are reduced to their
    /// first open entity throughout.
    /// </summary>
    private ArrayList GetOpenEntities()
    {
      Selection selection = GetWorld().GetSelection();
      int selCount = GetWorld().DrawingItemsList.Count;
      IList<DrawingItem> worldEntities = GetWorld().DrawingItemsList;
      if ((selection.Count() == 1) && (selCount == 2))//one line entered
      {
        var pair = new ArrayList();
        pair.Add(new DrawingItem[] {
          worldEntities[0] is Group g0 ? GetOpenEntityInGroup(g0) : (Entity)worldEntities[0],
          worldEntities[1] is Group g1 ? GetOpenEntityInGroup(g1) : (Entity)worldEntities[1] });
        return pair;
      }
      ArrayList openEntitiesList = new ArrayList();
      ArrayList usedMatches = new ArrayList();
      ArrayList firstMatches = new ArrayList();//list of the first entity in a pair of matches
      // usedMatches stops a world item from being claimed twice across selected items. The partner
      // check runs before the identity check, so a partner can only come after the selected item
      // in DrawingItemsList order.
      foreach (SelectionItem sItem in selection)
      {
        bool foundEntityMatch = false;
        foreach (var di in worldEntities)
        {
          if (!usedMatches.Contains(di))
          {
            if (foundEntityMatch)
            {
              if (di is Entity de)
              {
                if (!de.IsClosed())
                {
                  // The partner is tested against the most recently recorded first match, which is
                  // the selected entity just found.
                  Entity firstMatch = firstMatches.Count > 0 ? firstMatches[firstMatches.Count-1] as Entity : null;
                  if (firstMatch != null && EntityMatchesReciprocal(firstMatch, de))
                  {
                    firstMatches.Add(di);
                    usedMatches.Add(di);
                    foundEntityMatch = false;
                    break;
                  }
                }
              }
            }
            if (sItem.GetItem().IsEntity())
            {
              if (sItem.GetItem() == (DrawingItem)di) //found matching entity
              {
                if (di is Group g)
                {
                  Entity newFirstMatch = GetOpenEntityInGroup(g);
                  if (newFirstMatch != null)
                  {
                    firstMatches.Add(newFirstMatch);
                    usedMatches.Add(di);
                    foundEntityMatch = true;
                  }
                }
                else if (di is Entity de && !de.IsClosed())
                {
                  firstMatches.Add(de);
                  usedMatches.Add(di);
                  foundEntityMatch = true;
                }
              }
            }
          }
        }
      }
      // With more than two candidates, pairs are formed greedily. The first remaining entity is
      // taken and removed, and the first later entity that meets it completes the pair. An entity
      // with no partner is dropped, and at most Count/2 pairs are made; five candidates give at
      // most two pairs.
      if (firstMatches.Count > 2)
      {
        int maxLoop = firstMatches.Count / 2;
        int loop = 0;
        while (loop < maxLoop && firstMatches.Count > 0)
        {
          bool foundPair = false;
          DrawingItem[] pair = new DrawingItem[2];
          foreach (DrawingItem di in (ArrayList)firstMatches.Clone())
          {
            if (di is Entity de)
            {
              if (!foundPair)
              {
                foundPair = true;
                pair[0] = di;
                firstMatches.Remove(di);
              }
              else if (foundPair && EntityMatchesReciprocal((Entity)pair[0], de))
              {
                pair[1] = di;
                firstMatches.Remove(di);
                foundPair = false;
                openEntitiesList.Add(pair);
                loop++;
                break;
              }
            }
          }
        }
        return openEntitiesList;
      }
      else if (firstMatches.Count == 2)
      {
        // With exactly two candidates, they are paired without the reciprocal test.
        var pair = new ArrayList();
        pair.Add(new DrawingItem[] { (Entity)firstMatches[0], (Entity)firstMatches[1] });
        return pair;
      }
      // Zero or one candidate gives a one-item array, which Execute reports as an invalid mirror.
      var single = new ArrayList();
      single.Add(new DrawingItem[] { worldEntities[0] is Group group ? GetOpenEntityInGroup(group) : (Entity)worldEntities[0] });
      return single;
    }

    /// <summary>
    /// Two entities match when they have the same vertex count and any open vertex of one lies
    /// within the 0.012 tolerance of any open vertex of the other.
    /// </summary>
    private bool EntityMatchesReciprocal(Entity firstMatch, Entity di)
    {
      if (firstMatch.VertexCount == di.VertexCount)
      {
        ArrayList firstVerticies = GetOpenVertices(firstMatch);
        ArrayList secondVerticies = GetOpenVertices(di);
        foreach (Vertex v1 in firstVerticies)
        {
          foreach (Vertex v2 in secondVerticies)
          {
            if (DoVerticesMatch(v1, v2))
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// An open vertex lacks an ingress or an egress link, which makes it an end of an open path.
    /// </summary>
    private ArrayList GetOpenVertices(Entity firstMatch)
    {
      ArrayList openVertices = new ArrayList();
      foreach(Vertex vertex in firstMatch.myVerticies)
      {
        if ((vertex.EgressType == VertexType.None) || (vertex.IngressType == VertexType.None))
        {
          openVertices.Add(vertex);
        }
      }

      return openVertices;
    }
    /// <summary>
    /// Returns the first open entity among the group's selection items in enumeration order, or
    /// null when every member entity is closed or there is none.
    /// </summary>
    private Entity GetOpenEntityInGroup(Group group)
    {
      Entity entity = null;
      foreach (SelectionItem selItem in group.GetSelection())
      {
        if (selItem.GetItem() is Entity tmpEntity)
        {
          if (!tmpEntity.IsClosed())
          {
            return tmpEntity;
          }
        }
      }
      return entity;
    }
  }
}
