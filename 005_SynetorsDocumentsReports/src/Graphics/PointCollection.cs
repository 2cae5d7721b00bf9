/*
 * Extends a list of points with overloads that take raw coordinates, and parses a string into
 * points by reading runs of digits and dots as numbers, then pairing them in order as x and y.
 */
using System;
using System.Collections.Generic;
using System.Security;

using Synetors.Documents.Reports.Utils;

namespace Synetors.Documents.Reports.Graphics
{
	//  *****************************************************************

	#region PointCollection Class
	/// <summary>
	/// Contains a collection of points.
	/// </summary>
	public class PointCollection : List<Point>
	{
		public void Add(Single x, Single y)
		{
			base.Add(new Point(x, y));
		}

		public void Insert(Int32 index, Single x, Single y)
		{
			base.Insert(index, new Point(x, y));
		}

		internal static PointCollection Parse(string data)
		{
			if(data == null || data.Length == 0)
				return null;

			CharBuffer sb = new CharBuffer();
			IList<Single> list = new List<Single>();
			char c;
			PointCollection points;
			Int32 i, count;

			foreach(char c1 in data)
			{
				c = c1;
				// Any other character ends the current number, so "1,2 3.5,4" yields 1, 2, 3.5, 4.
				if (char.IsDigit(c) || c == '.')
				{
					sb.Add(c);
				}
				else if (sb.Count > 0)
				{
					list.Add(Convert.ToSingle(sb.ToString(), Converter.NumberFormatInfo));
					sb.Clear();
				}
			}

			// Keeps the last number when the string ends on a digit.
			if (sb.Count > 0)
			{
				list.Add(Convert.ToSingle(sb.ToString(), Converter.NumberFormatInfo));
			}

			points = new PointCollection();

			i = 0;
			// Drops an odd trailing number: five values give a count of four, which makes two
			// points.
			count = (list.Count / 2) * 2;
			while (i < count)
			{
				// C# evaluates arguments left to right, so list[i] becomes X and the next entry
				// becomes Y.
				points.Add(new Point(list[i++], list[i++]));
			}

			return points;
		}
	}

	#endregion // PointCollection Class
}
