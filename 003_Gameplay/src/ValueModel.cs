/*
 * Wraps a single integer dependency property for binding. ValueProperty is registered as
 * "LevelsAvailable", the constructor gets this instance's value holder once, and Value reads and
 * writes through that holder.
 */
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Templates;

internal sealed class ValueModel : GameObjectModel
{
    [UsedImplicitly]
    public static readonly DependencyProperty<int> ValueProperty = DependencyProperty.Register<int>("LevelsAvailable", typeof(ValueModel));
    private readonly DependencyPropertyValue<int> levelsAvailable;

    public ValueModel()
    {
        this.levelsAvailable = GetDependencyPropertyValue(ValueProperty);
    }

    public int Value
    {
        get { return this.levelsAvailable.Value; }
        set { this.levelsAvailable.Value = value; }
    }
}
