// Namensräume, die importiert, aber nicht verwendet werden.
namespace TI.Dialogs.Telematic { }
namespace TIProxyServiceClient { }
namespace Lanmeria.Utils { }
namespace Lanmeria.Libs.Utils.Logging { }
namespace Lanmeria.Libs.Utils.DtoTools { }
namespace Lanmeria.Libs.Utils.Threading { }
