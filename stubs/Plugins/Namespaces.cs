// Stand-in for plug-ins the scripts import but use nothing from: empty namespaces so the usings
// resolve (DOTween, SkyGameKit, SGK, protobuf-net, Smile, Smart, AOT).
namespace DG.Tweening { }
namespace SkyGameKit { }
namespace SGK { }
namespace ProtoBuf { }
namespace Smile { }
namespace Smart { }
namespace AOT { }
