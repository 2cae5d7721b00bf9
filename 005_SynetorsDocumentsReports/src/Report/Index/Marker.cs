using System;
using Synetors.Documents.Reports.Graphics;

using M2PrIn = Synetors.Documents.Reports.Report.Projection.Index;
using M2PrMs = Synetors.Documents.Reports.Report.Projection.Index.MarkerArea;
using PrComposition = Synetors.Documents.Reports.Report.Projection.Composition;

namespace Synetors.Documents.Reports.Report.Index
{
  /// <summary>
  /// Defines an index marker.
  /// </summary>
  /// <remarks>
  /// This is a special element which mark references for an index.
  /// </remarks>
  internal class Marker : Element
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of <see cref="Marker"/> class with a given <see cref="Index"/>
    /// and a letter.
    /// </summary>
    /// <param name="report">The report instance.</param>
    /// <param name="index">The marked index.</param>
    /// <param name="letter">The letter which is actual index for the reference.</param>
    public Marker(Report report, Index index, Char letter)
      : base(report)
    {
      _index = index;
      _letter = letter;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the index.
    /// </summary>
    /// <value>The index.</value>
    public Index Index
    {
      get
      {
        return _index;
      }
    }
    /// <summary>
    /// Gets the letter.
    /// </summary>
    /// <value>The letter.</value>
    public Char Letter
    {
      get
      {
        return _letter;
      }
    }

    #endregion

    #region Methods

    #region Element Members

    /// <summary>
    /// Measures accordingly to a given composition, mode and graphics context.
    /// </summary>
    /// <param name="composition">The composition.</param>
    /// <param name="graphics">The graphics.</param>
    /// <param name="mode">The mode.</param>
    public override MeasureResult Measure(PrComposition composition, IGraphics graphics, MeasureMode mode)
    {
      M2PrMs area = null;

      // The font is set on the shared graphics context before its metrics are read, and it stays
      // set after this call returns.
      graphics.Font = _index.Alphabet.Style.Font;

      // The row height is one font line plus the alphabet's top and bottom indents. For example, a
      // line height of 12 with indents of 2 and 2 gives 16.
      float height = graphics.FontMetrics.Height + _index.Alphabet.Indents.Top + _index.Alphabet.Indents.Bottom;
      
      while (true)
      {
        switch (_state)
        {
          case MeasureState.Start:
          {
            _freshBreak = false;

            // attempt to fit the entire element in the parent
            switch (mode)
            {
              case MeasureMode.Normal:
              {
                _state = MeasureState.CheckOffset;

                break;
              }
              case MeasureMode.Flush:
                case MeasureMode.MasterFlush:
              {
                // if we have no more room we are done
                if (composition.ResidualHeight > 0)
                {
                  _state = MeasureState.Create;
                }
                else
                {
                  _state = MeasureState.End;
                }

                break;
              }
            }
            break;
          }
          case MeasureState.FreshBreak:
          {
            _freshBreak = true;

            // we are in a situation with our parent when if we
            // do not fit we cannot break, we need an empty area for
            // us and for everybody else at the same level

            switch (mode)
            {
              case MeasureMode.Normal:
              {
                _state = MeasureState.CheckOffset;

                break;
              }
              case MeasureMode.Flush:
                case MeasureMode.MasterFlush:
              {
                // if we have no more room we are done
                if (composition.ResidualHeight > 0)
                {
                  _state = MeasureState.Create;
                }
                else
                {
                  _state = MeasureState.End;
                }

                break;
              }
            }
            break;
          }
          // Unlike the rotator, a marker has no margins, so only the row height is tested against
          // the residual space.
          case MeasureState.CheckOffset:
          {
            // we do not have any room left and even a new empty area
            // will not fit to the parent's residual space
            if (composition.ResidualHeight < height)
            {
              _state = MeasureState.FreshBreak;

              return MeasureResult.BreakBefore;
            }

            _state = MeasureState.Create;

            break;
          }
          case MeasureState.Create:
          {
            // create area
            area = new M2PrMs(this);

            area.Parent = composition;

            area.Left = composition.Scene.Left;
            area.Top = composition.Scene.Top + composition.ActiveHeight;

            area.Width = composition.Scene.Width;
            area.Height = height;

            // The Paddings constructor takes the indents in the order left, right, top, bottom.
            area.Paddings = new Paddings(_index.Alphabet.Indents.Left, _index.Alphabet.Indents.Right, _index.Alphabet.Indents.Top, _index.Alphabet.Indents.Bottom);

            area.ResetScene();

            _state = MeasureState.Layout;

            break;
          }
          case MeasureState.Layout:
          {
            // add fixed area
            composition.Content.Add(area);

            // update the way we will fill the space 
            composition.ActiveHeight += height;
                  
            _state = MeasureState.End;

            break;
          }
        }

        if (_state == MeasureState.End)
        {
          break;
        }
      }

      return MeasureResult.Ok;
    }

    /// <summary>
    /// Processes specific algorithm.
    /// </summary>
    /// <param name="visitor">The visitor.</param>
    public override void Process(Visitor visitor)
    {
      visitor.Process(this);
      visitor.Exit(this);
    }

    /// <summary>
    /// Gets the type of this element.
    /// </summary>
    /// <returns>The <see cref="ElementType"/>.</returns>
    public override ElementType Type
    {
      get
      {
        return ElementType.IndexMarker;
      }
    }

    #endregion

    #endregion

    #region Internal Fields

    /// <summary>
    /// Holds the index.
    /// </summary>
    private Index _index;
    /// <summary>
    /// Holds the letter.
    /// </summary>
    private Char _letter; 

    #endregion
  }
}
