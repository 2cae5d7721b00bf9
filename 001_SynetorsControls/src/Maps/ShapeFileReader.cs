using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Text;
using System.Globalization;


namespace Synetors.Controls.Maps
{
    public class ShapefileRecord : DependencyObject
    {
		#region Properties

		#region Fields

		public Dictionary<string, object> Fields { get; set;}

		#endregion //Fields

		#region Points

		public List<List<System.Windows.Point>> Points { get; set;}

		#endregion //Points

		#endregion //Properties
	}

    internal static class ShapeFileUtil
    {
    	#region Enums
        internal enum ShapeType
        {
            None = 0,
            Point = 1,
            PolyLine = 3,
            Polygon = 5,
            PolyPoint = 8,
            PointZ = 11,
            PolyLineZ = 13,
            PolygonZ = 15,
            PolyPointZ = 18,
            PointM = 21,
            PolyLineM = 23,
            PolygonM = 25,
            PolyPointM = 28,
            PolyPatch = 31
        }
        public enum XBaseDataType : int
        {
            Character,		//     Character (text)
            Number,			//     Number (Numeric)
            Logical,		//     Logical (“?” to denote not initialized)
            Date,			//     Date (YYYYMMDD)
            Memo,			//     Memo (Character)
            FloatingPoint,	//     Floating Point (Numeric)
            Binary,			//     Binary (Memo)
            General,		//     General (OLE)
            Picture,		//     Picture (Memo)
            Currency,		//     Currency
            DateTime,		//     DateTime
            Integer,		//     Integer
            VariField,      //     Variable Field
            Variant,        //     Variant
            Timestamp,      //     Timestamp	
            Double,         //     Double
            AutoIncrement,  //     Auto Increment

        }
        //Character - C, Number - N, Logical - L, Date - D, Memo - M, Floating point - F, Binary - B, 
        //General - G, Picture - P, Currency - Y, DateTime - T, Integer - I, Variable Field - V, 
        //Variant - X, Timestamp - @, Double - O, Auto-increment - +
    	#endregion //Enums

		#region Members

		private static Dictionary<char, XBaseDataType> dbfBaseDataTypes;

		#endregion //Members

		#region Constructor

		static ShapeFileUtil()
		{
			dbfBaseDataTypes = new Dictionary<char, XBaseDataType>();
			dbfBaseDataTypes['C'] = XBaseDataType.Character;
			dbfBaseDataTypes['N'] = XBaseDataType.Number;
			dbfBaseDataTypes['L'] = XBaseDataType.Logical;
			dbfBaseDataTypes['D'] = XBaseDataType.Date;
			dbfBaseDataTypes['M'] = XBaseDataType.Memo;
			dbfBaseDataTypes['F'] = XBaseDataType.FloatingPoint;
			dbfBaseDataTypes['B'] = XBaseDataType.Binary;
			dbfBaseDataTypes['G'] = XBaseDataType.General;
			dbfBaseDataTypes['P'] = XBaseDataType.Picture;
			dbfBaseDataTypes['Y'] = XBaseDataType.Currency;
			dbfBaseDataTypes['T'] = XBaseDataType.DateTime;
			dbfBaseDataTypes['I'] = XBaseDataType.Integer;
			dbfBaseDataTypes['V'] = XBaseDataType.VariField;
			dbfBaseDataTypes['X'] = XBaseDataType.Variant;
			dbfBaseDataTypes['@'] = XBaseDataType.Timestamp;
			dbfBaseDataTypes['O'] = XBaseDataType.Double;
			dbfBaseDataTypes['+'] = XBaseDataType.AutoIncrement;
		}

		#endregion //Constructor

    	#region Methods

