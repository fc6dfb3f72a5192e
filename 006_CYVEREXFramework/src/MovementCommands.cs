/*
 * Declares twelve movement commands as shared static instances, each a RoutedCommand that carries
 * a float argument. Every command is built the same way: a distinct name string, MovementCommands
 * as the owner type, the Waterfall routing strategy and the Self hierarchy range, so they differ
 * only by name. The fields are created once when the class is first initialized and are read-only,
 * so any code that handles or raises a movement command refers to these same instances.
 */
using System.Diagnostics.CodeAnalysis;
using CYVEREX.Framework.Commands;

namespace CYVEREX.Framework
{
    public static class MovementCommands
    {
        /// <summary>
        /// The six Move commands cover three axes in both directions; like the rest, each takes a
        /// float argument whose use is decided by the code that handles the command.
        /// </summary>
        public static readonly RoutedCommand<float> MoveBackwardsCommand =
            new RoutedCommand<float>(
                "MoveBackwards",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        public static readonly RoutedCommand<float> MoveDownCommand =
            new RoutedCommand<float>(
                "MoveDown",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        public static readonly RoutedCommand<float> MoveForwardCommand =
            new RoutedCommand<float>(
                "MoveForward",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        public static readonly RoutedCommand<float> MoveLeftCommand =
            new RoutedCommand<float>(
                "MoveLeft",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        public static readonly RoutedCommand<float> MoveRightCommand =
            new RoutedCommand<float>(
                "MoveRight",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        public static readonly RoutedCommand<float> MoveUpCommand =
            new RoutedCommand<float>(
                "MoveUp",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        /// <summary>
        /// The two Rotate commands form a clockwise and counterclockwise pair, set apart from the
        /// four Turn commands below only by name, since their construction arguments are identical.
        /// </summary>
        public static readonly RoutedCommand<float> RotateClockwiseCommand =
            new RoutedCommand<float>(
                "RotateClockwise",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        public static readonly RoutedCommand<float> RotateCounterclockwiseCommand =
            new RoutedCommand<float>(
                "RotateCounterclockwise",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        /// <summary>
        /// The suppression stops the CA1702 naming rule from treating TurnDown as one compound word
        /// that should be cased differently; it has no effect at run time.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Naming",
            "CA1702:CompoundWordsShouldBeCasedCorrectly",
            MessageId = "TurnDown",
            Justification = "Not a single word.")]
        public static readonly RoutedCommand<float> TurnDownCommand =
            new RoutedCommand<float>(
                "TurnDown",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        /// <summary>
        /// TurnLeft and TurnRight join TurnDown and TurnUp as the four Turn commands, again
        /// differing from the others only in the name passed to the constructor.
        /// </summary>
        public static readonly RoutedCommand<float> TurnLeftCommand =
            new RoutedCommand<float>(
                "TurnLeft",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        public static readonly RoutedCommand<float> TurnRightCommand =
            new RoutedCommand<float>(
                "TurnRight",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);

        public static readonly RoutedCommand<float> TurnUpCommand =
            new RoutedCommand<float>(
                "TurnUp",
                typeof(MovementCommands),
                CommandRoutingStrategy.Waterfall,
                HierarchyRange.Self);
    }
}
