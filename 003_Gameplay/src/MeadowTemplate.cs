/*
 * Builds the meadow's control by attaching one generator per meadow collection, so grass,
 * producing animals, bears, cats, dogs and products appear as children of that control. SetMeadow
 * must run before the build, since every step reads the stored meadow. Each generator is returned
 * as a disposable for the caller to release.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Level;

internal sealed class MeadowTemplate : GameObjectTemplate<Control>
{
    /// <summary>
    /// Set only through SetMeadow and read by every build step; it stays null until then.
    /// </summary>
    private Meadow m_farm;

    public Meadow GetMeadow()
    {
        return m_farm;
    }

    public void SetMeadow(Meadow meadow)
    {
        m_farm = meadow;
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "All resources will be disposed later.")]
    protected override IEnumerable<IDisposable> BuildGameObject(Control control, IInstanceResolver instanceResolver)
    {
        var disposableList = new List<IDisposable>();

        // Grass, animals and products draw their objects from the meadow's pool, while bears, cats
        // and dogs go through template selectors that use the instance resolver.
        var grassTemplate = new GrassFactory(control, GetMeadow().GetPool()) { ItemsSource = GetMeadow().Grass };
        disposableList.Add(grassTemplate);

        var animalsTemplate = new AnimalGameObjectFactory<ProducingAnimal>(control, GetMeadow().GetPool()) { ItemsSource = GetMeadow().Animals };
        disposableList.Add(animalsTemplate);

        var BearsTemplate = new TemplateSelector<Bear>(control, instanceResolver) { ItemsSource = GetMeadow().Bears };
        disposableList.Add(BearsTemplate);

        var CatsTemplate = new TemplateSelector<Cat>(control, instanceResolver) { ItemsSource = GetMeadow().Cats };
        disposableList.Add(CatsTemplate);

        var DogsTemplate = new TemplateSelector<Dog>(control, instanceResolver) { ItemsSource = GetMeadow().Dogs };
        disposableList.Add(DogsTemplate);

        var productListTemplate = new ProductGameObjectFactory(control, GetMeadow().GetPool()) { ItemsSource = GetMeadow().Products };
        disposableList.Add(productListTemplate);

        return disposableList;
    }
}
