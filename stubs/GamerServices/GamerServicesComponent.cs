// Stand-in for Microsoft.Xna.Framework.GamerServices.GamerServicesComponent (the component that drove
// Xbox LIVE, not available here): a plain GameComponent with nothing to drive.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
