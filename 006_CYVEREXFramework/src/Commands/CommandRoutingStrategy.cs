/*
 * Lists the strategies for routing a command through the object hierarchy.
 */
namespace CYVEREX.Framework.Commands
{
	public enum CommandRoutingStrategy
	{
		Direct,
		Waterfall,
		Bubble,
		BroadcastDown,
		TunnelWithoutBubble
	}
}
