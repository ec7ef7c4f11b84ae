/*
 * Reads the binary XPL drawing format from a BinaryReader into drawing items: rulers, T-square
 * rulers, entities with their vertices, and groups of these. ReadDrawing checks the header, stores
 * the version in a field, and then drives a loop of Int16 op codes. ReadEntity reads the body of
 * one item and uses the stored version to decide which fields are present. Each item is held until
 * an op code commits it to the caller's list or to an open group.
 */
#region Using Directives

using System.Collections;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using PartsDesignControl.DrawingItems;
using static PartsDesignControl.DrawingItems.DirectionArrow;

#endregion

namespace PartsDesignControl.Operation.IO
{
	/// <summary>
	/// Summary description for XPLParser.
	/// </summary>
	public class XPLParser : Operation
	{
        public const short CURRENT_VERSION = 3;
        /// <summary>
        /// ReadDrawing refuses files with a higher version; version 4 adds AppVal2, AppVal3 and the
        /// material size header.
        /// </summary>
        public const short MAX_SUPPORTED_VERSION = 4;

        /// <summary>
        /// Set by ReadDrawing from the file header and read by ReadEntity, so ReadEntity must only
        /// run after the header has been read.
        /// </summary>
        private short ver;

		#region Constructors

        public XPLParser()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads a sub-code and then the matching body; an unknown sub-code returns null after
        /// consuming only those two bytes.
        /// </summary>
        private DrawingItem ReadEntity(DrawingSettings s, BinaryReader r, float factor )
        {
            short code = r.ReadInt16();

            switch (code)
            {
                case 2:
                {
                    //ruler
                    short flag1 = r.ReadInt16( );
                    float v1 = r.ReadSingle( );

                    short flag2 = r.ReadInt16( );
                    float v2 = r.ReadSingle( );

                    // A zero flag means that axis has no ruler value; the float is still read so
                    // the stream stays aligned.
                    if( flag1 == 0 ) v1 = float.PositiveInfinity;
                    if( flag2 == 0 ) v2 = float.PositiveInfinity;
                    
                    return new RulerLine( s, v1, v2 );
                }

                case 3:
                {
                    //tsquare ruler
                    float x1 = r.ReadSingle( );
                    float y1 = r.ReadSingle( );

                    float x2 = r.ReadSingle( );
                    float y2 = r.ReadSingle( );

                    float x3 = r.ReadSingle( );
                    float y3 = r.ReadSingle( );

                    return new TSquareRulerLine( s, new PointF(x1,y1), new PointF(x2,y2), new PointF(x3,y3) );
                }

                case 1:
                {
                    //entity
                    uint appVal1 = 0;
                    uint appVal2 = 0;
                    uint appVal3 = 0;

                    // Entity layout: AppVal1; AppVal2 and AppVal3 from version 4; an Int16 z-order
                    // from version 2; a display flag byte; three application bytes; an Int16
                    // coverage id; and from version 3, four points as float pairs.
                    appVal1 = (uint) (r.ReadUInt32( ) & uint.MaxValue);
                    if (ver > 3)
                    {
                        appVal2 = (uint)(r.ReadUInt32() & uint.MaxValue);
                        appVal3 = (uint)(r.ReadUInt32() & uint.MaxValue);
                    }
                    // Files before version 2 store no z-order, so the entity gets the world's
                    // BackZorder plus one.
                    short zOrder = (short)(GetWorld().BackZorder+1);
                    if( ver >= 2 )
                    {
                        zOrder = r.ReadInt16();
                    }
                    // This byte is read for every version to keep the stream aligned, but it only
                    // takes effect from version 3 on.
                    bool displayInArtwork = r.ReadByte() != 0;
                    byte appByte1 = r.ReadByte( );
                    byte appByte2 = r.ReadByte( );
                    byte appByte3 = r.ReadByte( );

                    short coverageId = r.ReadInt16( );

                    float x = 0;
                    float y = 0;

                    PointF entityPosition = PointF.Empty;
                    PointF entityVector = PointF.Empty;
                    PointF artworkPosition = PointF.Empty;
                    PointF artworkVector = PointF.Empty;

                    // These four points are used as stored; the scale factor is applied only to
                    // the vertex coordinates.
                    if( ver >= 3 )
                    {
                        x = r.ReadSingle( );
                        y = r.ReadSingle( );
                        entityPosition = new PointF( x, y );

                        x = r.ReadSingle( );
                        y = r.ReadSingle( );
                        entityVector = new PointF( x, y );

                        x = r.ReadSingle( );
                        y = r.ReadSingle( );
                        artworkPosition = new PointF( x, y );

                        x = r.ReadSingle( );
                        y = r.ReadSingle( );
                        artworkVector = new PointF( x, y );

                    }

                    Entity ent = new Entity(s, zOrder);
                    ent.AppByte1 = appByte1;
                    ent.AppByte2 = appByte2;
                    ent.AppByte3 = appByte3;
                    ent.AppVal1 = appVal1;
                    if (ver > 3)
                    {
                        ent.AppVal2 = appVal2;
                        ent.AppVal3 = appVal3;
                    }
                    ent.CoverageId = coverageId;
                    ent.EntityPosition = entityPosition;
                    ent.EntityVector = entityVector;
                    ent.ArtworkPosition = artworkPosition;
                    ent.ArtworkVector = artworkVector;
                    ent.EnsureValidDirectionVectors();

                    //work around for version differences
                    if( ver < 3 ) ent.DisplayInArtwork = true;
                    else if( displayInArtwork == false ) ent.DisplayInArtwork = false;
                    else ent.DisplayInArtwork = true;

                    // Vertex records follow until sub-code 8. Each should start with 7;
                    // Trace.Assert reports any other code, and the record is still read as a
                    // vertex.
                    short flx = 0;
                    while((flx = r.ReadInt16( )) != 8)
                    {
                        System.Diagnostics.Trace.Assert( flx == 7, "Expected XPL sub code not fouund");

                        // The fields arrive interleaved: ingress type, ingress x, vertex y, egress
                        // y, ingress y, egress type, egress x, vertex x. Changing this read order
                        // misaligns every later byte.
                        VertexType inType = VertexType.FromInt(r.ReadInt16( ));
                        float inX = r.ReadSingle( ) ;
                        float figY = r.ReadSingle( ) ;
                        float outY = r.ReadSingle( );
                        float inY = r.ReadSingle( );
                        VertexType outType = VertexType.FromInt(r.ReadInt16( ));
                        float outX = r.ReadSingle( );
                        float figX = r.ReadSingle( );
                        
                        inX *= factor;
                        figY *= factor;
                        outY *= factor;
                        inY *= factor;
                        outX *= factor;
                        figX *= factor;

                        Vertex v = new Vertex(ent, figX, figY );
                        v.EgressType = outType;
                        v.IngressType = inType;

                        v.EgressControlPoint.Position = new PointF( outX, outY );
                        v.IngressControlPoint.Position = new PointF( inX, inY );

                        ent.AddVertexAndPreserve( v );
                    }                
                    
                    //prior to version 3, entity defining position was not explicitly stored.
                    if (ver < 3)
                    {
                        // Older files take position and direction from the scaled vertex bounds. A
                        // box with left 2, width 4, top 1 and height 2 gives position (4, 2) and
                        // vector (4, 2.5), shared by entity and artwork.
                        ent.EntityPosition = ent.ArtworkPosition = new PointF(ent.GetBoundingRectangle().Left + ent.GetBoundingRectangle().Width/2.0f, ent.GetBoundingRectangle().Top + ent.GetBoundingRectangle().Height/2.0f);
                        ent.EntityVector = ent.ArtworkVector = new PointF(ent.ArtworkPosition.X, ent.ArtworkPosition.Y + 0.5f);
                    }
                    // An entity with AppByte1 of 1 and exactly two vertices has its second vertex
                    // replaced by an ArrowEndVertex with the same position, control points and
                    // types.
                    if (ent.AppByte1 == 1 && ent.VertexCount == 2)
                    {
                        Vertex replace = ent.myVerticies[1];
                        ArrowEndVertex arrowTip = new ArrowEndVertex(ent, replace.Position);
                        arrowTip.IngressControlPoint.Position = replace.IngressControlPoint.Position;
                        arrowTip.EgressControlPoint.Position = replace.EgressControlPoint.Position;
                        arrowTip.IngressType = replace.IngressType;
                        arrowTip.EgressType = replace.EgressType;

                        ent.myVerticies.RemoveAndPreserveAt(1);
                        ent.myVerticies.InsertAndPreserve(1, arrowTip);
                    }
                    return ent;
				}
                default: return null;
            }
        }

