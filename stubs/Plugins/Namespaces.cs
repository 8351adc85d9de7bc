// Stands in for plugin namespaces the game only imports (HOTween, µLib, foe, Merge): nothing in them is used.
namespace Holoville.HOTween { internal static class Placeholder { } }
namespace Holoville.HOTween.Core.Easing { internal static class Placeholder { } }
namespace µLib { internal static class Placeholder { } }
namespace com.torvoto.foe { internal static class Placeholder { } }
namespace Merge { internal static class Placeholder { } }
namespace MergeShared { internal static class Placeholder { } }
namespace MergeShared.Simulation { internal static class Placeholder { } }
