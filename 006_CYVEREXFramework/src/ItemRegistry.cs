/*
 * Stores entities by registration type and name, and looks them up along a type's base-class
 * chain. Lookups start at the given type and climb BaseType while the current type is TArgument or
 * derives from it, so TArgument bounds the walk and a type outside it yields nothing. Add rejects
 * a second entity with the same name under the same type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CSLib.Net.Annotations;
using CYVEREX.Framework;

internal sealed class ItemRegistry<TEntity, TArgument> where TEntity : RegistryItem
{
    #region Fields

    /// <summary>
    /// Maps each registration type to its own name-to-entity map; the same name may appear under
    /// several types.
    /// </summary>
    private readonly Dictionary<Type, Dictionary<string, TEntity>> _bindings =
        new Dictionary<Type, Dictionary<string, TEntity>>();

    #endregion

    #region .ctor and finalizer

    #region DEBUG

    [NotNull]
    public static void LinkTypes([NotNull] Type type, Type entityType)
    {}

    [NotNull]
    public static void RegisterBase([NotNull] Type type)
    {
        LinkTypes(type, typeof(TArgument));
    }

    #endregion

    public ItemRegistry()
    {}

    #endregion

    #region Public methods

    [NotNull]
    public TEntity Register([NotNull] Type type, [NotNull] TEntity entity)
    {
        Add(entity, type);

        return entity;
    }

    [NotNull]
    public Dictionary<string, TEntity> GetAll([NotNull] Type type)
    {
        RegisterBase(type);

        var preresult = new Dictionary<string, TEntity>();
        var subject = type;

        // More derived registrations win on name clashes: with TArgument Base, type Derived, and
        // bindings Derived {a: x} and Base {a: y, b: z}, the result is {a: x, b: z}.
        while (_IsAssignableFromTypes(subject))
        {
            if (_bindings.ContainsKey(subject))
            {
                _ResolveType(preresult, _bindings[subject]);
            }
            subject = subject.BaseType;
        }

        return preresult;
    }

    [NotNull]
    public bool Contains([NotNull] Type type, [NotNull] TEntity entity)
    {
        RegisterBase(type);

        var subject = type;

        while (_IsAssignableFromTypes(subject))
        {
            if (_bindings.ContainsKey(subject))
            {
                var typeMap = _bindings[subject];

                // Matches by name and by reference identity, so an equal but distinct entity under
                // the same name is not found.
                if (typeMap.ContainsKey(entity.Name) && (object)typeMap[entity.Name] == (object)entity)
                    return true;
            }
            subject = subject.BaseType;
        }

        return false;
    }

    [NotNull]
    public void Add([NotNull] TEntity entity, [NotNull] Type type)
    {
        RegisterBase(type);

        var key = entity.Name;
        Dictionary<string, TEntity> nameMap;

        if (!_bindings.ContainsKey(type))
        {
            nameMap = new Dictionary<string, TEntity>();
            _bindings.Add(type, nameMap);
        }
        else
        {
            nameMap = _bindings[type];
        }
        // Duplicates are checked only within this type's map; the same name under a base type is
        // allowed and is shadowed in GetAll.
        if (nameMap.ContainsKey(key))
        {
            var message = string.Format(
                CultureInfo.CurrentCulture,
                "Binding named \"{0}\" is already registered for type \"{1}\".",
                key, type);
            throw new InvalidOperationException(message);
        }

        nameMap.Add(key, entity);

    }

    #endregion

    #region Private methods

    [NotNull]
    private static bool _IsAssignableFromTypes([NotNull] Type type)
    {
        return _IsSubclassOfTypes(type, typeof(TArgument));
    }

    [NotNull]
    private static bool _IsSubclassOfTypes([NotNull] Type source, Type test)
    {
        // A type counts as its own match, which lets the walk include TArgument itself.
        return source == test || source.IsSubclassOf(test);
    }

    [NotNull]
    private static void _ResolveType<TKey, TValue>(
        [NotNull] IDictionary<TKey, TValue> target,
        [NotNull, ItemNotNull] IEnumerable<KeyValuePair<TKey, TValue>> source)
    {
        foreach (var item in source)
        {
            if (target.ContainsKey(item.Key) == false)
            {
                target.Add(item.Key, item.Value);
            }
        }
    }

    #endregion
}
