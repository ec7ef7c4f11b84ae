/*
 * Cuts a shaped region out of drawing entities that have CurveHood edges, then tidies the new cut
 * lines, all as one undoable command. Go gathers every non-guide entity with CurveHood segments
 * and asks the creator for one subtraction shape spanning their combined horizontal extent. It
 * moves a copy of that shape onto each source entity, and onto other entities lying inside a
 * source, and cuts them with SkiaContourSubtractor. The results then pass through three static
 * stages in a fixed order: TagCutLineEdges marks edges lying on a subtraction boundary as
 * CurveHood, MergeNearCoincidentCurveHoodVertices joins near-duplicate vertices, and
 * FilletCutLineCorners rounds tagged corners when the creator asks for rounded corners. Execute
 * runs Go once, caches the lists of replaced and new items, and swaps them in the drawing.
 * Unexecute swaps them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace PartsDesignControl.Command.VariableGeometry.TrailingEdge
{
	/// <summary>
	/// Holds both the items it removes and the items it adds, so Execute and Unexecute can be
	/// replayed without recomputing any geometry.
	/// </summary>
	public class TrailingEdgeSubtractionCommand: ICommand
	{
		#region Constants

		/// <summary>
		/// Standard control point factor for the bezier arc approximation of a 90-degree circle.
		/// </summary>
		private const float K_BEZIER = 0.5522848f;

		/// <summary>
		/// Maximum distance between array endpoints to be considered a silhouette reveal junction.
		/// </summary>
		private const float NEAR_COINCIDENT_THRESHOLD = 0.15f;

		#endregion

		#region Private Member Data

		/// <summary>
		/// Supplies the subtraction shape through GetEntity. Go also tests whether it is a
		/// CutDownEntity or a CurvedHoodEntity to read the corner-rounding settings.
		/// </summary>
		private ISubtractedEntityCreator mCreator;

		private DrawingSettings mSettings;

		private Drawing mWorld;

		/// <summary>
		/// Items that Execute removes from the drawing and Unexecute puts back. Each is either a
		/// source entity, or its whole Group when it has one, or a contained entity that was cut
		/// separately.
		/// </summary>
		private ArrayList mOriginalEntities;

		/// <summary>
		/// Items that Execute adds: loose Entity results, and Group objects built from grouped
		/// results. The post-processing passes in Go edit the entities inside both kinds.
		/// </summary>
		private ArrayList mNewEntities;

		/// <summary>
		/// Set at the end of Go so that repeated Execute calls reuse the same result objects
		/// instead of cutting again.
		/// </summary>
		private bool mComputedNewEntities;

		#endregion

		#region Construction
		public TrailingEdgeSubtractionCommand(Drawing world, DrawingSettings settings, ISubtractedEntityCreator creator)
		{
			mWorld = world;
			mSettings = settings;
			mOriginalEntities = new ArrayList();
			mNewEntities = new ArrayList();
			mComputedNewEntities = false;
			mCreator = creator;
		}
		#endregion

		/// <summary>
		/// Fills mOriginalEntities and mNewEntities; Execute is what applies them to the drawing.
		/// </summary>
		private void Go()
		{
			ArrayList masterCurveSegments = new ArrayList();
			// minY starts low and is raised with Math.Max, so it ends as the largest CurveHood
			// start-vertex Y. minX and maxX start at opposite extremes so that the first point
			// replaces them.
			float minY = -1000;
			float minX = 1000;
			float maxX = -1000;

			foreach (DrawingItem worldItem in mWorld)
			{
				foreach (DrawingItem editable in worldItem.GetEditables())
				{
					Entity entity = editable as Entity;
					if (entity != null && !entity.GuideEntity)
					{
						MasterCurveEntitySegment curveHoodSegment = null;
						foreach (EntitySegment segment in entity.GetSegments())
						{
							// Only segments whose start vertex leaves as CurveHood count, and the
							// extents below come from these alone.
							if (segment.GetStartVertex().EgressType == VertexType.CurveHood)
							{
								// Built from the entity's placement followed by its artwork
								// placement, then used to map both segment endpoints into the
								// coordinates named artwork space, so that extents from different
								// entities can be compared.
								global::PartsDesignControl.Operation.Artwork.ArtworkDeltaCalculator translator =
									new global::PartsDesignControl.Operation.Artwork.ArtworkDeltaCalculator(
									entity.EntityPosition,
									entity.EntityVector,
									entity.ArtworkPosition,
									entity.ArtworkVector);
								translator.Calculate();

								PointF startVertexArtworkSpace =
									translator.TransformPoint(
										entity.ArtworkPosition,
										segment.GetStartVertex().Position);

								PointF endVertexArtworkSpace =
									translator.TransformPoint(
										entity.ArtworkPosition,
										segment.GetEndVertex().Position);

								minX = Math.Min(minX, startVertexArtworkSpace.X);
								maxX = Math.Max(maxX, endVertexArtworkSpace.X);

								// One MasterCurveEntitySegment is made per entity, on its first
								// CurveHood segment. Later segments of the same entity only widen
								// its range.
								if (curveHoodSegment == null)
								{
									curveHoodSegment = new MasterCurveEntitySegment(entity);
									masterCurveSegments.Add(curveHoodSegment);
								}

								// Both endpoints feed both bounds, so a segment that runs right to
								// left still widens the range correctly.
								curveHoodSegment.LeftMostX = Math.Min(curveHoodSegment.LeftMostX, startVertexArtworkSpace.X);
								curveHoodSegment.RightMostX = Math.Max(curveHoodSegment.RightMostX, startVertexArtworkSpace.X);
								curveHoodSegment.LeftMostX = Math.Min(curveHoodSegment.LeftMostX, endVertexArtworkSpace.X);
								curveHoodSegment.RightMostX = Math.Max(curveHoodSegment.RightMostX, endVertexArtworkSpace.X);

								minY = Math.Max(minY, startVertexArtworkSpace.Y);
							}
						}
					}
				}
			}

			// Extract corner radius settings from the creator
			bool hasRoundedCorners = false;
			// Filleting is turned on only when UseRoundedCorners is set with a positive radius.
			// Any other creator type leaves hasRoundedCorners false.
			float cornerRadius = 0;
			CutDownEntity cutDownCreator = mCreator as CutDownEntity;
			if (cutDownCreator != null && cutDownCreator.UseRoundedCorners && cutDownCreator.CornerRadius > 0f)
			{
				hasRoundedCorners = true;
				cornerRadius = cutDownCreator.CornerRadius;
			}
			else
			{
				CurvedHoodEntity curvedHoodCreator = mCreator as CurvedHoodEntity;
				if (curvedHoodCreator != null && curvedHoodCreator.UseRoundedCorners && curvedHoodCreator.CornerRadius > 0f)
				{
					hasRoundedCorners = true;
					cornerRadius = curvedHoodCreator.CornerRadius;
				}
			}

			// Collect the translated subtraction entities so they're available for edge tagging and filleting
			List<Entity> allSubtractionEntities = new List<Entity>();

			// With no CurveHood segments nothing is cut: both lists stay empty and Execute changes
			// nothing.
			if (masterCurveSegments.Count > 0)
			{
				foreach (MasterCurveEntitySegment seg in masterCurveSegments)
				{
					minX = Math.Min(minX, seg.LeftMostX);
					maxX = Math.Max(maxX, seg.RightMostX);
				}

				// The segments are sorted by LeftMostX before being passed to the creator. The
				// creator is given two points on one horizontal line at the Y found above, running
				// from minX to maxX.
				masterCurveSegments.Sort(new LeftMostSorter());
				Entity subtractionEntity = mCreator.GetEntity(masterCurveSegments, mSettings, new PointF(minX, minY), new PointF(maxX, minY));

				// Debug aid that puts the raw subtraction shape into the drawing so it can be
				// seen.
				if (PDCDebugConditions.IsConditionSet("AddEntityToSubtract"))
				{
					mWorld.Add(subtractionEntity);
				}

				// An empty shape produces no cut at all.
				if (subtractionEntity.myVerticies.Count > 0)
				{
					// Seeds the set with every source entity, so the later scan of the whole
					// drawing never cuts a source a second time.
					HashSet<Entity> usedEntities = new HashSet<Entity>();
					foreach (MasterCurveEntitySegment sourceSegment in masterCurveSegments)
					{
						usedEntities.Add(sourceSegment.Entity);
					}

					int curveCounter = 0;
					foreach (MasterCurveEntitySegment sourceSegment in masterCurveSegments)
					{
						// Built with the artwork placement first and the entity placement second,
						// the reverse of the first pass. Its Translation and RotationAngle move
						// the shared shape from that common space onto this source entity.
						global::PartsDesignControl.Operation.Artwork.ArtworkDeltaCalculator artworkTranslator =
							new global::PartsDesignControl.Operation.Artwork.ArtworkDeltaCalculator(
							sourceSegment.Entity.ArtworkPosition,
							sourceSegment.Entity.ArtworkVector,
							sourceSegment.Entity.EntityPosition,
							sourceSegment.Entity.EntityVector);
						artworkTranslator.Calculate();

						// Each source gets its own clone, because the translate and rotate below
						// change the clone in place through a Selection.
						Entity translatedSubtractionEntity = (Entity)subtractionEntity.Clone(mSettings);
						Selection subtractionEntitySelection = new Selection();
						subtractionEntitySelection.Add(translatedSubtractionEntity.GetSelectionItem(), true);
						subtractionEntitySelection.Translate(artworkTranslator.Translation.X, artworkTranslator.Translation.Y);
						subtractionEntitySelection.RotateAt(sourceSegment.Entity.EntityPosition, artworkTranslator.RotationAngle);
						allSubtractionEntities.Add(translatedSubtractionEntity);

						// When the source is in a Group, the whole group is swapped out. Its other
						// members are marked used and handed to the subtractor as additional
						// entities, so they are handled together with the source and not by the
						// later scan.
						Group grp = GroupHelper.GetGroupContainingEntity(mWorld, sourceSegment.Entity);

						if (grp != null)
						{
							mOriginalEntities.Add(grp);
							foreach (DrawingItem di in grp.GetEditables())
							{
								Entity editableEntity = di as Entity;
								if (editableEntity != null && editableEntity != sourceSegment.Entity)
								{
									usedEntities.Add(editableEntity);
								}
							}
						}
						else
						{
							mOriginalEntities.Add(sourceSegment.Entity);
						}

						SkiaContourSubtractor subtractor = new SkiaContourSubtractor(mWorld, sourceSegment.Entity);

						if (grp != null)
						{
							foreach (DrawingItem di in grp.GetEditables())
							{
								Entity editableEntity = di as Entity;
								if (editableEntity != null && editableEntity != sourceSegment.Entity)
								{
									subtractor.AddAdditionalEntity(editableEntity);
								}
							}
						}

						subtractor.AddSubtractionEntity(translatedSubtractionEntity);

						subtractor.SubtractEntity();

						// Non-null only for grouped sources. Their results collect here and become
						// one new Group after the scan, which keeps the group together.
						Selection alteredEntitiesSelection = null;

						if (grp != null)
						{
							alteredEntitiesSelection = new Selection();
						}

						if (subtractor.ModifiedEntities.Count > 0)
						{
							foreach (Entity modifiedEntity in subtractor.ModifiedEntities)
							{
								// Results inherit the source's placement and CoverageId, so later
								// cuts and the artwork transforms treat them like the original.
								modifiedEntity.EntityPosition = sourceSegment.Entity.EntityPosition;
								modifiedEntity.EntityVector = sourceSegment.Entity.EntityVector;
								modifiedEntity.ArtworkPosition = sourceSegment.Entity.ArtworkPosition;
								modifiedEntity.ArtworkVector = sourceSegment.Entity.ArtworkVector;
								modifiedEntity.CoverageId = sourceSegment.Entity.CoverageId;

								if (alteredEntitiesSelection != null)
								{
									alteredEntitiesSelection.Add(modifiedEntity.GetSelectionItem(), true);
								}
								else
								{
									mNewEntities.Add(modifiedEntity);
								}
							}
						}

						// Scans every other entity in the drawing that sits inside this source and
						// cuts it with its own copy of the shape.
						bool firstSubtraction = true;

						foreach (DrawingItem worldItem in mWorld)
						{
							foreach (DrawingItem d in worldItem.GetEditables())
							{
								Entity currentEntity = d as Entity;

								if (currentEntity != null && !currentEntity.GuideEntity && !usedEntities.Contains(currentEntity))
								{
									// Bounds fetched with true give a coarse overlap test against
									// the translated shape.
									RectangleF subtractBounds = translatedSubtractionEntity.GetBoundingRectangle(true);
									RectangleF targetBounds = currentEntity.GetBoundingRectangle(true);

									if (subtractBounds.IntersectsWith(targetBounds))
									{
										// A CoverageId of 0 matches any other id, while non-zero
										// ids must be equal. For example, source 3 with target 0
										// passes, but 3 with 5 is skipped.
										if (sourceSegment.Entity.CoverageId == 0 || currentEntity.CoverageId == 0 ||
											sourceSegment.Entity.CoverageId == currentEntity.CoverageId)
										{
											RectangleF sourceBounds = sourceSegment.Entity.GetBoundingRectangle(false);
											RectangleF targetBoundsUnbloated = currentEntity.GetBoundingRectangle(false);

											// The target's bounds fetched with false must lie
											// fully inside the source's, so only contained pieces
											// are cut. Marking the target used stops a later
											// source from cutting it again.
											if (sourceBounds.Contains(targetBoundsUnbloated))
											{
												usedEntities.Add(currentEntity);

												// The same reverse mapping as for the source, but
												// built from this entity's own placement.
												global::PartsDesignControl.Operation.Artwork.ArtworkDeltaCalculator deltaTranslator =
													new global::PartsDesignControl.Operation.Artwork.ArtworkDeltaCalculator(
													currentEntity.ArtworkPosition,
													currentEntity.ArtworkVector,
													currentEntity.EntityPosition,
													currentEntity.EntityVector);
												deltaTranslator.Calculate();

												Entity translatedSubtractionEntity2 = (Entity)subtractionEntity.Clone(mSettings);
												Selection subtractionEntitySelection2 = new Selection();
												subtractionEntitySelection2.Add(translatedSubtractionEntity2.GetSelectionItem(), true);
												subtractionEntitySelection2.Translate(deltaTranslator.Translation.X, deltaTranslator.Translation.Y);
												subtractionEntitySelection2.RotateAt(currentEntity.EntityPosition, deltaTranslator.RotationAngle);

												SkiaContourSubtractor subtractor2 = new SkiaContourSubtractor(mWorld, currentEntity);
												subtractor2.AddSubtractionEntity(translatedSubtractionEntity2);
												subtractor2.SubtractEntity();

												mOriginalEntities.Add(currentEntity);

												if (subtractor2.ModifiedEntities.Count > 0)
												{
													// Only the first modified entity of each contained
													// cut is kept.
													Entity modifiedEntity = (Entity)subtractor2.ModifiedEntities[0];

													// In this branch, every earlier result that overlaps
													// the new piece has that piece removed from it with
													// SkiaPathHelper.Difference, so the contained piece
													// and its container do not cover the same area.
													if (firstSubtraction)
													{
														ArrayList newEntities = new ArrayList();

														foreach (DrawingItem di in mNewEntities)
														{
															Entity newEntity = di as Entity;

															// Groups and other non-entity items are carried over
															// unchanged.
															if (newEntity == null)
															{
																newEntities.Add(di);
															}
															else
															{
																RectangleF newEntityBounds = newEntity.GetBoundingRectangle(true);
																RectangleF modifiedEntityBounds = modifiedEntity.GetBoundingRectangle(true);

																if (!newEntityBounds.IntersectsWith(modifiedEntityBounds))
																{
																	newEntities.Add(newEntity);
																}
																else
																{
																	ArrayList differenceResults =
																		global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.Difference(
																			newEntity,
																			modifiedEntity,
																			mSettings);

																	// When Difference returns nothing, the earlier
																	// result is kept whole rather than dropped.
																	if (differenceResults.Count > 0)
																	{
																		foreach (Entity resultEntity in differenceResults)
																		{
																			// Preserve fold-line IntLines and tags from the original
																			SkiaContourSubtractor.PreserveSpecialVertexTypes(resultEntity, newEntity);
																			resultEntity.EntityPosition = newEntity.EntityPosition;
																			resultEntity.EntityVector = newEntity.EntityVector;
																			resultEntity.ArtworkPosition = newEntity.ArtworkPosition;
																			resultEntity.ArtworkVector = newEntity.ArtworkVector;
																			resultEntity.CoverageId = newEntity.CoverageId;
																			newEntities.Add(resultEntity);
																		}
																	}
																	else
																	{
																		newEntities.Add(newEntity);
																	}
																}
															}
														}

														// The list is replaced only after the loop, because
														// mNewEntities was being read while newEntities was
														// being built.
														mNewEntities = newEntities;

														// The modified entity replaces its original whether or not earlier results were trimmed
														modifiedEntity.EntityPosition = currentEntity.EntityPosition;
														modifiedEntity.EntityVector = currentEntity.EntityVector;
														modifiedEntity.ArtworkPosition = currentEntity.ArtworkPosition;
														modifiedEntity.ArtworkVector = currentEntity.ArtworkVector;
														modifiedEntity.CoverageId = currentEntity.CoverageId;
														mNewEntities.Add(modifiedEntity);
													}
													else
													{
														modifiedEntity.EntityPosition = currentEntity.EntityPosition;
														modifiedEntity.EntityVector = currentEntity.EntityVector;
														modifiedEntity.ArtworkPosition = currentEntity.ArtworkPosition;
														modifiedEntity.ArtworkVector = currentEntity.ArtworkVector;
														modifiedEntity.CoverageId = currentEntity.CoverageId;
														mNewEntities.Add(modifiedEntity);
													}
												}
											}
										}
									}
								}
							}
						}

						// The Group is built only when grouped results exist, so an empty
						// selection adds nothing.
						if (alteredEntitiesSelection != null && alteredEntitiesSelection.Count() > 0)
						{
							mNewEntities.Add(new Group(alteredEntitiesSelection));
						}

						curveCounter += 1;
					}
				}
			}

			// Tag silhouette cut-line edges in all output entities before fillet
			foreach (DrawingItem di in mNewEntities)
			{
				// Every result is tested against every translated subtraction shape, not only the
				// one it came from. Group members get the same treatment.
				Entity resultEntity = di as Entity;
				if (resultEntity != null)
				{
					foreach (Entity subEntity in allSubtractionEntities)
					{
						TagCutLineEdges(resultEntity, subEntity);
					}
				}
				else
				{
					Group resultGroup = di as Group;
					if (resultGroup != null)
					{
						foreach (DrawingItem resultDrawing in resultGroup.GetEditables())
						{
							Entity resultEditableEntity = resultDrawing as Entity;
							if (resultEditableEntity != null)
							{
								foreach (Entity subEntity in allSubtractionEntities)
								{
									TagCutLineEdges(resultEditableEntity, subEntity);
								}
							}
						}
					}
				}
			}

			// Merge near-coincident CurveHood vertex pairs to create single-vertex silhouette corners
			foreach (DrawingItem di in mNewEntities)
			{
				// Runs after tagging because it looks only at CurveHood types, which tagging may
				// just have set.
				Entity resultEntity = di as Entity;
				if (resultEntity != null)
				{
					MergeNearCoincidentCurveHoodVertices(resultEntity, allSubtractionEntities);
				}
				else
				{
					Group resultGroup = di as Group;
					if (resultGroup != null)
					{
						foreach (DrawingItem resultDrawing in resultGroup.GetEditables())
						{
							Entity resultEditableEntity = resultDrawing as Entity;
							if (resultEditableEntity != null)
							{
								MergeNearCoincidentCurveHoodVertices(resultEditableEntity, allSubtractionEntities);
							}
						}
					}
				}
			}

			// Filleting comes last: it needs both the CurveHood tags and the merged corners, and
			// it inserts vertices that the earlier passes would otherwise scan.
			if (hasRoundedCorners)
			{
				foreach (DrawingItem resultItem in mNewEntities)
				{
					Entity resultEntity = resultItem as Entity;
					if (resultEntity != null)
					{
						FilletCutLineCorners(resultEntity, cornerRadius, allSubtractionEntities);
					}
					else
					{
						Group resultGroup = resultItem as Group;
						if (resultGroup != null)
						{
							foreach (DrawingItem d in resultGroup.GetEditables())
							{
								Entity editableEntity = d as Entity;
								if (editableEntity != null)
								{
									FilletCutLineCorners(editableEntity, cornerRadius, allSubtractionEntities);
								}
							}
						}
					}
				}
			}

			// Marks the cached lists as complete for later Execute calls.
			mComputedNewEntities = true;
		}

		/// <summary>
		/// Merges nearly coincident CurveHood vertex pairs into a single vertex.
		/// These pairs arise when the silhouette subtraction produces arrays with endpoints
		/// at the same physical reveal coordinates. Merging them creates a single vertex
		/// with CurveHood on one side (straight cut line) and non-CurveHood on the other (curved garment edge).
		/// </summary>
		internal static void MergeNearCoincidentCurveHoodVertices(Entity entity, List<Entity> subtractionEntities)
		{
			if (entity == null || entity.VertexCount < 4)
				return;

			int merged = 0;
			// Walks backwards, so removing index i leaves the indices still to be visited
			// unchanged. next wraps to 0 for the last vertex.
			for (int i = entity.VertexCount - 1; i >= 0; i--)
			{
				int next = (i + 1) % entity.VertexCount;
				Vertex curr = entity.myVerticies[i];
				Vertex nxt = entity.myVerticies[next];

				if (curr.EgressType != VertexType.CurveHood)
					continue;
				if (nxt.IngressType != VertexType.CurveHood)
					continue;

				// Only pairs joined by a CurveHood edge shorter than NEAR_COINCIDENT_THRESHOLD are
				// merged. For example, a 0.1 gap merges but a 0.15 gap does not.
				float dist = Distance(curr.Position, nxt.Position);
				if (dist >= NEAR_COINCIDENT_THRESHOLD)
					continue;

				// currIsStart means curr also enters by CurveHood, and nxtIsEnd means nxt also
				// leaves by CurveHood. The survivor keeps its own outer side and takes the removed
				// vertex's outer control point. When neither flag holds, the pair is left as it
				// is.
				bool currIsStart = curr.IngressType == VertexType.CurveHood;
				bool nxtIsEnd = nxt.EgressType == VertexType.CurveHood;

				if (currIsStart && !nxtIsEnd)
				{
					// Extend nxt's ingress control point to match curr's ingress
					nxt.IngressControlPoint.Position = curr.IngressControlPoint.Position;
					entity.myVerticies.RemoveAt(i);
					merged++;
				}
				else if (nxtIsEnd && !currIsStart)
				{
					// Extend curr's egress control point to match nxt's egress
					curr.EgressControlPoint.Position = nxt.EgressControlPoint.Position;
					entity.myVerticies.RemoveAt(next);
					merged++;
					// If next was 0 and i was the last index, the removal shifts curr down one
					// place. Setting i to the new count makes the loop's decrement land on curr
					// again, which is then tested against its new successor.
					if (next < i && i >= entity.VertexCount)
					{
						i = entity.VertexCount;
					}
				}
				else if (currIsStart && nxtIsEnd)
				{
					// Array of 2: keep nxt, copy curr's ingress control point
					nxt.IngressControlPoint.Position = curr.IngressControlPoint.Position;
					entity.myVerticies.RemoveAt(i);
					merged++;
				}
			}
		}

		/// <summary>
		/// Fillets every cut-line corner of the entity that lies on the boundary of one of the
		/// subtraction entities (or every cut-line corner when no subtraction entities are given).
		/// </summary>
		internal static void FilletCutLineCorners(Entity entity, float radius, List<Entity> subtractionEntities)
		{
			if (entity == null || entity.VertexCount < 3)
				return;

			List<int> cornerIndices = new List<int>();
			for (int i = 0; i < entity.VertexCount; i++)
			{
				if (IsCutLineCorner(entity, i))
				{
					PointF pos = entity.myVerticies[i].Position;
					// A null or empty list means every cut-line corner is filleted. Otherwise the
					// corner must lie within NEAR_COINCIDENT_THRESHOLD of some chord of a
					// subtraction boundary.
					if (subtractionEntities != null && subtractionEntities.Count > 0)
					{
						if (IsPointOnSubtractionBoundary(pos, subtractionEntities, NEAR_COINCIDENT_THRESHOLD))
						{
							cornerIndices.Add(i);
						}
					}
					else
					{
						cornerIndices.Add(i);
					}
				}
			}

			// Work from the end so inserted vertices don't shift the remaining indices
			cornerIndices.Reverse();
			// All indices are found before any fillet is applied, because FilletCorner inserts one
			// vertex per corner and so changes VertexCount.
			foreach (int idx in cornerIndices)
			{
				FilletCorner(entity, idx, radius);
			}
		}

		/// <summary>
		/// Returns true on the first chord of any shape that is within tolerance. The polyline is
		/// rebuilt on every call, once per candidate corner.
		/// </summary>
		private static bool IsPointOnSubtractionBoundary(PointF point, List<Entity> subtractionEntities, float tolerance)
		{
			foreach (Entity subEntity in subtractionEntities)
			{
				foreach (System.Tuple<PointF, PointF> seg in BuildBoundaryPolyline(subEntity))
				{
					if (IsPointOnLineSegment(point, seg.Item1, seg.Item2, tolerance))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Test whether a vertex is a cut-line corner endpoint where a right-angle fillet
		/// should be applied.
		/// </summary>
		internal static bool IsCutLineCorner(Entity entity, int i)
		{
			int n = entity.VertexCount;
			Vertex vert = entity.myVerticies[i];
			PointF pos = vert.Position;

			// Only vertices adjacent to a CurveHood segment can be cut-line corners
			bool isCurveHoodCorner = vert.IngressType == VertexType.CurveHood ||
			                         vert.EgressType == VertexType.CurveHood;

			if (!isCurveHoodCorner)
			{
				return false;
			}

			// Find prev vertex at a distinct position
			int prev2 = (i - 1 + n) % n;
			Vertex prevVert2 = entity.myVerticies[prev2];
			int ctr2 = 0;
			while (Distance(pos, prevVert2.Position) < NEAR_COINCIDENT_THRESHOLD && prev2 != i)
			{
				ctr2++;
				prev2 = (prev2 - 1 + n) % n;
				prevVert2 = entity.myVerticies[prev2];
			}

			// Find next vertex at a distinct position
			int next2 = (i + 1) % n;
			Vertex nextVert2 = entity.myVerticies[next2];
			int ctr3 = 0;
			while (Distance(pos, nextVert2.Position) < NEAR_COINCIDENT_THRESHOLD && next2 != prev2)
			{
				ctr3++;
				next2 = (next2 + 1) % n;
				nextVert2 = entity.myVerticies[next2];
			}

			PointF seg1, seg2;

			// seg1 is always the direction on the CurveHood side and seg2 the direction on the
			// other side, both pointing along vertex order. Only the angle between them matters
			// below.
			if (vert.IngressType == VertexType.CurveHood)
			{
				// CurveHood ingress corner
				seg1 = new PointF(pos.X - prevVert2.Position.X,
								  pos.Y - prevVert2.Position.Y);
				seg2 = new PointF(nextVert2.Position.X - pos.X,
								  nextVert2.Position.Y - pos.Y);
			}
			else
			{
				// CurveHood egress corner
				seg2 = new PointF(pos.X - prevVert2.Position.X,
								  pos.Y - prevVert2.Position.Y);
				seg1 = new PointF(nextVert2.Position.X - pos.X,
								  nextVert2.Position.Y - pos.Y);
			}

			float len1 = (float)Math.Sqrt(seg1.X * seg1.X + seg1.Y * seg1.Y);
			float len2 = (float)Math.Sqrt(seg2.X * seg2.X + seg2.Y * seg2.Y);
			// Edges shorter than 0.001 cannot define a direction, so such a vertex is not treated
			// as a corner.
			if (len1 < 0.001f || len2 < 0.001f)
				return false;

			// normDot is the absolute cosine of the angle between the edges: a straight
			// continuation or a reversal gives 1, and a right angle gives 0. For example, seg1
			// (2,0) and seg2 (0,3) give 0, which is below either threshold, so the vertex is a
			// corner.
			float dot = Math.Abs(seg1.X * seg2.X + seg1.Y * seg2.Y);
			float normDot = dot / (len1 * len2);

			float threshold = vert.IngressType == VertexType.CurveHood &&
							  vert.EgressType == VertexType.CurveHood
							  ? 0.5f   // 60 degrees when both sides are CurveHood
							  : 0.985f; // Nearly parallel otherwise

			return normDot < threshold;
		}

		/// <summary>
		/// Applies a right-angle fillet at a cut-line corner vertex.
		/// The corner vertex is moved along the adjacent non-CurveHood direction, the CurveHood
		/// segment is split at the fillet distance and a new vertex joins both with a bezier arc.
		/// </summary>
		internal static void FilletCorner(Entity entity, int idx, float radius)
		{
			int n = entity.VertexCount;
			Vertex vert = entity.myVerticies[idx];
			PointF corner = vert.Position;

			// true selects the branch that splits the outgoing edge and slides the corner back
			// along the incoming side; false splits the incoming edge and slides the corner along
			// the outgoing side.
			bool isCurveHoodStart;
			if (vert.IngressType == VertexType.CurveHood &&
				vert.EgressType == VertexType.CurveHood)
			{
				// Corner endpoint: choose fillet side based on local distances
				int prevVertIdx2 = (idx - 1 + n) % n;
				int nextVertIdx2 = (idx + 1) % n;
				PointF prevDist = entity.myVerticies[prevVertIdx2].Position;
				PointF nextDist = entity.myVerticies[nextVertIdx2].Position;
				float dx1dist = Math.Abs(corner.X - prevDist.X);
				float dy1dist = Math.Abs(corner.Y - prevDist.Y);
				float dx2dist = Math.Abs(nextDist.X - corner.X);
				float dy2dist = Math.Abs(nextDist.Y - corner.Y);

				// Horizontal share of each neighbouring edge
				float ingressScoreY = dx1dist + dy1dist > 0.001f
					? dx1dist / (dx1dist + dy1dist)
					: 0f;
				// Ties go to the start branch. For example, a previous vertex 4 units left of the
				// corner gives an ingress score of 1, and a next vertex 3 units straight down
				// gives an egress score of 0, so the start branch is taken.
				float egressScoreY = dx2dist + dy2dist > 0.001f
					? dx2dist / (dx2dist + dy2dist)
					: 0f;

				isCurveHoodStart = ingressScoreY >= egressScoreY;
			}
			else
			{
				// With only one CurveHood side, an incoming CurveHood edge selects the start
				// branch.
				isCurveHoodStart = vert.IngressType == VertexType.CurveHood;
			}

			// adjVert: neighbour along the CurveHood segment
			// farVert: first vertex at a distinct position on the other side
			int adjVertIdx;
			Vertex adjVert;
			Vertex farVert;
			if (isCurveHoodStart)
			{
				// Corner is at the start of a CurveHood segment
				adjVertIdx = (idx + 1) % n;
				adjVert = entity.myVerticies[adjVertIdx];
				int prevVertIdx = (idx - 1 + n) % n;
				farVert = entity.myVerticies[prevVertIdx];
				// farVert is the first vertex on the opposite side that is at least
				// NEAR_COINCIDENT_THRESHOLD away. The search stops if it reaches adjVertIdx.
				while (Distance(corner, farVert.Position) < NEAR_COINCIDENT_THRESHOLD && prevVertIdx != adjVertIdx)
				{
					prevVertIdx = (prevVertIdx - 1 + n) % n;
					farVert = entity.myVerticies[prevVertIdx];
				}
			}
			else
			{
				// Corner is at the end of a CurveHood segment
				adjVertIdx = (idx - 1 + n) % n;
				adjVert = entity.myVerticies[adjVertIdx];
				int nextVertIdx = (idx + 1) % n;
				farVert = entity.myVerticies[nextVertIdx];
				while (Distance(corner, farVert.Position) < NEAR_COINCIDENT_THRESHOLD && nextVertIdx != adjVertIdx)
				{
					nextVertIdx = (nextVertIdx + 1) % n;
					farVert = entity.myVerticies[nextVertIdx];
				}
			}

			// Compute CurveHood segment geometry for parameterization
			PointF curveHoodStart, S1, S2, curveHoodEnd;
			// These four are the cubic Bezier points of the edge being split, taken from the two
			// vertices and their facing control points in vertex order.
			if (isCurveHoodStart)
			{
				curveHoodStart = corner;
				S1 = vert.EgressControlPoint.Position;
				S2 = adjVert.IngressControlPoint.Position;
				curveHoodEnd = adjVert.Position;
			}
			else
			{
				curveHoodStart = adjVert.Position;
				S1 = adjVert.EgressControlPoint.Position;
				S2 = vert.IngressControlPoint.Position;
				curveHoodEnd = corner;
			}

			// Limit the fillet size by both neighbouring edges
			float arcLenTotal = Distance(curveHoodStart, curveHoodEnd);
			float arcLenToCorner = Distance(corner, farVert.Position);
			// The fillet distance is capped at 45% of both the split edge's chord and the distance
			// to farVert. For example, radius 2, a chord of 10 and farVert 3 away give min(2, 4.5,
			// 1.35) = 1.35.
			float maxCornerDist = Math.Min(radius, Math.Min(arcLenTotal * 0.45f, arcLenToCorner * 0.45f));

			// Below 0.001 the corner is left untouched.
			if (maxCornerDist < 0.001f)
				return;

			// Find parameter for fillet start/end
			float t = FindParameterAtDistance(curveHoodStart, S1, S2, curveHoodEnd, maxCornerDist, isCurveHoodStart);
			// Clamping keeps the split strictly inside the curve, so neither piece collapses to a
			// point.
			t = Math.Max(0.001f, Math.Min(0.999f, t));

			// De Casteljau split to get curve points at t
			PointF A1 = LerpPt(curveHoodStart, S1, t);
			PointF B1 = LerpPt(S1, S2, t);
			PointF C1 = LerpPt(S2, curveHoodEnd, t);
			PointF A2 = LerpPt(A1, B1, t);
			PointF B2 = LerpPt(B1, C1, t);
			PointF P_t = LerpPt(A2, B2, t);

			// P_t lies on the curve at roughly maxCornerDist straight-line distance from the
			// corner, and becomes the far end of the fillet arc.
			PointF filletEnd = P_t;

			// Tangent direction at the fillet end pointing away from the corner, and the
			// control points of the remaining part of the CurveHood segment
			PointF tangentDir;
			PointF filletEndCtrl;
			PointF adjCtrl;
			// Keeps the piece that lies away from the corner. For the start branch that is P_t to
			// end with controls B2 and C1; for the end branch it is start to P_t with controls A1
			// and A2.
			if (isCurveHoodStart)
			{
				tangentDir = Normalize(new PointF(B2.X - P_t.X, B2.Y - P_t.Y));
				filletEndCtrl = B2;
				adjCtrl = C1;
			}
			else
			{
				tangentDir = Normalize(new PointF(A2.X - P_t.X, A2.Y - P_t.Y));
				filletEndCtrl = A1;
				adjCtrl = A2;
			}

			// Perpendicular fold-line direction: along the non-CurveHood side of the corner
			PointF perpDir;
			if (isCurveHoodStart)
			{
				// perpDir points from the corner toward its incoming control point, back along the
				// incoming edge's tangent. If that control point sits on the corner, the direction
				// to farVert is used instead.
				PointF toPrev = new PointF(corner.X - vert.IngressControlPoint.Position.X,
					corner.Y - vert.IngressControlPoint.Position.Y);
				float toPrevLen = (float)Math.Sqrt(toPrev.X * toPrev.X + toPrev.Y * toPrev.Y);
				if (toPrevLen > 0.0001f)
				{
					perpDir = new PointF(-toPrev.X / toPrevLen, -toPrev.Y / toPrevLen);
				}
				else
				{
					PointF backToAdj = new PointF(
						farVert.Position.X - corner.X,
						farVert.Position.Y - corner.Y);
					perpDir = Normalize(backToAdj);
				}
			}
			else
			{
				// In the mirror case, perpDir points from the corner toward its outgoing control
				// point, falling back to the direction to farVert.
				PointF toNext = new PointF(vert.EgressControlPoint.Position.X - corner.X,
					vert.EgressControlPoint.Position.Y - corner.Y);
				float toNextLen = (float)Math.Sqrt(toNext.X * toNext.X + toNext.Y * toNext.Y);
				if (toNextLen > 0.0001f)
				{
					perpDir = new PointF(toNext.X / toNextLen, toNext.Y / toNextLen);
				}
				else
				{
					PointF fwdToAdj = new PointF(
						farVert.Position.X - corner.X,
						farVert.Position.Y - corner.Y);
					perpDir = Normalize(fwdToAdj);
				}
			}

			// P0 = vertex position: shifted along perpendicular direction (fold-line dir)
			PointF P0 = new PointF(
				corner.X + perpDir.X * maxCornerDist,
				corner.Y + perpDir.Y * maxCornerDist);

			// Arc control points at the fillet end and at the moved corner vertex
			PointF filletEndArcCtrl = new PointF(
				filletEnd.X - tangentDir.X * maxCornerDist * K_BEZIER,
				filletEnd.Y - tangentDir.Y * maxCornerDist * K_BEZIER);
			// Each arc control point sits maxCornerDist * K_BEZIER from its own end, back toward
			// the old corner. This gives a near-circular quarter arc when perpDir and tangentDir
			// are at right angles; for example, maxCornerDist 1.35 puts each control point about
			// 0.746 away.
			PointF P1 = new PointF(
				P0.X - perpDir.X * maxCornerDist * K_BEZIER,
				P0.Y - perpDir.Y * maxCornerDist * K_BEZIER);

			if (isCurveHoodStart)
			{
				// The moved corner becomes the arc start: its outgoing side becomes a Curve to the
				// new vertex. The new vertex takes over the corner's original outgoing type,
				// together with the remaining curve's controls.
				VertexType cornerEgress = vert.EgressType;
				vert.Position = P0;
				vert.EgressType = VertexType.Curve;
				vert.EgressControlPoint.Position = P1;

				Vertex newAdjVert = new Vertex(entity, filletEnd.X, filletEnd.Y);
				newAdjVert.IngressType = VertexType.Curve;
				newAdjVert.IngressControlPoint.Position = filletEndArcCtrl;
				newAdjVert.EgressType = cornerEgress;
				newAdjVert.EgressControlPoint.Position = filletEndCtrl;
				adjVert.IngressControlPoint.Position = adjCtrl;

				// Insert between the corner and the next CurveHood vertex
				entity.myVerticies.Insert(adjVertIdx, newAdjVert);
				return;
			}

			// This mirrors the start branch: the corner's incoming side becomes the arc, and the
			// new vertex keeps the original incoming type and is inserted at idx, just before the
			// corner.
			VertexType cornerIngress = vert.IngressType;
			vert.Position = P0;
			vert.IngressType = VertexType.Curve;
			vert.IngressControlPoint.Position = P1;

			Vertex newPrevVert = new Vertex(entity, filletEnd.X, filletEnd.Y);
			newPrevVert.EgressType = VertexType.Curve;
			newPrevVert.EgressControlPoint.Position = filletEndArcCtrl;
			newPrevVert.IngressType = cornerIngress;
			newPrevVert.IngressControlPoint.Position = adjCtrl;
			adjVert.EgressControlPoint.Position = filletEndCtrl;

			// Insert between the previous CurveHood vertex and the corner
			entity.myVerticies.Insert(idx, newPrevVert);
		}

		private static PointF LerpPt(PointF a, PointF b, float t)
		{
			return new PointF(
				a.X + (b.X - a.X) * t,
				a.Y + (b.Y - a.Y) * t);
		}

		/// <summary>
		/// Evaluates the cubic by repeated interpolation, which gives the same point as the
		/// Bernstein form in EvalCubicBezier.
		/// </summary>
		private static PointF EvalBezierPt(PointF p0, PointF p1, PointF p2, PointF p3, float t)
		{
			PointF ab = LerpPt(p0, p1, t);
			PointF bc = LerpPt(p1, p2, t);
			PointF cd = LerpPt(p2, p3, t);
			PointF abc = LerpPt(ab, bc, t);
			PointF bcd = LerpPt(bc, cd, t);
			return LerpPt(abc, bcd, t);
		}

		private static float FindParameterAtDistance(PointF p0, PointF p1, PointF p2, PointF p3,
			float targetDist, bool cornerAtStart)
		{
			// Find parameter t where the straight-line distance from the corner to the Bezier point
			// equals targetDist. If cornerAtStart, measure distance from p0; otherwise from p3.
			PointF startPt = cornerAtStart ? p0 : p3;
			// Thirty bisection steps narrow t to an interval of width 2^-30, and the midpoint of
			// that final interval is returned. This relies on the distance from the measured end
			// growing as t moves away from that end.
			float tLow = 0f, tHigh = 1f;
			for (int i = 0; i < 30; i++)
			{
				float tMid = (tLow + tHigh) * 0.5f;
				float d = Distance(EvalBezierPt(p0, p1, p2, p3, tMid), startPt);
				if (cornerAtStart)
				{
					if (d < targetDist) tLow = tMid;
					else tHigh = tMid;
				}
				else
				{
					// Measured from p3, the distance shrinks as t grows, so the update directions
					// are swapped.
					if (d < targetDist) tHigh = tMid;
					else tLow = tMid;
				}
			}
			return (tLow + tHigh) * 0.5f;
		}

		private static PointF Normalize(PointF v)
		{
			float len = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);
			// A near-zero vector gives (0,0), so callers get no movement instead of a division by
			// zero.
			if (len < 0.0001f)
				return new PointF(0f, 0f);
			return new PointF(v.X / len, v.Y / len);
		}

		private static float Distance(PointF a, PointF b)
		{
			float dx = b.X - a.X;
			float dy = b.Y - a.Y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// Identifies edges in the result entity that lie on the subtraction entity's boundary
		/// and tags them as CurveHood (cut lines) at the segment level.
		/// </summary>
		private static void TagCutLineEdges(Entity result, Entity subtractionEntity)
		{
			float tolerance = NEAR_COINCIDENT_THRESHOLD;
			int n = result.VertexCount;

			List<System.Tuple<PointF, PointF>> boundary = BuildBoundaryPolyline(subtractionEntity);

			// First marks which vertices lie within tolerance of any boundary chord.
			bool[] onBoundary = new bool[n];
			for (int i = 0; i < n; i++)
			{
				PointF v = result.myVerticies[i].Position;
				foreach (var seg in boundary)
				{
					if (IsPointOnLineSegment(v, seg.Item1, seg.Item2, tolerance))
					{
						onBoundary[i] = true;
						break;
					}
				}
			}

			int tagged = 0;
			for (int i = 0; i < n; i++)
			{
				int next = (i + 1) % n;
				// An edge is a candidate only when both its ends are on the boundary. The test at
				// its midpoint (the Bezier point at t = 0.5 for curved edges) rejects edges that
				// leave the boundary between two points on it.
				if (!onBoundary[i] || !onBoundary[next]) continue;

				Vertex v1 = result.myVerticies[i];
				Vertex v2 = result.myVerticies[next];

				PointF mid;
				if (v1.EgressType != null && v1.EgressType.IsCurve &&
					v1.EgressControlPoint != null && v2.IngressControlPoint != null)
				{
					mid = EvalCubicBezier(v1.Position, v1.EgressControlPoint.Position,
						v2.IngressControlPoint.Position, v2.Position, 0.5f);
				}
				else
				{
					mid = new PointF(
						(v1.Position.X + v2.Position.X) * 0.5f,
						(v1.Position.Y + v2.Position.Y) * 0.5f);
				}

				bool midOnBoundary = false;
				foreach (var seg in boundary)
				{
					if (IsPointOnLineSegment(mid, seg.Item1, seg.Item2, tolerance))
					{
						midOnBoundary = true;
						break;
					}
				}

				// Only the shared side of each endpoint is tagged, so the other side of a vertex
				// keeps its type. Sides that are already CurveHood are left untouched.
				if (midOnBoundary)
				{
					if (v1.EgressType != VertexType.CurveHood)
					{
						v1.EgressType = VertexType.CurveHood;
						tagged++;
					}
					if (v2.IngressType != VertexType.CurveHood)
					{
						v2.IngressType = VertexType.CurveHood;
						tagged++;
					}
				}
			}
		}

		/// <summary>
		/// Builds a polyline approximation of the entity's boundary for line segment distance testing.
		/// </summary>
		private static List<System.Tuple<PointF, PointF>> BuildBoundaryPolyline(Entity entity)
		{
			List<System.Tuple<PointF, PointF>> result = new List<System.Tuple<PointF, PointF>>();
			int n = entity.VertexCount;

			for (int i = 0; i < n; i++)
			{
				Vertex v1 = entity.myVerticies[i];
				Vertex v2 = entity.myVerticies[(i + 1) % n];

				// Curved edges become 20 chords ending at t = 0.05, 0.10 and so on up to 1.0,
				// while straight edges stay a single chord. Vertex n-1 joins back to vertex 0,
				// closing the outline.
				if (v1.EgressType != null && v1.EgressType.IsCurve)
				{
					PointF p0 = v1.Position;
					PointF p1 = v1.EgressControlPoint.Position;
					PointF p2 = v2.IngressControlPoint.Position;
					PointF p3 = v2.Position;

					PointF prevLinePt = p0;
					for (int s = 1; s <= 20; s++)
					{
						float t = s / 20f;
						PointF curvePt = EvalCubicBezier(p0, p1, p2, p3, t);
						result.Add(System.Tuple.Create(prevLinePt, curvePt));
						prevLinePt = curvePt;
					}
				}
				else
				{
					result.Add(System.Tuple.Create(v1.Position, v2.Position));
				}
			}

			return result;
		}

		private static PointF EvalCubicBezier(PointF p0, PointF p1, PointF p2, PointF p3, float t)
		{
			// These Bernstein weights sum to 1 for every t; for example, t = 0.5 gives 1/8, 3/8,
			// 3/8 and 1/8.
			float u = 1 - t;
			float b0 = u * u * u;
			float b1 = 3 * u * u * t;
			float b2 = 3 * u * t * t;
			float b3 = t * t * t;

			return new PointF(
				b0 * p0.X + b1 * p1.X + b2 * p2.X + b3 * p3.X,
				b0 * p0.Y + b1 * p1.Y + b2 * p2.Y + b3 * p3.Y);
		}

		private static bool IsPointOnLineSegment(PointF p, PointF a, PointF b, float tolerance)
		{
			float dx = b.X - a.X;
			float dy = b.Y - a.Y;
			float lenSq = dx * dx + dy * dy;
			// Chords with a squared length under 0.001 never match.
			if (lenSq < 0.001f) return false;

			float len = (float)Math.Sqrt(lenSq);

			// cross / len is the perpendicular distance from p to the infinite line, and t is the
			// projection along the chord, with 1% slack past either end. For example, a (0,0), b
			// (10,0) and p (5,0.1) give distance 0.1 and t 0.5, which matches at tolerance 0.15.
			float cross = dy * (p.X - a.X) - dx * (p.Y - a.Y);
			float dist = Math.Abs(cross) / len;
			if (dist > tolerance) return false;

			float t = ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lenSq;
			return t >= -0.01f && t <= 1.01f;
		}

		public void Execute()
		{
			// Geometry is computed on the first run only, so an Execute after Unexecute reuses the
			// same objects.
			if (!mComputedNewEntities)
			{
				Go();
			}

			// Originals are removed before the results are added.
			foreach (DrawingItem item in mOriginalEntities)
			{
				mWorld.Remove(item);
			}

			foreach (DrawingItem newEntity in mNewEntities)
			{
				mWorld.Add(newEntity);
			}
		}

		public void Unexecute()
		{
			// Removes the results and then restores the originals. An exception from any single
			// call is ignored, so one failing item does not stop the rest.
			foreach (DrawingItem newEntity in mNewEntities)
			{
				try
				{
					mWorld.Remove(newEntity);
				}
				catch (Exception)
				{
				}
			}

			foreach (DrawingItem originalEntity in mOriginalEntities)
			{
				try
				{
					mWorld.Add(originalEntity);
				}
				catch (Exception)
				{
				}
			}
		}

		public string GetDescription()
		{
			return "Curve Trailing Edges";
		}
	}

	/// <summary>
	/// Orders MasterCurveEntitySegment items by LeftMostX for ArrayList.Sort. Any other object type
	/// fails at the cast.
	/// </summary>
	public class LeftMostSorter : IComparer
	{
		public LeftMostSorter()
		{
		}

		public int Compare(object x, object y)
		{
			MasterCurveEntitySegment temp;
			temp = (MasterCurveEntitySegment)x;
			float x_val = temp.LeftMostX;
			temp = (MasterCurveEntitySegment)y;
			float y_val = temp.LeftMostX;
			// Returns the sign of the difference: LeftMostX 3 against 5 gives -1, and equal values
			// give 0.
			return Math.Sign(x_val - y_val);
		}
	}
}