        /// <summary>
        /// Stream layout: Int16 776, Int16 version, a float pair for material size from version 4,
        /// then Int16 op codes until 0. A header failure sets the error text and returns
        /// OneTimeOperationError without reading further.
        /// </summary>
        public Operation.OperationType ReadDrawing( BinaryReader r, ArrayList drawingItems, float factor, bool makeItemSelected )
        {
            if( r.ReadInt16( ) != 776 )
            {
                this.SetErrorText( "Error Opening XPL File: Invalid file type." );
                return Operation.OperationType.OneTimeOperationError;
            }

            ver = r.ReadInt16( );
            if( ver > MAX_SUPPORTED_VERSION )
            {
                SetErrorText( "Error Opening XPL File: File version " + ver.ToString() + " exceeds capabilities" );
                return Operation.OperationType.OneTimeOperationError;
            }

            if (ver > 3)
            {
                float x = r.ReadSingle();
                float y = r.ReadSingle();
                var materialSizeDisplayer = new global::PartsDesignControl.Operation.Visualization.OperationMaterialSizeDisplayer();
                materialSizeDisplayer.Initialize(GetMouse(), GetWorld());
                materialSizeDisplayer.Execute(new object[] { x, y, true });
            }

            short code = -1;
            // d holds the item read by op code 1 until op code 101 commits it; g holds a group
            // opened by op code 3 until op code 103 wraps it in a Group.
            DrawingItem d = null;
            Selection g = null;

            // A stream that ends before the terminating 0 makes ReadInt16 throw
            // EndOfStreamException.
            while((code = r.ReadInt16( )) != 0)
            {
                switch(code)
                {
                    case 1:
                    {
                        d = ReadEntity( GetSettings(), r, factor );
                        break;
                    }

                    case 3:
                    {
                        g = new Selection();
                        break;
                    }

                    case 101:
                    {
                        // Inside an open group the item joins the group's selection instead of the
                        // caller's list; d is cleared either way.
                        if( g != null ) g.Add( d.GetSelectionItem(), true);
                        else drawingItems.Add( d );
                        d = null;
                        break;
                    }

                    case 103:
                    {
                        drawingItems.Add( new Group( g ) );
                        g = null;
                        break;
                    }

                    default:
                    {
                        // An unknown code only records the error text. The loop goes on reading
                        // the next Int16 as an op code, and the method still returns
                        // OneTimeOperation.
                        SetErrorText( "Error Opening XPL File: Invalid Op Code: " + code.ToString() );
                        continue;
                    }
                }
            }

            return Operation.OperationType.OneTimeOperation;
        }

        #endregion

        #region Operation Overrides
        public override string GetName()
        {
            return "XPL Parser";
        }

        public override Operation NewInstance()
        {
            return new XPLParser();
        }
        #endregion
    }
}
