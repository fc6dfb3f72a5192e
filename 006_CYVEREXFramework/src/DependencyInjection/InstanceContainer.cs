/*
 * Holds factory delegates in a tree of ResolverScope objects and builds instances from them on
 * request. Registrations go into a child scope per entity type, and into a further child scope per
 * argument type when the factory takes an argument; resolving walks the same path, then asks the
 * chosen scope for a registration by name. When this container cannot resolve a request it tries
 * each container added with AddChildInstanceResolver in order, and the first success wins.
 * Disposal gathers the cached values of CachedFactory registrations that are IDisposable and
 * disposes them before the scope tree.
 */
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.DependencyInjection.Fluent;
using CYVEREX.Framework.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CYVEREX.Framework.DependencyInjection
{
    public sealed class InstanceContainer : IInstanceContainer
    {
        private bool _disposed;

        /// <summary>
        /// Root of the scope tree; its children are keyed by entity type and theirs by argument
        /// type.
        /// </summary>
        private readonly ResolverScope _registryContainer = new ResolverScope();

        /// <summary>
        /// Fallback containers, tried in insertion order after this one fails, so the order decides
        /// which registration answers first.
        /// </summary>
        private readonly List<InstanceContainer> _instanceResolvers = new List<InstanceContainer>();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Implementation of IInstanceResolver

        public IFluentGenericResolver<TEntity> For<TEntity>() where TEntity : class
        {
            return new FluentResolver<TEntity>(this);
        }

        public void RegisterType<TEntity>([NotNull] Func<IInstanceResolver, TEntity> createInstanceDelegate)
            where TEntity : class
        {
            RegisterType(createInstanceDelegate, string.Empty, false);
        }

        public void RegisterType<TEntity>([NotNull] Func<IInstanceResolver, TEntity> createInstanceDelegate,
            [NotNull] string name)
            where TEntity : class
        {
            RegisterType(createInstanceDelegate, name, false);
        }

        public void RegisterType<TEntity>([NotNull] Func<IInstanceResolver, TEntity> createInstanceDelegate,
            bool singleton)
            where TEntity : class
        {
            RegisterType(createInstanceDelegate, string.Empty, singleton);
        }

        /// <summary>
        /// All parameterless registrations end here, the other overloads supplying an empty name
        /// and false for singleton. The delegate goes into the entity type's scope, created on
        /// first use, so different names for one type share that scope.
        /// </summary>
        public void RegisterType<TEntity>([NotNull] Func<IInstanceResolver, TEntity> createInstanceDelegate,
            [NotNull] string name, bool singleton)
            where TEntity : class
        {
            Validate.ArgumentNotNull(createInstanceDelegate, string.Empty);

            var argumentDelegate =
                _registryContainer.GetOrAddChildScope<TEntity>();

            argumentDelegate.Register(createInstanceDelegate, name, singleton);
        }

        public void RegisterType<TEntity, TArgument>(
            [NotNull] Func<IInstanceResolver, TArgument, TEntity> createInstanceDelegate)
            where TEntity : class
        {
            Validate.ArgumentNotNull(createInstanceDelegate, string.Empty);

            // Argument factories sit one level deeper, under the argument type inside the entity
            // type's scope, and are registered without a name or singleton flag.
            var argumentDelegate = _registryContainer.GetOrAddChildScope<TEntity>().GetOrAddChildScope<TArgument>();

            argumentDelegate.Register(createInstanceDelegate);
        }

        #region Implementation of IInstanceResolver

        [UsedImplicitly]
        public void AddChildInstanceResolver([NotNull] InstanceContainer instanceContainer)
        {
            Validate.ArgumentNotNull(instanceContainer, string.Empty);
            // The predicate compares by reference, so one container instance can be added only
            // once.
            CollectionValidate.NotContains(_instanceResolvers, s => s == instanceContainer, string.Empty);

            _instanceResolvers.Add(instanceContainer);
        }

        public TEntity Resolve<TEntity>() where TEntity : class
        {
            // Uses object as the argument type with a null argument, so lookup stops at the entity
            // type's scope.
            return Resolve<TEntity, object>(null, null);
        }

        public TEntity Resolve<TEntity>(string name) where TEntity : class
        {
            return Resolve<TEntity, object>(null, name);
        }

        public TEntity Resolve<TEntity, TArgument>([NotNull] TArgument argument)
            where TEntity : class
            where TArgument : class
        {
            return Resolve<TEntity, TArgument>(argument, null);
        }

        public IList<TEntity> ResolveAll<TEntity>() where TEntity : class
        {
            InvalidOperationException exception;
            IList<TEntity> returnValue;

            // When neither this container nor any child can answer, the exception thrown is the
            // one from the last child tried, or this container's own when there are no children.
            if (!TryResolveAll<TEntity, object>(null, out returnValue, out exception))
            {
                foreach (var instanceResolver in _instanceResolvers)
                {
                    if (instanceResolver.TryResolveAll<TEntity, object>(null, out returnValue, out exception))
                    {
                        var returnvalue = returnValue;
                        return returnvalue;
                    }
                }

                throw exception;
            }

            return returnValue;
        }

        /// <summary>
        /// Walks the scope tree depth first; a value cached by several registrations is added to
        /// the list once, so it is disposed only once.
        /// </summary>
        [NotNull]
        private static void AddGameDispose(ResolverScope register,
            ICollection<IDisposable> disposables)
        {
            var gameEntries = register.GetRegistrations().Where(s => s is CachedFactory).Cast<CachedFactory>();

            foreach (var gameEntry in gameEntries)
            {
                // Values that do not implement IDisposable are skipped.
                var disposable = gameEntry.GetCachedValue() as IDisposable;

                if ((disposable != null) && !disposables.Contains(disposable))
                {
                    disposables.Add(disposable);
                }
            }

            foreach (var entry in register.GetChildScopes())
            {
                AddGameDispose(entry, disposables);
            }
        }

        /// <summary>
        /// Shared path for all Resolve overloads: this container first, then each child in order. A
        /// child resolves with itself, not this container, as the resolver handed to factory
        /// delegates.
        /// </summary>
        [CanBeNull]
        [NotNull]
        private TEntity Resolve<TEntity, TArgument>([CanBeNull] TArgument argument, string name)
            where TEntity : class
            where TArgument : class
        {
            InvalidOperationException exception;
            TEntity returnValue;

            if (!TryResolve(argument, name, out returnValue, out exception))
            {
                foreach (var instanceResolver in _instanceResolvers)
                {
                    if (instanceResolver.TryResolve(argument, name, out returnValue, out exception))
                    {
                        var returnvalue = returnValue;
                        return returnvalue;
                    }
                }

                throw exception;
            }

            return returnValue;
        }

        [CanBeNull]
        private bool TryResolve<TEntity, TArgument>([CanBeNull] TArgument argument,
            string name, out TEntity returnValue, out InvalidOperationException exception)
            where TEntity : class
            where TArgument : class
        {
            returnValue = null;

            ResolverScope entryContainer;

            if (!TrySelectEntryContainer<TArgument, TEntity>(argument, out entryContainer, out exception))
            {
                return false;
            }

            DelegateFactory entry;

            if (!entryContainer.TryGetRegistration(name, out entry, out exception))
            {
                return false;
            }

            // Passing this lets the factory delegate resolve its own dependencies from the same
            // container.
            returnValue = entry.Create<TEntity, TArgument>(this, argument);

            return true;
        }

        [CanBeNull]
        private bool TryResolveAll<TEntity, TArgument>([CanBeNull] TArgument argument,
            out IList<TEntity> returnValue,
            out InvalidOperationException exception)
            where TEntity : class
            where TArgument : class
        {
            ResolverScope entryContainer;

            returnValue = null;

            if (!TrySelectEntryContainer<TArgument, TEntity>(argument, out entryContainer, out exception))
            {
                return false;
            }

            var entries = entryContainer.GetRegistrations();

            // Every registration in the selected scope is created, named ones included, and ToList
            // runs the factories immediately.
            returnValue = entries.Select(s => s.Create<TEntity, TArgument>(this, argument)).ToList();

            return true;
        }

        [CanBeNull]
        private bool TrySelectEntryContainer<TArgument, TEntity>(TArgument argument,
            out ResolverScope entryContainer,
            out InvalidOperationException exception)
            where TArgument : class
        {
            var identDelegate = _registryContainer.TryGetChildScope<TEntity>(out entryContainer, out exception);

            if (!identDelegate)
            {
                return false;
            }

            // A null argument skips the argument-type level and stays in the entity scope.
            // Example: Resolve<IFoo, Bar>(bar) goes root, then IFoo, then Bar.
            if ((argument != null) && !entryContainer.TryGetChildScope<TArgument>(out entryContainer, out exception))
            {
                return false;
            }

            return true;
        }

        #endregion

        #endregion

        /// <summary>
        /// Disposables are collected while the scope tree is still intact, then disposed, and only
        /// then is the tree itself disposed; containers in _instanceResolvers are not walked.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing != true)
            {
                return;
            }

            if (_disposed == true)
            {
                return;
            }

            _disposed = true;

            var disposables = new List<IDisposable>();

            AddGameDispose(_registryContainer, disposables);

            foreach (var disposable in disposables)
            {
                disposable.Dispose();
            }

            _registryContainer.Dispose();
        }

        ~InstanceContainer()
        {
            Dispose(false);
        }
    }
}
