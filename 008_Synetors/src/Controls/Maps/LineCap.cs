namespace Synetors.Controls.Maps
{
    /// <summary>
    /// Specifies the type of LineCap at the end of a line.
    /// </summary>
    public enum LineCap
    {
		/// <summary>
		/// No LineCap.
		/// </summary>
        None,
        /// <summary>
        /// Draws a solid circular end cap.
        /// </summary>
        Ellipse,
        /// <summary>
        /// Draws an arrow shape.
        /// </summary>
        Arrow,
        /// <summary>
        /// Draws a filled arrow shape.
        /// </summary>
        SolidArrow,
        /// <summary>
        /// Draws a diamond shape;
        /// </summary>
        Diamond,
        /// <summary>
        /// Draws a 'tee' (T) shape.
        /// </summary>
        Tee,
        /// <summary>
        /// Draws a square cap.
        /// </summary>
        Square,
        /// <summary>
        /// Draws a cross (+) shape.
        /// </summary>
        Cross
    }
}
