/*
 * Immutable event data that carries the Functionality before and after a FunctionalityChanged
 * assignment, and either may be null.
 */
#region >> Using directives.

using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;

#endregion

namespace CYVEREX.Framework.Typing
{
	public sealed class FunctionalityExistsConditionEvaluatorEventArgs : EventArgs
	{
		[CanBeNull]
		private readonly Functionality newFunctionality;
		[CanBeNull]
		private readonly Functionality oldFunctionality;


		/// <summary>
		/// The internal constructor takes the old value first, then the new one, so only this
		/// assembly can create the event data.
		/// </summary>
		internal FunctionalityExistsConditionEvaluatorEventArgs([CanBeNull] Functionality oldFunctionality, [CanBeNull] Functionality newFunctionality)
		{
			this.oldFunctionality = oldFunctionality;
			this.newFunctionality = newFunctionality;
		}

		[CanBeNull]
		public Functionality NewFunctionality
		{
			get { return this.newFunctionality; }
		}

		[CanBeNull]
		public Functionality OldFunctionality
		{
			get { return this.oldFunctionality; }
		}
	}
}
