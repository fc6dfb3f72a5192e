using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Diagnostics;

using Microsoft.Xna.Framework;

using CYVEREX.Framework.Commands;

namespace CYVEREX.Framework.UI
{
    /// <summary>
    /// Represents the build-in commands.
    /// </summary>
    public static class UICommands
    {
        /// <summary>
        /// The input command.
        /// </summary>
        public static readonly RoutedCommand<Input.Gestures.InputGesture> InputCommand = new RoutedCommand<Input.Gestures.InputGesture>(
            "Input", typeof(UICommands), CommandRoutingStrategy.TunnelWithoutBubble,
            HierarchyRange.Parents, true);
    }
}
