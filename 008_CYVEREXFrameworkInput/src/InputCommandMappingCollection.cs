using System;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Input.Gestures;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// An input command mapping collection.
    /// </summary>
    public sealed class InputCommandMappingCollection : ObservableCollection<IInputCommandMapping>
    {
        /// <summary>
        /// Adds a mapping.
        /// </summary>
        /// <param name="inputGesture">
        /// The input gesture.
        /// </param>
        /// <param name="command">
        /// The command.
        /// </param>
        /// <param name="getCommandParameterFunction">
        /// A function that is used to get the command parameter.
        /// </param>
        /// <typeparam name="TInputGesture">
        /// The type of input gesture.
        /// </typeparam>
        /// <typeparam name="TCommandParameter">
        /// The type of command parameter.
        /// </typeparam>
        public void AddMapping<TInputGesture, TCommandParameter>([NotNull] TInputGesture inputGesture, [NotNull] RoutedCommand<TCommandParameter> command, [NotNull] Func<TCommandParameter> getCommandParameterFunction) where TInputGesture : InputGesture
        {
            // Checked here so a bad argument fails at the call site rather than later when the
            // mapping updates; InputCommandMapping itself does not validate.
            Validate.ArgumentNotNull(inputGesture, nameof(inputGesture));
            Validate.ArgumentNotNull(command, nameof(command));
            Validate.ArgumentNotNull(getCommandParameterFunction, nameof(getCommandParameterFunction));

            var inputCommandMapping = new InputCommandMapping<TInputGesture, TCommandParameter>(inputGesture, command, getCommandParameterFunction);

            // Adding raises the collection's change notification; duplicates of the same gesture
            // and command are allowed and each executes.
            Add(inputCommandMapping);
        }
    }
}
