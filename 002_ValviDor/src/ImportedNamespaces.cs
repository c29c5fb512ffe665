// Namespaces that lobby files import with `using` but take nothing from.
namespace IPhone_Config { }
namespace DataService { }
namespace Poker.ImageProviders { }
namespace Poker.Grid { }
namespace CustomerData { }
namespace Config.I18N { }
namespace Constants.API.Errno { }
namespace Config.Sequence { }
namespace ValviDor.Ranking { }
namespace ValviDorCommon { }
namespace GameMessage.Public { }
namespace Logic { }
namespace Rules.UI { }
