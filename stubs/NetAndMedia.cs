// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Net and Microsoft.Xna.Framework.Media): not the real framework.
// The game only names these namespaces in its using directives and calls nothing in them; these types let them exist.
namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSession { }
}

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// Empty, unlike XNA's MediaPlayer, which has Play, Stop and Volume.
    /// </summary>
    public static class MediaPlayer { }
}
