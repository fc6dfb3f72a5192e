/*
 * Holds the player's money as a bindable dependency property, so status bar templates can bind UI
 * text to it and see each change.
 */
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.GameUI
{
  public class StatusBar : GameObjectModel
  {
    public StatusBar()
    {
      // The property's value holder is fetched once and cached, so the Money getter and setter
      // both go through the same object.
      this.moneyDepedencyValue = this.GetDependencyPropertyValue<int>(MoneyProperty);
    }

    public static readonly DependencyProperty<int> MoneyProperty = DependencyProperty.Register<int>("Money", typeof(StatusBar));

    public int Money
    {
      get { return this.moneyDepedencyValue.Value; }
      set { this.moneyDepedencyValue.Value = value; }
    }

    private readonly DependencyPropertyValue<int> moneyDepedencyValue;
  }
}
