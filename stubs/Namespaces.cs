// Stands in for namespaces that src names in a using and never takes a type from.
namespace OpenResty.Games { }
namespace OpenResty.Games.UI { }
namespace OpenResty.Games.Sound { }
namespace OpenResty.Games.Save { }
namespace OpenResty.Analytics { }
namespace MedicalTool { }
namespace Common.Util { }
namespace Common.Vo { }
namespace Welvenia.BaseClassLibrary { }
namespace SuperScrollView { }
namespace OurPlugin { }
namespace I2.Loc { }
namespace BradaLin.LevelDesign { }
namespace UnityEngine.SocialPlatforms { }
namespace UnityEngine.Networking { }
namespace Spine.Unity.Modules { }
