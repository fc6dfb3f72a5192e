/*
 * Abstract named item tied to an owner type, which only this assembly can set through
 * SetOwnerType.
 */
#region >> Using directives.

using System;

#endregion

namespace CYVEREX.Framework
{
	public abstract class RegistryItem
	{
		public abstract string Name
		{ get; }

		public abstract Type OwnerType
		{ get; }

		internal abstract void SetOwnerType(Type value);
	}
}