		#region ReadHeader
		public static Header ReadHeader(BinaryReader shpReader, BinaryReader dbfReader)
        {
            Header h = new Header();

            // The file code and file length are stored big-endian, while the other header fields
            // are little-endian.
            int fileCode = swap(shpReader.ReadInt32());
            if (fileCode != 9994)
            {
                throw new Exception("Corrupt Shp file - incorrect file code");
            }
            shpReader.ReadInt32();				//SpatialIndexSize
            shpReader.ReadInt32();				//Unused
            shpReader.ReadInt32();				//Unused
            shpReader.ReadInt32();				//Unused
            shpReader.ReadInt32();				//Unused
            int fileLength = swap(shpReader.ReadInt32());
            shpReader.ReadInt32();				// Version (little-endian)
            h.ShapeType = (ShapeType)shpReader.ReadInt32();

            Point MinBounds = new Point();
            Point MaxBounds = new Point();
            MinBounds.X = shpReader.ReadDouble();
            MinBounds.Y = shpReader.ReadDouble();
            MaxBounds.X = shpReader.ReadDouble();
            MaxBounds.Y = shpReader.ReadDouble();
            shpReader.ReadDouble();				//Unused
            shpReader.ReadDouble();				//Unused
            shpReader.ReadDouble();				//Unused
            shpReader.ReadDouble();				//Unused
            // Bounds are stored as min and max corners; the Rect needs a width and height, for
            // example min 2,3 and max 10,7 give size 8 by 4.
            h.Bounds = new Rect(MinBounds.X, MinBounds.Y, MaxBounds.X - MinBounds.X, MaxBounds.Y - MinBounds.Y);

            if (dbfReader != null)
            {
				byte info = dbfReader.ReadByte();
                // Only a first byte of exactly 3 is accepted; any other value throws.
                if (info != 3)
                {
                    throw new Exception("Corrupt Dbf file - wrong version number");
                    
                }
                dbfReader.ReadByte();	//YY - Last Updated Year (trailing digits only)
                dbfReader.ReadByte();	//MM - Last Updated Month
                dbfReader.ReadByte();	//DD - Last Updated Day
                dbfReader.ReadUInt32();	//Number of Records (dBase Iv and V Byte order - Little endian) //dBase III Byte order - Big endian
                dbfReader.ReadUInt16();	//Length of Header
                // Record length counts one leading record marker byte, so the descriptor loop
                // stops once field lengths reach length minus 1.
                ushort recordLength = dbfReader.ReadUInt16();	//Length of Record
                dbfReader.ReadBytes(2);	//Reserved - Filled with 0
                dbfReader.ReadBytes(1);	//Incomplete transaction
                dbfReader.ReadBytes(1);	//Encryption Flag
                dbfReader.ReadBytes(4);	//Reserved - Filled with 0
                dbfReader.ReadBytes(8);	//Reserved - Filled with 0
                dbfReader.ReadBytes(1);	//Production MDX file flag
                dbfReader.ReadBytes(1);	//Language driver ID (code page mark) - “3” If reserved, filled with 0
                dbfReader.ReadBytes(2);	//Reserved - Filled with 0

                int fieldPos = 0;
                // If the declared record length is shorter than the field lengths, reading stops
                // early; if it is longer, descriptors are read past the array and the terminator
                // check fails.
                while (fieldPos < recordLength - 1)
                {
                    XBaseField field = new XBaseField();

                    // Only the first 10 of the 11 name bytes are decoded, and the padding zeros
                    // are stripped.
                    field.Name = System.Text.Encoding.UTF8.GetString(dbfReader.ReadBytes(11), 0, 10).Replace("\0", "");	//Field Name with length of 11 (dBase Iv and V Byte order - Little endian)//Field Name with length of 10 (dBase III Byte order - Big endian)
                    // A type letter that is not in the table throws KeyNotFoundException.
                    field.Type = dbfBaseDataTypes[System.Text.Encoding.UTF8.GetString(dbfReader.ReadBytes(1), 0, 1)[0]];	//Field type (see below)
                    dbfReader.ReadBytes(4);	//Data Address not used
                    field.Length = dbfReader.ReadByte();	//Length - Field Length in bytes
                    dbfReader.ReadBytes(15);	//Unused

                    h.dbfBaseFields.Add(field);

                    // A field of length zero never advances the position, so the loop keeps
                    // reading further descriptors.
                    fieldPos += field.Length;
                }

                //Terminator
                if (dbfReader.ReadByte() != 0x0d)
                {
                    throw new Exception("Corrup Dbf file - Missing field descriptor array terminator");
                }
            }

            return h;
        }
		#endregion //ReadHeader

