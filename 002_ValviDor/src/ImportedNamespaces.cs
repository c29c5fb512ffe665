// Namespaces that lobby files import with `using` but take nothing from.
namespace DataService { }
namespace Poker.ImageProviders { }
namespace Poker.Grid { }
namespace CustomerData { }
namespace Constants.API.Errno { }
namespace ValviDor.Ranking { }
namespace ValviDorCommon { }
namespace GameMessage.Public { }
namespace Logic { }
namespace Rules.UI { }
