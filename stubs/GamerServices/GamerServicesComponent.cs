// Stand-in for Microsoft.Xna.Framework.GamerServices.GamerServicesComponent (the component that drove
// Xbox LIVE, not available here): a plain GameComponent whose first update signs the local gamer in.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            Gamer.SignInLocalGamer();
        }
    }
}