		#region ReadShape
		public static ShapefileRecord ReadShape(Header shapeHeader, BinaryReader shpReader, BinaryReader dbfReader)
        {
            // The record number is read only to advance the stream; the parser depends on each
            // shape reader consuming exactly its own content, and PolygonZ uses the content length
            // to tell whether its optional M block is there.
            int recordNumber = swap(shpReader.ReadInt32());
            int contentLength = swap(shpReader.ReadInt32());
            ShapeType shapeType = (ShapeType)shpReader.ReadInt32();

            ShapefileRecord r = null;
            switch (shapeType)
            {
                case ShapeType.Point:
                    r = ReadSymbol(shpReader);
                    break;
                case ShapeType.PolyLine:
                    r = ReadPath(shpReader);
                    break;
                case ShapeType.Polygon:
                    r = ReadSurface(shpReader);
                    break;
                case ShapeType.PolygonZ:
                    r = ReadSurfaceZ(shpReader, contentLength);
                    break;	
            }
            // Unhandled shape types, including None, Z, M and multipoint variants other than
            // PolygonZ, leave r null and end up here.
            if (r == null)
            {
                throw new Exception("Corrupt Shp file - failed to read " + shapeType.ToString());
            }

            if (dbfReader != null)
            {
                //Read Record Marker
                dbfReader.ReadBytes(1);
                r.Fields = new Dictionary<string, object>();
                foreach (XBaseField field in shapeHeader.dbfBaseFields)
                {
                    byte[] fieldBytes = dbfReader.ReadBytes(field.Length);
                    // Decoding uses the field's byte length, so multi-byte UTF-8 characters can be
                    // split at the field boundary.
                    string fieldString = System.Text.Encoding.UTF8.GetString(fieldBytes, 0, field.Length);
                   
					double DoubleValue;
					DateTime DateValue;
					float FloatValue;
                    switch (field.Type)
                    {
                        case XBaseDataType.Number:
							// Values that cannot be parsed, such as blanks, are left out of Fields
							// rather than stored as null, so a missing key can mean an empty
							// value.
							if (double.TryParse(fieldString, NumberStyles.Float, CultureInfo.InvariantCulture, out DoubleValue))
							{
								// Add throws on a duplicate field name within one record.
								r.Fields.Add(field.Name, DoubleValue);
							} break;
                        case XBaseDataType.FloatingPoint:
							if (float.TryParse(fieldString, NumberStyles.Float, CultureInfo.InvariantCulture, out FloatValue))
							{
								r.Fields.Add(field.Name, FloatValue);
							} break;
                        case XBaseDataType.Character:
                            r.Fields.Add(field.Name, fieldString.Trim());
                            break;
                        case XBaseDataType.Date:
							// dBase dates are stored as YYYYMMDD.
							if (DateTime.TryParseExact(fieldString.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateValue))
							{
								r.Fields.Add(field.Name, DateValue);
							} break;
                        case XBaseDataType.Logical:
							// T, t, Y and y are true, F, f, N and n false; "?" or a blank is not
							// initialized and is left out, as a blank number is.
							if ("TtYyFfNn".IndexOf(fieldString[0]) >= 0)
							{
								r.Fields.Add(field.Name, "TtYy".IndexOf(fieldString[0]) >= 0);
							} break;
					default:
							// Memo and the other mapped types that have no case here reject the
							// whole record.
							throw new Exception("Unrecognized field type");
                    }
                }
            }
            return r;
        }
		#endregion //ReadShape	
		#endregion //Methods

		#region Private Methods

		#region swap
		/// <summary>
		/// Reverses the byte order of a 32-bit value, for example 0x0A0B0C0D becomes 0x0D0C0B0A;
		/// widening to Int64 keeps the top-byte mask from being sign-extended.
		/// </summary>
		private static int swap(int i)
        {
            System.Int64 ii = (System.Int64)i;
            ii = ((ii & 0xFF) << 24) | ((ii & 0xFF00) << 8) | ((ii & 0xFF0000) >> 8) | ((ii & 0xFF000000) >> 24);
            return (int)ii;
        }
		#endregion //swap

