// Stand-in for Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException (Xbox LIVE's "a title
// update is needed", not available here): a plain exception that the stand-ins never throw.
namespace Microsoft.Xna.Framework.GamerServices
{
    using System;

    public class GameUpdateRequiredException : Exception
    {
    }
}
