// Namespaces the table code imports but takes nothing from (MainGameViewController parts, GameMsgCenter).
namespace ValviDor.Ai { }
namespace Rook { }
namespace Same { }
namespace Rules { }
namespace Rules2 { }
namespace ValviDor.NetWork { }
namespace Ver { }
namespace ValviDor.MaKaPai { }
namespace ValviDor.Common { }
namespace ValviDor.Presenter { }
namespace ValviDor.View { }
