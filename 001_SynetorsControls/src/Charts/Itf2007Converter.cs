/*
 * Stores a set of valued points and the triangles that join them by point index, builds that
 * triangulation from raw points, and reads or writes it in a binary layout. Create copies points
 * from callbacks, then Util.PointsTriangulation runs an incremental Bowyer–Watson sweep. In that
 * sweep, points are sorted by X and a large super-triangle encloses them. PointTester checks each
 * live triangle's circumcircle against the next point, and HalfEdgeSet collects the boundary of
 * the removed triangles so new ones can be fanned to the point. LoadItf and SaveItf use one order:
 * a five-byte tag, point count, triangle count, offset of the point data, a length-prefixed
 * string, then two doubles and a float per point, then three ints per triangle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Linq;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// Vertices are zero-based positions in the Points collection of the same TriangulationSource.
    /// </summary>
    public class Triangle
    {
        public int V1
        {
            get;
            set;
        }

        public int V2
        {
            get;
            set;
        }

        public int V3
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Value is the float kept with each point; SaveItf writes it as four bytes after the point's
    /// two doubles.
    /// </summary>
    public class TriangulationSourcePointRecord
    {
        public Point Point
        {
            get;
            set;
        }

        public float Value
        {
            get;
            set;
        }

    }

    public class TriangulationSource
    {
        /// <summary>
        /// An edge between two vertex indices; for set lookups its direction does not matter, since
        /// EdgeComparer treats (B,E) and (E,B) as the same edge.
        /// </summary>
        class HalfEdge
        {
            public HalfEdge( int b, int e )
            {
                B = b;
                E = e;
            }

            public int B
            {
                get;
                set;
            }
            public int E
            {
                get;
                set;
            }
        }


        /// <summary>
        /// A set of undirected edges backed by a dictionary with null values. Add throws on an edge
        /// already present, so callers test Contains first. Enumeration yields the HalfEdge objects
        /// as added, each with its own B and E order.
        /// </summary>
        class HalfEdgeSet : IEnumerable<HalfEdge>
        {
            public IEnumerator<HalfEdge> GetEnumerator( )
            {
                return edges.Keys.GetEnumerator( );
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator( )
            {
                return GetEnumerator( );
            }

            public void Add( HalfEdge edge )
            {
                edges.Add( edge , null );
            }

            public void Remove( HalfEdge edge )
            {
                edges.Remove( edge );
            }

            public void Clear( )
            {
                edges.Clear( );
            }

            public int Count
            {
                get { return edges.Count; }
            }

            public bool Contains( HalfEdge edge )
            {
                return edges.ContainsKey( edge );
            }

            private Dictionary<HalfEdge, object> edges = new Dictionary<HalfEdge, object>( new EdgeComparer( ) );

            class EdgeComparer : IEqualityComparer<HalfEdge>
            {
                public bool Equals( HalfEdge e1 , HalfEdge e2 )
                {
                    return ( e1.B == e2.B && e1.E == e2.E ) || ( e1.B == e2.E && e1.E == e2.B );
                }
                public int GetHashCode( HalfEdge e1 )
                {
                    // Ordering the pair before hashing makes both directions agree: (3,5) and
                    // (5,3) both give 5*65536+3 = 327683. Indices above 32767 wrap in int
                    // arithmetic, which still hashes equal edges alike.
                    return 65536 * Math.Max( e1.B , e1.E ) + Math.Min( e1.B , e1.E );
                }
            }
        }

        class PointTester
        {
            /// <summary>
            /// Finds the circumcentre (X,Y) of P1, P2, P3 where the perpendicular bisectors of P1P2
            /// and P2P3 cross, then sets Inside when P lies within or on the circumcircle. A
            /// horizontal side has the vertical bisector x = midpoint, so those branches put that X
            /// into the other bisector instead of using an infinite slope. Returns false when both
            /// sides are horizontal, leaving Inside and Complete unchanged.
            /// </summary>
            public bool Test( Point P , Point P1 , Point P2 , Point P3 )
            {
                double yDiffP1P2 = Math.Abs( P1.Y - P2.Y );
                double yDiffP2P3 = Math.Abs( P2.Y - P3.Y );

                double X = 0;
                double Y = 0;

                // Both sides horizontal means all three points share one Y and have no
                // circumcircle.
                if ( ( yDiffP1P2 == 0 ) && ( yDiffP2P3 == 0 ) )
                    return false;

                if ( ( yDiffP1P2 == 0 ) && ( yDiffP2P3 != 0 ) )
                {
                    // Example: P1=(0,0), P2=(2,0), P3=(0,2) takes this branch, giving X=1 and
                    // Y=-((0-2)/(2-0))*(1-1)+1=1. The centre is then (1,1) and rr below is 2.
                    X = ( P2.X + P1.X ) / 2;
                    Y = -( ( P3.X - P2.X ) / ( P3.Y - P2.Y ) ) * ( X - ( ( P2.X + P3.X ) / 2 ) ) + ( ( P2.Y + P3.Y ) / 2 );
                }

                if ( ( yDiffP1P2 != 0 ) && ( yDiffP2P3 == 0 ) )
                {
                    X = ( P3.X + P2.X ) / 2;
                    Y = -( ( P2.X - P1.X ) / ( P2.Y - P1.Y ) ) * ( X - ( ( P1.X + P2.X ) / 2 ) ) + ( ( P1.Y + P2.Y ) / 2 );
                }

                if ( ( yDiffP1P2 != 0 ) && ( yDiffP2P3 != 0 ) )
                {
                    var m1 = -( ( P2.X - P1.X ) / ( P2.Y - P1.Y ) );
                    var m2 = -( ( P3.X - P2.X ) / ( P3.Y - P2.Y ) );
                    var mx1 = ( P1.X + P2.X ) / 2;
                    var mx2 = ( P2.X + P3.X ) / 2;
                    var my1 = ( P1.Y + P2.Y ) / 2;
                    var my2 = ( P2.Y + P3.Y ) / 2;
                    X = ( m1 * mx1 - m2 * mx2 + my2 - my1 ) / ( m1 - m2 );
                    // Y comes from the bisector of the side with the larger Y difference, whose
                    // slope was divided by the larger number.
                    Y = ( yDiffP1P2 > yDiffP2P3 ) ? m1 * ( X - mx1 ) + my1 : m2 * ( X - mx2 ) + my2;
                }


                var dx = P2.X - X;
                var dy = P2.Y - Y;
                // rr is the squared circumradius measured from P2; squared distances avoid a
                // square root.
                var rr = dx * dx + dy * dy;
                dx = P.X - X;
                dy = P.Y - Y;
                var drr = dx * dx + dy * dy;
                Inside = drr <= rr;
                // Complete means the whole circle lies left of P, because P.X exceeds X by more
                // than the radius. Since points arrive in ascending X, no later point can fall
                // inside, so the caller stops testing that triangle.
                Complete = X < P.X && ( P.X - X ) * ( P.X - X ) > rr;
                return true;
            }

            public bool Complete
            {
                get;
                private set;
            }

            public bool Inside
            {
                get;
                set;
            }
        }

        #region Public Methods
        /// <summary>
        /// getXY and getValue are called once per index here, and getXY many more times during
        /// triangulation, so it must return the same point for the same index. Fewer than three
        /// points give an empty Triangles collection.
        /// </summary>
        public static TriangulationSource Create( int count , Func<int , Point> getXY , Func<int , float> getValue )
        {
            var retval = new TriangulationSource( );
            retval.Points = new System.Collections.ObjectModel.ObservableCollection<TriangulationSourcePointRecord>( );

            for ( int i = 0 ; i < count ; i++ )
            {
                retval.Points.Add( new TriangulationSourcePointRecord( ) { Point = getXY( i ) , Value = getValue( i ) } );
            }

            retval.Triangles = new System.Collections.ObjectModel.ObservableCollection<Triangle>( TriangulationSource.Util.PointsTriangulation( count , getXY ) );
            return retval;
        }

        /// <summary>
        /// The BinaryReader wrapping the stream is not disposed here, so the stream stays open for
        /// the caller.
        /// </summary>
        public static TriangulationSource LoadItf( Stream stream )
        {
            var reader = new BinaryReader( stream );
            return LoadItf( reader );
        }

        /// <summary>
        /// Reads fields in the order SaveItf writes them, taking the string as raw bytes. A stream
        /// that ends early makes the BinaryReader throw EndOfStreamException.
        /// </summary>
        public static TriangulationSource LoadItf( BinaryReader reader )
        {

            var fileType = reader.ReadBytes( 5 );
            var pointCount = reader.ReadInt32( );
            var triangleCount = reader.ReadInt32( );
            var blockLength = reader.ReadInt32( );
            var stringCount = reader.ReadInt32( );
            var wkt = reader.ReadBytes( stringCount );
            var retval = new TriangulationSource( );

            retval.Points = new System.Collections.ObjectModel.ObservableCollection<TriangulationSourcePointRecord>( );

            for ( int i = 0 ; i < pointCount ; i++ )
            {
                retval.Points.Add( new TriangulationSourcePointRecord( ) { Point = new Point( reader.ReadDouble( ) , reader.ReadDouble( ) ) , Value = reader.ReadSingle( ) } );
            }

            retval.Triangles = new System.Collections.ObjectModel.ObservableCollection<Triangle>( );

            for ( int i = 0 ; i < triangleCount ; i++ )
            {
                retval.Triangles.Add( new Triangle( ) { V1 = reader.ReadInt32( ) , V2 = reader.ReadInt32( ) , V3 = reader.ReadInt32( ) } );
            }

            return retval;
        }

        const string CRS = "LOCAL_CS[]";
        public void SaveItf( Stream stream )
        {
            var writer = new BinaryWriter( stream );

            // BinaryWriter writes char arrays in its default UTF-8 encoding, so these five ASCII
            // characters take five bytes, matching LoadItf's ReadBytes(5).
            writer.Write( new char[] { 't' , 'i' , 'n' , '0' , '1' } );
            writer.Write( Points.Count );
            writer.Write( Triangles.Count );
            var stringLength = CRS.Length;
            // offset is where point data begins: the 5 tag bytes plus four 4-byte ints make 21,
            // plus the string bytes. For the 10-character CRS it is 31.
            var offset = 21 + stringLength;
            writer.Write( offset );
            writer.Write( stringLength );
            // The string goes out without BinaryWriter's own length prefix, since stringLength
            // above serves as one.
            writer.Write( CRS.ToCharArray( ) );
            for ( int i = 0 ; i < Points.Count ; i++ )
            {
                var P = Points[i].Point;
                writer.Write( P.X );
                writer.Write( P.Y );
                writer.Write( Points[i].Value );
            }
            for ( int i = 0 ; i < Triangles.Count ; i++ )
            {
                writer.Write( Triangles[i].V1 );
                writer.Write( Triangles[i].V2 );
                writer.Write( Triangles[i].V3 );
            }
            // Closing the writer also closes the stream passed in.
            writer.Close( );
            writer.Dispose( );
        }

        #endregion

        /// <summary>
        /// Create and LoadItf replace this with a new collection; SaveItf needs both Points and
        /// Triangles set.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TriangulationSourcePointRecord> Points
        {
            get;
            set;
        }

        public System.Collections.ObjectModel.ObservableCollection<Triangle> Triangles
        {
            get;
            set;
        }

        internal class Util
        {
            /// <summary>
            /// Returns triangles whose indices refer to the caller's original, unsorted positions;
            /// a count below 3 yields an empty list.
            /// </summary>
            public static List<Triangle> PointsTriangulation( int count , Func<int , Point> xy )
            {
                var retval = new List<Triangle>( );


                if ( count >= 3 )
                {
                    var indices = new List<int>( ) { Capacity = count };

                    for(int i = 0; i < count; ++i)
                    {
                        indices.Add( i );
                    }

                    // Sorting by X, then by Y for ties, makes the sweep visit points left to
                    // right; the Complete test relies on this order.
                    Comparison<int> comparer = ( a , b ) =>
                        xy( a ).X < xy( b ).X ? -1 : ( xy( a ).X > xy( b ).X ? 1 : xy( a ).Y.CompareTo( xy( b ).Y ) );

                    indices.Sort( comparer );

                    var xMin = xy( indices[0] ).X;
                    var xMax = xy( indices[count - 1] ).X;
                    var yMin = xy( indices[0] ).Y;
                    var yMax = yMin;

                    for ( int i = 1 ; i < count ; i++ )
                    {
                        yMin = Math.Min( yMin , xy( indices[i] ).Y );
                        yMax = Math.Max( yMax , xy( indices[i] ).Y );
                    }

                    var xDiff = xMax - xMin;
                    var yDiff = yMax - yMin;

                    // The super-triangle is scaled by the larger bounding-box side v around the
                    // box centre. Example: X in 0..10 and Y in 0..4 give v=10 and centre (5,2), so
                    // s0=(-195,-8), s1=(5,202) and s2=(205,-8).
                    var v = Math.Max( xDiff , yDiff );
                    var vx = ( xMax + xMin ) / 2;
                    var vy = ( yMax + yMin ) / 2;

                    var s0 = new Point( vx - 20 * v , vy - v );
                    var s1 = new Point( vx , vy + 20 * v );
                    var s2 = new Point( vx + 20 * v , vy - v );

                    // Slots are preallocated as 4*count and the Triangle objects reused; only the
                    // first totalTriangles entries are live. completed marks triangles whose
                    // circumcircle lies wholly left of the current point.
                    var triangles = new Triangle[4 * count];
                    var completed = new bool[triangles.Length];

                    var edges = new HalfEdgeSet( );
                    var pointTester = new PointTester( );

                    var totalTriangles = 0;


                    // The super-triangle uses indices count, count+1 and count+2, which newPoint
                    // maps to s0, s1 and s2.
                    triangles[0] = new Triangle( ) { V1 = count , V2 = count + 1 , V3 = count + 2 };
                    completed[0] = false;
                    for ( int i = 1 ; i < triangles.Length ; i++ )
                    {
                        triangles[i] = new Triangle( );
                        completed[i] = false;
                    }
                    totalTriangles++;

                    // Indices below count are positions in sorted order, not the caller's indices;
                    // they are mapped back through indices when results are copied out.
                    var newPoint = new Func<int , Point>( i => i < count ? xy( indices[i] ) : ( i == count ? s0 : ( i == count + 1 ? s1 : s2 ) ) );
                    for ( int pointIt = 0 ; pointIt < count ; pointIt++ )
                    {
                        edges.Clear( );

                        for ( int triangleIt = 0 ; triangleIt < totalTriangles ; triangleIt++ )
                        {
                            if ( completed[triangleIt] )
                                continue;

                            pointTester.Test( newPoint( pointIt ) , newPoint( triangles[triangleIt].V1 ) , newPoint( triangles[triangleIt].V2 ) , newPoint( triangles[triangleIt].V3 ) );
                            completed[triangleIt] = pointTester.Complete;

                            if ( pointTester.Inside )
                            {
                                // Each edge of a triangle whose circumcircle holds the point is
                                // toggled. An edge shared by two removed triangles is added and
                                // then removed, so only the outer boundary of the removed region
                                // stays.
                                var e = new HalfEdge( triangles[triangleIt].V1 , triangles[triangleIt].V2 );

                                if ( edges.Contains( e ) )
                                {
                                    edges.Remove( e );
                                }
                                else
                                {
                                    edges.Add( e );
                                }

                                e = new HalfEdge( triangles[triangleIt].V2 , triangles[triangleIt].V3 );

                                if ( edges.Contains( e ) )
                                {
                                    edges.Remove( e );
                                }
                                else
                                {
                                    edges.Add( e );
                                }

                                e = new HalfEdge( triangles[triangleIt].V3 , triangles[triangleIt].V1 );

                                if ( edges.Contains( e ) )
                                {
                                    edges.Remove( e );
                                }
                                else
                                {
                                    edges.Add( e );
                                }

                                // The triangle is deleted by copying the last live triangle and
                                // its completed flag into this slot; triangleIt-- makes the loop
                                // test the moved triangle next.
                                triangles[triangleIt].V1 = triangles[totalTriangles - 1].V1;
                                triangles[triangleIt].V2 = triangles[totalTriangles - 1].V2;
                                triangles[triangleIt].V3 = triangles[totalTriangles - 1].V3;
                                completed[triangleIt] = completed[totalTriangles - 1];

                                totalTriangles--;
                                triangleIt--;
                            }
                        }


                        // Each boundary edge plus the new point forms a new triangle. These are
                        // appended past the scanned range and first tested against the next point.
                        foreach ( var edge in edges )
                        {
                            triangles[totalTriangles].V1 = edge.B;
                            triangles[totalTriangles].V2 = edge.E;
                            triangles[totalTriangles].V3 = pointIt;
                            completed[totalTriangles] = false;
                            totalTriangles++;
                        }
                    }

                    for ( int i = 0 ; i < totalTriangles ; i++ )
                    {
                        // Triangles touching any super-triangle vertex, index count or above, are
                        // dropped; the rest have their sorted positions mapped back to the
                        // caller's indices.
                        if ( triangles[i].V1 < count && triangles[i].V2 < count && triangles[i].V3 < count )
                        {
                            retval.Add( new Triangle( ) { V1 = indices[triangles[i].V1] , V2 = indices[triangles[i].V2] , V3 = indices[triangles[i].V3] } );
                        }
                    }
                }
                return retval;
            }
        }
    }
}
