/*
 * Brushes are sealable and cloneable; an indirect brush becomes a direct one once SetBounds
 * supplies its rectangle, and by itself converts to a null native brush.
 */
namespace Synetors.Documents.Reports.Graphics
{
	public abstract class Brush : SealableBase
	{
		public abstract BrushType Type {get;}
		public abstract Brush Clone();
		internal abstract System.Drawing.Brush ToNative();
	}
 
 
 
	public abstract class DirectBrush : Brush
	{
	}



	public abstract class IndirectBrush : Brush
	{
		public abstract DirectBrush SetBounds(float x, float y, float width, float height);

		internal override System.Drawing.Brush ToNative()
		{
            return null;
		}
	}
}
