/*
 * Models a gradient as an ordered list of stops, each a color at a position. The list can be
 * copied, compared stop by stop, padded to span 0 to 1, and converted to and from the
 * System.Drawing ColorBlend. Sealing the list also seals each stop, and the stop setters and the
 * Color-taking Add and Insert overloads check VerifyNotSealed first.
 */
namespace Synetors.Documents.Reports.Graphics
{
	using System;
    using System.Collections.Generic;
	using System.Drawing.Drawing2D;


	public class ColorBlendEntry : SealableBase
	{
		private Color _color;
		private float _position;
		
		
		public ColorBlendEntry(Color color, float position)
		{
			if (color == null)
				throw new ArgumentNullException("color");

            _color = color;
			_position = position;
		}
		
		
		public Color Color
		{
			get { return _color; }
			set
			{
				VerifyNotSealed(this);
				if (value == null)
					throw new ArgumentNullException();
				_color = value;
			}
		}
		
		
		public float Position
		{
			get { return _position; }
			set
			{
				VerifyNotSealed(this);
				_position = value;
			}
		}
		

		public ColorBlendEntry Clone()
		{
			return new ColorBlendEntry(_color, _position);
		}
		

		public bool Equals(ColorBlendEntry entry)
		{
			if (entry == null) return false;
			if ((object)entry == (object)this) return true;
			// Colors compare through Color.Equals and positions by exact float equality, so 0.5
			// and 0.50001 count as different stops.
			if (_color.Equals(entry.Color) && _position == entry.Position) return true;
			return false;
		}
	}
	

	
	public class ColorBlend : List<ColorBlendEntry> , ISealable
	{
		private bool _sealed;
				

		public ColorBlend() {}
		

		public ColorBlend(System.Drawing.Drawing2D.ColorBlend blend)
		{
			if (blend == null)
				throw new ArgumentNullException("blend");

            // Colors and Positions are read at the same index, so Positions must be at least as
            // long as Colors or the indexing throws.
            for (int i = 0, l = blend.Colors.Length; i < l; i++)
			{
			    var c = new Color(blend.Colors[i]);
			    var p = blend.Positions[i];
			    this.Add(c, p);
		    }
		}
		
		
		public void Add(Color color, float position)
		{
			SealableBase.VerifyNotSealed(this);
			base.Add(new ColorBlendEntry(color, position));
		}

		public ColorBlend Clone()
		{
			var blend = new ColorBlend();
            // The copy starts unsealed because its _sealed defaults to false, and each stop is a
            // new entry built from the original's values.
            foreach (var entry in this)
				blend.Add(entry.Clone());
			return blend;
		}
		
		
		/// <summary>
		/// Pads the blend to cover 0 to 1 by repeating the end colors: stops red at 0.2 and blue at
		/// 0.8 become red 0, red 0.2, blue 0.8, blue 1. An empty blend throws at this[0].
		/// </summary>
		public ColorBlend Complete()
		{
			var blend = new ColorBlend();
			if (this[0].Position != 0)
				blend.Add(this[0].Color, 0);
			foreach (var entry in this)
				blend.Add(entry.Clone());
            if (this[this.Count - 1].Position != 1)
				blend.Add(this[this.Count - 1].Color, 1);
			
			return blend;
		}
				
		
		public void Insert(int index, Color color, float position)
		{
			SealableBase.VerifyNotSealed(this);
			base.Insert(index, new ColorBlendEntry(color, position));
		}
				
		
		public bool Equals(ColorBlend blend)
		{
			if ((object)blend == null) return false;
			if ((object)blend == (object)this) return true;
			if (blend.Count != this.Count) return false;

			int i = 0;
            foreach (var entry in this)
			{
				// Stops are matched by index, so the same stops in a different order make the
				// blends unequal.
				if (entry.Equals(blend[i]) == false) return false;
				i++;
			}
			
			return true;
		}
		
		
		public void Seal()
		{
			_sealed = true;
			foreach (var entry in this)
				entry.Seal();
		}
				
		
		internal System.Drawing.Drawing2D.ColorBlend ToNative()
		{
			int l = this.Count;
            var nativeBlend = new System.Drawing.Drawing2D.ColorBlend(l);
			for (int i = 0; i < l; i++)
			{
                var entry = this[i];
				nativeBlend.Colors[i] = entry.Color.ToNative();
				nativeBlend.Positions[i] = entry.Position;
			}

			return nativeBlend;
		}
		
		
		#region ISealable Members
		
		public bool IsSealed
		{
			get { return _sealed; }
		}
		
		#endregion ISealable Members
	}
}
