// Namespaces the table code imports but takes nothing from (MainGameViewController parts, GameMsgCenter).
namespace ValviDor.Ai { }
namespace Rook { }
namespace Same { }
namespace Rules { }
namespace ValviDor.NetWork { }
namespace ValviDor.MaKaPai { }
namespace ValviDor.Common { }
namespace ValviDor.Presenter { }
namespace ValviDor.View { }
