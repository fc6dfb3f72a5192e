#region Using Directives
using CSLib.Net.Annotations;

using CYVEREX.Framework.Bindings;
#endregion

namespace CYVEREX.Framework.Commands
{
  /// <summary>
  /// Holds one routed command; derived types must take off their handlers in RemoveHandlers.
  /// </summary>
  public abstract class CommandBinding : DependencyObject
  {
    private RoutedCommandBase routedCommand;

    protected CommandBinding([NotNull] RoutedCommandBase command)
    {
      SetCommandBase(command);
    }

    [NotNull]
    public RoutedCommandBase CommandBase
    {
      get { return routedCommand; }
    }

    /// <summary>
    /// Private, so only this class can set the command, once, from its constructor.
    /// </summary>
    private void SetCommandBase(RoutedCommandBase value)
    {
      routedCommand = value;
    }

    public abstract void RemoveHandlers();
  }
}
