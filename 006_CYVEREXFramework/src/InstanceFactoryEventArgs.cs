/*
 * Carries the instance a factory has just moved into its restore pool, for InstanceReleased
 * handlers; only this assembly can construct it.
 */
using System;
using CYVEREX.Framework.Bindings;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework
{
    public sealed class InstanceFactoryEventArgs<TInstance> : EventArgs
        where TInstance : InstanceFactoryObject
    {
        readonly TInstance instance;

        internal InstanceFactoryEventArgs([NotNull] TInstance instance)
        {
            this.instance = instance;
        }

        [NotNull]
        public TInstance Instance
        {
            get { return this.instance; }
        }
    }
}
