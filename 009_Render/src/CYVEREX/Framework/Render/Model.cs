/*
 * Draws a loaded ModelData as a Drawable with a World matrix held in a dependency property. On
 * each render command it refreshes the bone hierarchy's absolute transforms and writes matrices
 * into every mesh part material that implements IRenderMatrices. It then queues itself on the
 * owning graphics device handle. Materials without that interface are left untouched.
 */
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Render.Assets;

namespace CYVEREX.Framework.Render
{
    [UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature,
        ImplicitUseTargetFlags.WithMembers)]
    public sealed class Model : Drawable
    {
        internal Model([NotNull] ViewState viewState, [NotNull] GraphicsDeviceHandle graphicsDeviceHandle) : base(
            viewState, graphicsDeviceHandle) {
            _world = GetDependencyPropertyValue(WorldProperty);
        }

        private readonly DependencyPropertyValue<Matrix> _world;

        [UsedImplicitly]
        public static readonly DependencyProperty<Matrix> WorldProperty =
            DependencyProperty.Register<Matrix>(nameof(World), typeof(Model));

        private ModelData _modelData;

        [NotNull]
        public ModelData ModelData
        {
            get => _modelData;
            set => _modelData = value;
        }

        public Matrix World
        {
            get => _world.Value;
            set => _world.Value = value;
        }

        protected override void RenderCommandExecuted(GameTime gameTime) {
            // Absolute transforms are updated first because each part's world matrix below is
            // built from its parent bone's AbsoluteTransform.
            ModelData.RootBone.UpdateAbsoluteTransforms();

            foreach (Mesh mesh in ModelData.MeshCollection)
            {
                foreach (MeshPart meshPart in mesh.PartCollection)
                {
                    IRenderMatrices renderMatrices = meshPart.Material as IRenderMatrices;

                    if (renderMatrices == null)
                        continue;

                    // The bone transform comes before the model's World matrix, placing the mesh
                    // in its bone's frame and then the model in the scene.
                    renderMatrices.WorldMatrix = mesh.ParentBone.AbsoluteTransform * _world.Value;
                    renderMatrices.ViewMatrix = GetHierarchy().GetProjection();
                    renderMatrices.ProjectionMatrix = GetHierarchy().GetView();
                }
            }

            GetOwner().QueueCommand(this);
        }
    }
}
