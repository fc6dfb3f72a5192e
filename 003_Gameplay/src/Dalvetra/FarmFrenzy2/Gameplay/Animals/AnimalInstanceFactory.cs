namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
    using CYVEREX.Framework.UI.Controls;

    /// <summary>
    /// Builds animal models with their controls and sets the model onto each control's Animal.
    /// </summary>
    public class AnimalInstanceFactory<TModel> : ModelInstanceFactory<Control, TModel, AnimalTemplate>
        where TModel : AnimalBase, new()
    {
        static AnimalInstanceFactory()
        {
            // Static constructor: each closed generic type sets this once, before it is first
            // used.
            InitializeViewTarget = (target, model) => target.Animal = model;
        }
    }
}
