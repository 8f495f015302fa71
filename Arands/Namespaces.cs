// Engine namespaces the game imports that hold no engine type of their own: each needs one type
// to exist.
namespace Arands.Audio { internal static class NamespaceMarker { } }
namespace Arands.Content { internal static class NamespaceMarker { } }
namespace Arands.Core.Details { internal static class NamespaceMarker { } }
namespace Arands.Core.Screens { internal static class NamespaceMarker { } }
namespace Arands.Core.Settings { internal static class NamespaceMarker { } }
namespace Arands.Core.UI { internal static class NamespaceMarker { } }
namespace Arands.Debug { internal static class NamespaceMarker { } }
namespace Arands.Editor { internal static class NamespaceMarker { } }
namespace Arands.Gamer { internal static class NamespaceMarker { } }
namespace Arands.Graphics { internal static class NamespaceMarker { } }
namespace Arands.Input { internal static class NamespaceMarker { } }
namespace Arands.Screens { internal static class NamespaceMarker { } }
namespace Arands.Sound { internal static class NamespaceMarker { } }
namespace Arands.Sprites { internal static class NamespaceMarker { } }
namespace Arands.Touch { internal static class NamespaceMarker { } }
namespace Arands.Ui { internal static class NamespaceMarker { } }
