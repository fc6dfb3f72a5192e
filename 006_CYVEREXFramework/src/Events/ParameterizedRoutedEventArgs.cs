/*
 * Routed event arguments that also carry one value of any type, fixed at construction and readable
 * through Parameter.
 */
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Events
{
    public class ParameterizedRoutedEventArgs<TParameter> : RoutedEventArgs
    {
        private readonly TParameter _parameter;

        public ParameterizedRoutedEventArgs([NotNull] RoutedEvent routedEvent, TParameter parameter)
            : base(routedEvent)
        {
            _parameter = parameter;
        }

        public TParameter Parameter
        {
            get { return _parameter; }
        }
    }
}
