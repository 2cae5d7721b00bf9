/*
 * Lays out child elements inside a box turned a quarter turn, and adds a zero-size placeholder
 * element. Rotator measures its box from width and height settings. It then measures its children
 * into an inner fake composition whose width and height are swapped, and rotates that composition
 * by +90 or -90 degrees. Alignment is remapped so that the user's vertical choice moves content
 * along the rotated horizontal axis, and the horizontal choice along the rotated vertical axis.
 * Measurement is a state machine kept in _state across calls, so a call that returns BreakBefore
 * resumes at FreshBreak on the next call. Dummy always places a fake area at the current offset
 * without taking up any height.
 */
using System;
using System.Runtime;
using System.Security;
using Synetors.Documents.Reports.Report.Band;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.Report.Flow;
using Synetors.Documents.Reports.Report.Grid;
using Synetors.Documents.Reports.Report.List;
using Synetors.Documents.Reports.Report.QuickList;
using Synetors.Documents.Reports.Report.QuickTable;
using Synetors.Documents.Reports.Report.QuickText;
using Synetors.Documents.Reports.Report.Span;
using Synetors.Documents.Reports.Report.Table;
using Synetors.Documents.Reports.Report.Text;
using Synetors.Documents.Reports.Report.Tree;

using M2PrFi = Synetors.Documents.Reports.Report.Projection.Composition;
using PrArea = Synetors.Documents.Reports.Report.Projection.Area;
using PrIArea = Synetors.Documents.Reports.Report.Projection.ImageArea;

namespace Synetors.Documents.Reports.Report
{
  /// <summary>
  /// Holds its own ElementCollection and creates each child through an Add method, so children are
  /// laid out only inside the rotated composition.
  /// </summary>
  internal class Rotator : DecoratedBlock, IRotator
  {
    #region Constructors

