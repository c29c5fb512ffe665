// Config namespaces that files name in a using directive but take no type from.
namespace IPhone_Config { }
namespace Config.Sequence { }
namespace Config.I18N { }
