namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
    using System;
    using CSLib.Net.Annotations;
    using CYVEREX.Framework.DependencyInjection;
    using CYVEREX.Framework.UI.Controls;

    /// <summary>
    /// Builds animal models with their controls and sets the model onto each control's Animal.
    /// </summary>
    public class AnimalInstanceFactory<TModel> : ModelInstanceFactory<Control, TModel, AnimalTemplate>
        where TModel : AnimalBase, new()
    {
        /// <summary>
        /// Puts each model on the shared template before its control is built.
        /// </summary>
        private static readonly Action<AnimalTemplate, TModel> InitializeViewTarget;

        /// <summary>
        /// returnToPool readies each model as it enters the pool, new or handed back.
        /// </summary>
        public AnimalInstanceFactory(
            [NotNull] AnimalTemplate template,
            [NotNull] IInstanceResolver instanceResolver,
            [CanBeNull] Action<TModel> returnToPool)
            : base(template, instanceResolver, returnToPool, InitializeViewTarget)
        {
        }

        static AnimalInstanceFactory()
        {
            // Static constructor: each closed generic type sets this once, before it is first
            // used.
            InitializeViewTarget = (target, model) => target.Animal = model;
        }
    }
}
