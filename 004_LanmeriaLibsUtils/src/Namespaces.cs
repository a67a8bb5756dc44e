// Namespaces the program imports; they hold nothing yet.
namespace Lanmeria.Libs.Utils.Logging { }
namespace Lanmeria.Libs.Utils.DtoTools { }
namespace Lanmeria.Libs.Utils.Threading { }
namespace Lanmeria.Utils { }