    public Rotator(Report report)
      : base(report)
    {
      _content = new ElementCollection();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Reading this property creates and keeps an alignment when none is set, so even a plain read
    /// changes the state that AlignmentResolved sees.
    /// </summary>
    public ContentAlignment Alignment
    {
      get
      {
        if (_alignment == null)
        {
          // default alignment is on demand
          _alignment = new ContentAlignment();
        }

        return _alignment;
      }
      set
      {
        _alignment = value;
      }
    }
    /// <summary>
    /// Returns the shared default when no alignment was set, without allocating one. Layout reads
    /// this, not Alignment.
    /// </summary>
    internal ContentAlignment AlignmentResolved
    {
      get
      {
        if (_alignment == null)
        {
          return DefaultAlignment;
        }

        return _alignment;
      }
    }

    public bool Backward
    {
      get
      {
        return _backward;
      }
      set
      {
        _backward = value;
      }
    }

    /// <summary>
    /// Stays null until InitializeParent is called.
    /// </summary>
    public object Parent
    {
      get
      {
        return parent;
      }
    }

    #endregion

    #region Methods

    #region API Methods

    /// <summary>
    /// Each Add method follows the same order: create the element for this report, append it to
    /// _content, and then, for most kinds, link its parent to this rotator.
    /// </summary>
    public IBand AddBand()
    {
      Band.Band band = new Band.Band(_report);

      _content.Add(band);
      band.InitializeParent(this);

      return band;
    }

    public ICanvas AddCanvas()
    {
      Canvas canvas = new Canvas(_report);

      _content.Add(canvas);
      canvas.InitializeParent(this);

      return canvas;
    }

    /// <summary>
    /// The condition goes into two lists: the container's Conditions and this rotator's content.
    /// </summary>
    public ICondition AddCondition(IContainer container, bool fit)
    {
      // check arguments
      if (container == null)
      {
        throw new ArgumentNullException("container");
      }

      // The cast throws InvalidCastException for any IContainer that is not a Container.
      Container c = (Container)container;
      Condition condition = new Condition(_report, c, fit);

      c.Conditions.Add(condition);
      _content.Add(condition);

      return condition;
    }

    public IContainer AddContainer(string name)
    {
      // check arguments
      if (name == null)
      {
        throw new ArgumentNullException("name");
      }

      Container container = new Container(_report, name);

      _content.Add(container);
      container.InitializeParent(this);

      return container;
    }

    public IFlow AddFlow()
    {
      Flow.Flow flow = new Flow.Flow(_report);

      _content.Add(flow);
      flow.InitializeParent(this);

      return flow;
    }

    /// <summary>
    /// Gap, Metafile, Rule and Stretcher are only appended here; no parent is set on them.
    /// </summary>
    public IGap AddGap()
    {
      Gap gap = new Gap(_report);

      _content.Add(gap);

      return gap;
    }

    public IGrid AddGrid()
    {
      Grid.Grid grid = new Grid.Grid(_report);

      _content.Add(grid);
      grid.InitializeParent(this);

      return grid;
    }

    public IGroup AddGroup()
    {
      Group group = new Group(_report);

      _content.Add(group);
      group.InitializeParent(this);

      return group;
    }

    public IImage AddImage(Synetors.Documents.Reports.Graphics.Image image)
    {
      // check arguments
      if (image == null)
      {
        throw new ArgumentNullException("image");
      }

      Image group = new Image(_report, image);

      _content.Add(group);
      group.InitializeParent(this);

      return group;
    }

    public IList AddList()
    {
      List.List list = new List.List(_report);

      _content.Add(list);
      list.InitializeParent(this);

      return list;
    }

    public IMetafile AddMetafile(Synetors.Documents.Reports.Graphics.Metafile metafile)
    {
      // check arguments
      if (metafile == null)
      {
        throw new ArgumentNullException("metafile");
      }

      Metafile file = new Metafile(_report, metafile);

      _content.Add(file);

      return file;
    }

    public IQuickImage AddQuickImage(Synetors.Documents.Reports.Graphics.Image image)
    {
      // check arguments
      if (image == null)
      {
        throw new ArgumentNullException("image");
      }

      QuickImage group = new QuickImage(_report, image);

      _content.Add(group);
      group.InitializeParent(this);

      return group;
    }

    public IQuickList AddQuickList()
    {
      QuickList.QuickList list = new QuickList.QuickList(_report);

      _content.Add(list);
      list.InitializeParent(this);

      return list;
    }

    public IQuickTable AddQuickTable()
    {
      QuickTable.QuickTable table = new QuickTable.QuickTable(_report);

      _content.Add(table);
      table.InitializeParent(this);

      return table;
    }

    public IQuickText AddQuickText(string text)
    {
      // check arguments
      if (text == null)
      {
        throw new ArgumentNullException("text");
      }

      QuickText.QuickText quickText = new QuickText.QuickText(_report, text);

      _content.Add(quickText);
      quickText.InitializeParent(this);

      return quickText;
    }

    public IRule AddRule()
    {
      Rule rule = new Rule(_report);

      _content.Add(rule);

      return rule;
    }

    public ISite AddSite()
    {
      Site site = new Site(_report);

      _content.Add(site);
      site.InitializeParent(this);

      return site;
    }

    public IStretcher AddStretcher()
    {
      Stretcher stretcher = new Stretcher(_report);

      _content.Add(stretcher);

      return stretcher;
    }

    public ITable AddTable()
    {
      Table.Table table = new Table.Table(_report);

      _content.Add(table);
      table.InitializeParent(this);

      return table;
    }

    public IText AddText()
    {
      Text.Text text = new Text.Text(_report);

      _content.Add(text);
      text.InitializeParent(this);

      return text;
    }

    public ITree AddTree()
    {
      Tree.Tree tree = new Tree.Tree(_report);

      _content.Add(tree);
      tree.InitializeParent(this);

      return tree;
    }

    #endregion

    #region IRotator Members

    /// <summary>
    /// Rejects null. A second call replaces the stored parent.
    /// </summary>
    public void InitializeParent(object parent)
    {
      if (parent == null)
      {
        throw new ArgumentNullException("parent");
      }

      this.parent = parent;
    }

    #endregion

    #region Element Members

    /// <summary>
    /// Gives the horizontal range this rotator can take in the parent. Margins are added to both
    /// ends at the return. Example: scene width 500, margins 10 and 10, relative 50: max = 480 * 50
    /// / 100 = 240, so the bounds are 20 to 260.
    /// </summary>
    public override Bounds GetBounds(M2PrFi composition, IGraphics graphics)
    {
      // initialize
      float min = 0.0f;
      float max = 0.0f;

      // A null margins object counts as zero.
      float margin = _margins != null ? _margins.Left + _margins.Right : 0;

      // width
      switch (_width.Type)
      {
        case WidthType.Fixed:
        {
          min = ((FixedWidth)_width).Value;
          max = min;
          break;
        }
        case WidthType.Relative:
        {
          RelativeWidth width = (RelativeWidth) _width;
              
          // For relative width only max is scaled; min stays 0 unless a constraint changes it.
          max = composition.Scene.Width - margin;
          max *= width.Value / 100;
              
          if (width.Constraint != null)
          {
            min = width.Constraint.Apply(min);
            max = width.Constraint.Apply(max);
          }

          break;
        }
        case WidthType.Max:
        case WidthType.Auto:
        {
          // For Max and Auto the minimum stays 0, so the parent may shrink this element to
          // nothing.
          max = composition.Scene.Width - margin;
          break;
        }
      }

      return new Bounds(
              min + margin,
              max + margin);
    }

    /// <summary>
    /// Works out the box size first, on every call, and then runs the state loop. A width or height
    /// that goes negative, for example when margins exceed the scene, is clamped to 0.
    /// </summary>
    public override MeasureResult Measure(M2PrFi composition, IGraphics graphics, MeasureMode mode)
    {
      M2PrFi area = null;
      M2PrFi rotated = null;

      // initialize width
      float width = 0;

      switch (_width.Type)
      {
        case WidthType.Fixed:
        {
          width = ((FixedWidth)_width).Value;

          break;
        }
        case WidthType.Relative:
        {
          RelativeWidth relativeWidth = (RelativeWidth)_width;

          width = composition.Scene.Width;

          if (_margins != null)
          {
            width -= _margins.Left + _margins.Right;
          }
          // Example: scene width 400, margins 20 and 20, relative 25: (400 - 40) * 0.25 = 90, and
          // the constraint, if any, is applied after that.
          width *= relativeWidth.Value / 100.0f;

          if (relativeWidth.Constraint != null)
          {
            width = relativeWidth.Constraint.Apply(width);
          }

          break;
        }
        case WidthType.Max:
        case WidthType.Auto:
        {
          width = composition.Scene.Width;

          if (_margins != null)
          {
            width -= _margins.Left + _margins.Right;
          }

          break;
        }
      }

      // normalize
      if (width < 0)
      {
        // Clamps to 0 when the margins are wider than the scene.
        width = 0.0f;
      }

      // initialize height
      float height = 0;

      switch (_height.Type)
      {
        case HeightType.Fixed:
        {
          height = ((FixedHeight)_height).Value;

          break;
        }
        // Relative and Max heights come from the parent's residual height, not its full scene, so
        // they depend on how much of the parent is already filled.
        case HeightType.Relative:
        {
          RelativeHeight relativeHeight = (RelativeHeight)_height;
              
          height = composition.ResidualHeight;

          if (_margins != null)
          {
            height -= _margins.Top + _margins.Bottom;
          }
          height *= relativeHeight.Value / 100.0f;

          if (relativeHeight.Constraint != null)
          {
            height = relativeHeight.Constraint.Apply(height);
          }
          break;
        }
        case HeightType.Max:
        {
          height = composition.ResidualHeight;

          if (_margins != null)
          {
            height -= _margins.Top + _margins.Bottom;
          }

          break;
        }
        // The children are measured with swapped axes, so the tallest needed height is the widest
        // child bound, plus vertical paddings and half of each top and bottom border pen. Example:
        // child maxima 120 and 80, paddings 5 and 5, top pen 2: offset 11, height 131.
        case HeightType.Auto:
        {
          // the content has virtually 90 degrees rotated scene

          float offset = 0;

          if (_paddings != null)
          {
            offset += _paddings.Top + _paddings.Bottom;
          }

          if (BordersResolved.HasTop && BordersResolved.Top.Pen != null)
          {
            offset += BordersResolved.Top.Pen.Width / 2;
          }

          if (BordersResolved.HasBottom && BordersResolved.Bottom.Pen != null)
          {
            offset += BordersResolved.Bottom.Pen.Width / 2;
          }

          // Height starts at 0, so with no children the auto height is 0 and is not reduced to the
          // offset alone.
          foreach (Element element in _content)
          {
            Bounds bounds = element.GetBounds(composition, graphics);

            if (height < bounds.Max + offset)
            {
              height = bounds.Max + offset;
            }
          }

          break;
        }
      }

      // normalize
      if (height < 0)
      {
        height = 0.0f;
      }

      // Loops through states until End. The only early exit is BreakBefore from CheckOffset.
      while (true)
      {
        switch (_state)
        {
          // In Normal mode the size is checked against the free space. The flush modes skip that
          // check and place the box whenever any space remains.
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
              // If the residual height is 0 or less, the loop ends in End without adding an area,
              // and Ok is still returned.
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
          // Reached on the call after a BreakBefore. It sets _freshBreak and then uses the same
          // transitions as Start.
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
          // The needed space is the box height plus vertical margins. Example: height 131, margins
          // 10 and 10 need 151, so 150 left gives BreakBefore.
          case MeasureState.CheckOffset:
          {
            float min = height;

            if (_margins != null)
            {
              min += _margins.Top + _margins.Bottom;
            }

            // we do not have any room left and even a new empty area
            // will not fit to the parent's residual space
            if (composition.ResidualHeight < min)
            {
              // The state is saved before returning, so the next call starts at FreshBreak rather
              // than Start.
              _state = MeasureState.FreshBreak;

              return MeasureResult.BreakBefore;
            }

            _state = MeasureState.Create;

            break;
          }
          case MeasureState.Create:
          {
            // create area
            area = new M2PrFi();

            area.Parent = composition;

            // The outer area starts at the parent's current fill line and is shifted by the left
            // and top margins.
            area.Left = composition.Scene.Left;
            area.Top = composition.Scene.Top + composition.ActiveHeight;

            if (_margins != null)
            {
              area.Left += _margins.Left;
              area.Top += _margins.Top;
            }

            area.Width = width;
            area.Height = height;

            area.Borders = BordersResolved;
            area.Margins = _margins;
            area.Paddings = _paddings;
            area.Background = _background;

            // The scene must be reset after the size and decorations are set, because the rotated
            // area's size is read from area.Scene next.
            area.ResetScene();

            // create rotated area
            rotated = new M2PrFi();

            // The rotated composition is marked Fake and hangs under the outer area, not under the
            // parent composition.
            rotated.Fake = true;
            rotated.Parent = area;

            // note that the rotated area will use the swapped scene
            rotated.Width = area.Scene.Height;
            // The axes are swapped. Example: a scene 90 wide and 300 tall gives a rotated
            // composition 300 wide and 90 tall.
            rotated.Height = area.Scene.Width;

            rotated.ResetScene();

            _state = MeasureState.Layout;

            break;
          }
          case MeasureState.Layout:
          {
            // measure content
            foreach (Element element in _content)
            {
              // Children are always measured in MasterFlush mode and their results are ignored, so
              // the content is never split across breaks here.
              element.Measure(rotated, graphics, MeasureMode.MasterFlush);
            }

            // adjust width
            if (_width.Type == WidthType.Auto)
            {
              // the residual height equals the unused space in a non-fluent case
              if (rotated.ResidualHeight > 0)
              {
                // sutract the unused height to adjust the scene to fit the actual content
                rotated.Height -= rotated.ResidualHeight;
                rotated.ResetScene();
              }

              // equals the height due the rotation
              area.Width = rotated.Height;

              // For Auto width, unused rotated height is trimmed first, and then the outer width
              // is rebuilt around it. Example: rotated height 300 with 120 residual becomes 180;
              // paddings 4 and 4 and pens of 2 on both sides give 180 + 8 + 1 + 1 = 190.
              if (_paddings != null)
              {
                area.Width += _paddings.Left + _paddings.Right;
              }

              if (BordersResolved.HasLeft && BordersResolved.Left.Pen != null)
              {
                area.Width += BordersResolved.Left.Pen.Width / 2;
              }
              if (BordersResolved.HasRight && BordersResolved.Right.Pen != null)
              {
                area.Width += BordersResolved.Right.Pen.Width / 2;
              }

              area.ResetScene();
            }

            // add rotated area
            area.Content.Add(rotated);

            // add fixed area
            composition.Content.Add(area);

            // update the way we will fill the space 
            composition.ActiveHeight += area.Height;

            // The parent's fill line moves past the outer area and both vertical margins, so the
            // next sibling starts below this box.
            if (_margins != null)
            {
              composition.ActiveHeight += _margins.Top + _margins.Bottom;
            }

            // rotate the scene
            if (_backward)
            {
              // For a 90 degree turn, the origin is the top-right corner of the outer scene.
              rotated.Left = area.Scene.Left + area.Scene.Width;
              rotated.Top = area.Scene.Top;

              rotated.RotationAngle = 90f;
            }
            else
            {
              // For a -90 degree turn, the origin is the bottom-left corner of the outer scene.
              rotated.Left = area.Scene.Left;
              rotated.Top = area.Scene.Top + area.Scene.Height;

              rotated.RotationAngle = -90f;
            }

            // adjust alignment

            // note how vertical alignment affects to the horizontal one and vice versa
            ContentAlignment alignment = new ContentAlignment();

            // Vertical alignment becomes horizontal alignment inside the rotated composition. Top
            // maps to Right for a -90 turn and to Left for a 90 turn; Bottom maps the other way.
            // Middle becomes Center, and Justify is kept.
            switch (AlignmentResolved.Vertical)
            {
              case Synetors.Documents.Reports.Report.Alignment.Top:
              {
                if (_backward)
                {
                  alignment.Horizontal = Synetors.Documents.Reports.Report.Alignment.Left;
                }
                else
                {
                  alignment.Horizontal = Synetors.Documents.Reports.Report.Alignment.Right;
                }

                break;
              }
              case Synetors.Documents.Reports.Report.Alignment.Middle:
              {
                alignment.Horizontal = Synetors.Documents.Reports.Report.Alignment.Center;

                break;
              }
              case Synetors.Documents.Reports.Report.Alignment.Bottom:
              {
                if (_backward)
                {
                  alignment.Horizontal = Synetors.Documents.Reports.Report.Alignment.Right;
                }
                else
                {
                  alignment.Horizontal = Synetors.Documents.Reports.Report.Alignment.Left;
                }

                break;
              }
              case Synetors.Documents.Reports.Report.Alignment.Justify:
              {
                alignment.Horizontal = Synetors.Documents.Reports.Report.Alignment.Justify;

                break;
              }
            }
            // Horizontal alignment becomes vertical. Left maps to Top for a -90 turn and to Bottom
            // for a 90 turn; Right maps the other way. Center becomes Middle, and Justify is kept.
            switch (AlignmentResolved.Horizontal)
            {
              case Synetors.Documents.Reports.Report.Alignment.Left:
              {
                if (_backward)
                {
                  alignment.Vertical = Synetors.Documents.Reports.Report.Alignment.Bottom;
                }
                else
                {
                  alignment.Vertical = Synetors.Documents.Reports.Report.Alignment.Top;
                }

                break;
              }
              case Synetors.Documents.Reports.Report.Alignment.Center:
              {
                alignment.Vertical = Synetors.Documents.Reports.Report.Alignment.Middle;

                break;
              }
              case Synetors.Documents.Reports.Report.Alignment.Right:
              {
                if (_backward)
                {
                  alignment.Vertical = Synetors.Documents.Reports.Report.Alignment.Top;
                }
                else
                {
                  alignment.Vertical = Synetors.Documents.Reports.Report.Alignment.Bottom;
                }

                break;
              }
              case Synetors.Documents.Reports.Report.Alignment.Justify:
              {
                alignment.Vertical = Synetors.Documents.Reports.Report.Alignment.Justify;

                break;
              }
            }

            // Both passes act on the rotated composition's content after all children have been
            // measured, so they see the final positions.
            Synetors.Documents.Reports.Report.Projection.Composition.AlignHorizontal(rotated, alignment, Layout.Vertical);
            Synetors.Documents.Reports.Report.Projection.Composition.AlignVertical(rotated, alignment, Layout.Vertical);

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
    /// The visitor enters the rotator, visits each child in insertion order, and then exits.
    /// </summary>
    public override void Process(Visitor visitor)
    {
      visitor.Process(this);

      foreach (Element element in _content)
      {
        element.Process(visitor);
      }

      visitor.Exit(this);
    }

    /// <summary>
    /// Children are reset before the base reset.
    /// </summary>
    public override void Reset()
    {
      foreach (Element element in _content)
      {
        element.Reset();
      }

      base.Reset();
    }

    public override ElementType Type
    {
      get
      {
        return ElementType.Rotator;
      }
    }

    #endregion

    #endregion

    #region Internal Fields

    /// <summary>
    /// One instance is shared by every rotator with no alignment set, so changing it changes the
    /// layout of all of them.
    /// </summary>
    private static ContentAlignment DefaultAlignment = new ContentAlignment();

    private ContentAlignment _alignment;
    private bool _backward;
    /// <summary>
    /// Holds children in insertion order, which is the order of measurement and visiting.
    /// </summary>
    private ElementCollection _content;
    private object parent;

    #endregion
  }

  /// <summary>
  /// Places an empty fake area at the parent's current fill line.
  /// </summary>
  internal class Dummy : Element
  {
    public Dummy(Report report)
      : base(report)
    {
    }

    /// <summary>
    /// Has no CheckOffset step, so it never returns BreakBefore. Only Flush mode with no residual
    /// height ends without adding an area.
    /// </summary>
    public override MeasureResult Measure(M2PrFi composition, IGraphics graphics, MeasureMode mode)
    {
      PrArea area = null;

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
                _state = MeasureState.Create;

                break;
              }
              case MeasureMode.Flush:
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
              case MeasureMode.MasterFlush:
              {
                _state = MeasureState.Create;

                break;
              }
            }
            break;
          }
          case MeasureState.Create:
          {
            // create area
            area = new PrArea();

            area.Parent = composition;
            // No width or height is set, and the area is marked Fake.
            area.Fake = true;

            area.Left = composition.Scene.Left;
            area.Top = composition.Scene.Top + composition.ActiveHeight;

            area.ResetScene();

            _state = MeasureState.Layout;

            break;
          }
          case MeasureState.Layout:
          {
            // add fixed area
            composition.Content.Add(area);

            // ActiveHeight is not advanced, so the next sibling starts at the same place.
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

    public override void Process(Visitor visitor)
    {
      visitor.Process(this);
      visitor.Exit(this);
    }

    public override ElementType Type
    {
      get
      {
        return ElementType.Dummy;
      }
    }
  }
}