		#region CheckCount
		/// <summary>
		/// Guards against corrupt counts before allocating arrays; the length check runs only on
		/// seekable streams.
		/// </summary>
		private static void CheckCount(BinaryReader shpReader, int count, int itemSize)
        {
            if (count < 0)
            {
                throw new Exception("Corrupt Shp file - negative element count");
            }
            Stream stream = shpReader.BaseStream;
            // The multiply is done in long so that a count near int.MaxValue times 16 cannot
            // overflow.
            if (stream.CanSeek && (long)count * itemSize > stream.Length - stream.Position)
            {
                throw new Exception("Corrupt Shp file - element count exceeds file length");
            }
        }
		#endregion //CheckCount

		#region ReadSymbol
		private static ShapefileRecord ReadSymbol(BinaryReader shpReader)
        {
            Point p = new Point();
            p.X = shpReader.ReadDouble();
            p.Y = shpReader.ReadDouble();
            ShapefileRecord r = new ShapefileRecord();
            r.Points = new List<List<System.Windows.Point>>
            {
                new List<Point>
                { 
                    p
                }
            };
            
            return r;
        }
		#endregion //ReadSymbol

		#region ReadPath
		private static ShapefileRecord ReadPath(BinaryReader shpReader)
        {
            Point p = new Point();
            Point min = new Point();
            min.X = shpReader.ReadDouble();
            min.Y = shpReader.ReadDouble();
            Point max = new Point();
            max.X = shpReader.ReadDouble();
            max.Y = shpReader.ReadDouble();
            Rect box = new Rect(min.X, min.Y, max.X - min.X, max.Y - min.Y);

            int numParts = shpReader.ReadInt32();	//NumParts
            int numPoints = shpReader.ReadInt32();	//NumPoints
            CheckCount(shpReader, numParts, 4);
            CheckCount(shpReader, numPoints, 16);

            int[] parts = new int[numParts];
            for (int i = 0; i < numParts; i++)
            {
                parts[i] = shpReader.ReadInt32();
                // Part start indices must lie in 0 to numPoints and must not decrease, so every
                // computed length is zero or more.
                if (parts[i] < 0 || parts[i] > numPoints || (i > 0 && parts[i] < parts[i - 1]))
                {
                    throw new Exception("Corrupt Shp file - invalid part index");
                }
            }

            List<List<Point>> pointCollections = new List<List<Point>>();
            for (int i = 0; i < numParts; i++)
            {
                // Each part runs to the next part's start, and the last one runs to numPoints; for
                // parts 0,5 and 12 points the lengths are 5 and 7.
                int len = (i < numParts - 1 ? parts[i + 1] : numPoints) - parts[i];
                List<Point> s = new List<Point>(len);
                for (int j = 0; j < len; j++)
                {
                    p.X = shpReader.ReadDouble();
                    p.Y = shpReader.ReadDouble();
                    s.Add(p);
                }
                // Empty parts are dropped, so the number of lists in Points can be smaller than
                // numParts.
                if (s.Count > 0)
                {
                    pointCollections.Add(s);
                }
            }

            ShapefileRecord r = new ShapefileRecord();
            r.Points = pointCollections;
            return r;
        }
		#endregion //ReadPath

		#region ReadSurfaceZ
		/// <summary>
		/// The Z and M blocks are read and discarded only to keep the stream aligned with the next
		/// record; the points stay 2D. The M block is optional: it is there only when the content
		/// length (in 16-bit words) runs past the Z block.
		/// </summary>
		private static ShapefileRecord ReadSurfaceZ(BinaryReader shpReader, int contentLength)
        {
            int numParts;
            int numPoints;

            ShapefileRecord r = ReadSurface(shpReader, out numParts, out numPoints);
            shpReader.ReadDouble();	//Z - Bounds Zmin
            shpReader.ReadDouble();	//Z - Bounds Zmax

            for (int i = 0; i < numPoints; i++)
                shpReader.ReadDouble();	//Z - offsets
   
            // Shape type, box, counts, parts, points and the Z block come to 60 + 4 * numParts +
            // 24 * numPoints bytes.
            if ((long)contentLength * 2 > 60 + 4L * numParts + 24L * numPoints)
            {
                shpReader.ReadDouble();	//M - Bounds Mmin
                shpReader.ReadDouble();	//M - Bounds Mmax
                for (int i = 0; i < numPoints; i++)
                {
                    shpReader.ReadDouble();	//M - offsets
                }
            }
            return r;
        }
		#endregion //ReadSurfaceZ

