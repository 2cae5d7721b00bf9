// Namespaces that the viewer's files import but from which they use no type (they held the
// export formats and layout of the suite in other builds). Declaring them lets those using
// directives stand.
namespace Synetors.Reports.Primitives { }
namespace Synetors.Reports.Text { }
namespace Synetors.Reports.PageLayout { }
namespace Synetors.Reports.Html { }
namespace Synetors.Reports.InteractivePdf { }
namespace Synetors.Reports.Export { }
namespace Synetors.Reports.Data { }
namespace Synetors.Reports.Drawing { }
namespace Synetors.Reports.FormatHandlers { }
namespace Synetors.Reports.Util { }
namespace Synetors.Reports.Communication { }
