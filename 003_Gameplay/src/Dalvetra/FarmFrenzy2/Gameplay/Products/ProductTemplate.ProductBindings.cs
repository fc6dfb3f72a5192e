namespace Dalvetra.FarmFrenzy2.Gameplay.Products
{
    public sealed partial class ProductTemplate
    {
        private sealed partial class ProductBindings
        {
            /// <summary>
            /// The shadow shows under a visible product that lies on the meadow or lands on it;
            /// a product flying to the storehouse, or destroyed, has none.
            /// </summary>
            private void UpdateVisibility<TValue>(TValue oldValue, TValue newValue)
            {
                isSpriteVisible.Value = isVisible.Value && (state.Value == ProductState.InGame || state.Value == ProductState.Landing);
            }
        }
    }
}