		#region ReadSurface
		private static ShapefileRecord ReadSurface(BinaryReader shpReader)
        {
            int numParts;
            int numPoints;
            return ReadSurface(shpReader, out numParts, out numPoints);
        }
		#endregion //ReadSurface

		#region ReadSurface
		private static ShapefileRecord ReadSurface(BinaryReader shpReader, out int numParts, out int numPoints)
        {
            Point p = new Point();
            Point min = new Point();
            min.X = shpReader.ReadDouble();
            min.Y = shpReader.ReadDouble();
            Point max = new Point();
            max.X = shpReader.ReadDouble();
            max.Y = shpReader.ReadDouble();
            Rect box = new Rect(min.X, min.Y, max.X - min.X, max.Y - min.Y);

            numParts = shpReader.ReadInt32();	//NumParts
            numPoints = shpReader.ReadInt32();	//NumPoints
            CheckCount(shpReader, numParts, 4);
            CheckCount(shpReader, numPoints, 16);

            int[] parts = new int[numParts];
            for (int i = 0; i < numParts; i++)
            {
                parts[i] = shpReader.ReadInt32();
                if (parts[i] < 0 || parts[i] > numPoints || (i > 0 && parts[i] < parts[i - 1]))
                {
                    throw new Exception("Corrupt Shp file - invalid part index");
                }
            }

            List<List<Point>> pointCollections = new List<List<Point>>();
            for (int i = 0; i < numParts; i++)
            {
                // Same part length rule as in ReadPath.
                int len = (i < numParts - 1 ? parts[i + 1] : numPoints) - parts[i];
                List<Point> s = new List<Point>(len);
                // The first vertex of each ring is read and discarded; since rings are closed, the
                // last vertex repeats it, so each ring keeps len minus 1 points.
                p.X = shpReader.ReadDouble();
                p.Y = shpReader.ReadDouble();
                // A part with length zero still reads one point above, which moves the stream out
                // of alignment with the next part.
                for (int j = 1; j < len; j++)
                {
                    p.X = shpReader.ReadDouble();
                    p.Y = shpReader.ReadDouble();
                    s.Add(p);
                }
                // Rings left with one point or fewer after dropping the first vertex are
                // discarded.
                if (s.Count > 1)
                {
                    pointCollections.Add(s);
                }
            }

            ShapefileRecord r = new ShapefileRecord();
            r.Points = pointCollections;
            return r;
        }
		#endregion //ReadSurface
		#endregion //Methods
            
		#region Structures

		#region Header
		public class Header
        {
			#region Properties

			#region Public Properties

			#region Fields

			/// <summary>
			/// Kept in descriptor order; ReadShape relies on that order to slice each record's
			/// bytes.
			/// </summary>
			public List<XBaseField> dbfBaseFields = new List<XBaseField>();

			#endregion //Fields

			#region ShapeType

			public ShapeType ShapeType { get; set;}

			#endregion //ShapeType

			#region Bounds

			public Rect Bounds { get; set;}

			#endregion //Bounds

			#region XYMin

			// The shapefile header actually contains the min points of X, Y, Z and M.
			// We use our Bounds rectangle for this, so we should calculate these values
			// from that rectangle.
			public Point XYMin
			{
				get
				{
					Rect bounds = this.Bounds;
					return new Point(bounds.Left, this.Bounds.Top);
				}
			}

			#endregion //XYMin

			#region XYMax

			// The shapefile header actually contains the max points of X, Y, Z and M.
			// We use our Bounds rectangle for this, so we should calculate these values
			// from that rectangle.
			public Point XYMax
			{
				get
				{
					Rect bounds = this.Bounds;
					return new Point(bounds.Right, this.Bounds.Bottom);
				}
			}

			#endregion //XYMax

			#endregion //Public Properties

			#endregion //Properties
		}
		#endregion //Header

		public class XBaseField
        {
			#region Members
			#region Public
			public string Name;
            public XBaseDataType Type;
            public byte Length;
			#endregion //Public
			#endregion //Members
		}

		#endregion //Structures
	}


}
