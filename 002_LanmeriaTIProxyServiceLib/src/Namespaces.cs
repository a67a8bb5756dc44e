// Namespaces other files import; they hold nothing more yet.
namespace Lanmeria.TIProxyService.Lib.DB.AdressBook.Model { internal static class NamespaceDoc { } }
namespace Lanmeria.TIProxyService.Lib.DB.EAU.Model { internal static class NamespaceDoc { } }
namespace Lanmeria.TIProxyService.Lib.Utils.KIM { internal static class NamespaceDoc { } }
namespace Lanmeria.TIProxyService.Lib.Container { internal static class NamespaceDoc { } }
namespace Lanmeria.TIProxyService.Lib.API.Proxy.Interface { internal static class NamespaceDoc { } }
