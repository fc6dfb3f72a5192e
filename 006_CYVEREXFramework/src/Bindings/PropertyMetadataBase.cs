/*
 * Keeps one static table that maps a type to a delegate deciding whether two values of that type
 * are equal; PropertyMetadata reads it when no comparer is supplied. The table is built lazily:
 * the first call to any of the three public methods fills it with built-in comparers for common
 * system, XNA and framework types before doing its own work. Callers can add comparers for more
 * types, read one strictly (throwing when absent), or read one leniently with a reference-equality
 * fallback for unregistered reference types.
 */
using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Collections;

namespace CYVEREX.Framework.Bindings
{
    /// <summary>
    /// Provides an abstract base class for the <see cref="PropertyMetadata{TValue}"/> class.
    /// </summary>
    [UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature, ImplicitUseTargetFlags.WithMembers)]
    public abstract  class PropertyMetadataBase
    {
        #region Static methods

        /// <summary>
        /// Keyed by the exact Type; each value is a Func&lt;T, T, bool&gt; for that key's T, stored
        /// as Delegate so one dictionary can hold every type. It stays null until
        /// RegisterSystemDefaults first runs.
        /// </summary>
        private static Dictionary<Type, Delegate> DefaultValueComparers;

        /// <summary>
        /// Gets the default equality comparer for a specified type.        
        /// </summary>
        /// <typeparam name="TValue">
        /// The <see cref="Type"/> whose default equality comparer is requested.
        /// </typeparam>
        [NotNull]
        public static Func<TValue, TValue, bool> GetDefaultValueComparer<TValue>()
        {            
            // Lazy setup; once the table exists, later calls go straight to the lookup.
            if (DefaultValueComparers == null)
            {
                RegisterSystemDefaults();
            }

            // The indexer throws KeyNotFoundException when TValue was never registered, and no
            // object fallback applies here. For example, GetDefaultValueComparer<Guid>() throws
            // where TryGetDefaultValueComparer<Guid>() would return null. The cast succeeds for
            // registered types because each entry was added under typeof(TValue) with a Func of
            // that same TValue.
            return (Func<TValue, TValue, bool>)DefaultValueComparers[typeof(TValue)];
        }

        /// <summary>
        /// Registers a default equality comparer for a specified <see cref="Type"/>.
        /// </summary>
        /// <typeparam name="TValue">
        /// The <see cref="Type"/> who's default equality comparer is being registered.
        /// </typeparam>
        /// <param name="valueComparer">
        /// The default equality comparer.
        /// </param>        
        public static void RegisterDefaultValueComparer<TValue>([NotNull] Func<TValue, TValue, bool> valueComparer)
        {            
            // Registering before any lookup first loads the built-in set, so a custom comparer
            // ends up alongside the built-in ones.
            if (DefaultValueComparers == null)
            {
                RegisterSystemDefaults();
            }

            // Dictionary.Add throws ArgumentException when the key is already present, so each
            // type can be registered once only. This includes every built-in type: registering int
            // again throws instead of replacing its comparer.
            DefaultValueComparers.Add(typeof(TValue), valueComparer);            
        }

        /// <summary>
        /// Gets the default equality comparer for a specified type.        
        /// </summary>
        /// <typeparam name="TValue">
        /// The <see cref="Type"/> whose default equality comparer is requested.
        /// </typeparam>
        /// <remarks>
        /// This method will return <c>null</c> if there is no default equality comparer registered
        /// for the specified type.
        /// </remarks>
        [CanBeNull]
        public static Func<TValue, TValue, bool> TryGetDefaultValueComparer<TValue>()
        {            
            // Same lazy setup as the other entry points.
            if (DefaultValueComparers == null)
            {
                RegisterSystemDefaults();
            }            
            
            // When no comparer with a matching type is found, the reference comparer
            // registered for 'object' is used. It only applies to reference types,
            // so an unregistered value type gets null.
            if (DefaultValueComparers.TryGetValue(typeof(TValue), out var d)) return (Func<TValue, TValue, bool>) d;

            return DefaultValueComparers[typeof(object)] as Func<TValue, TValue, bool>;
        }

        /// <summary>
        /// Runs when the table is still null. Each generic call below converts the method group
        /// NativeEqualityComparer to Func&lt;TValue, TValue, bool&gt;, and C# picks the overload
        /// whose parameters are exactly TValue. So int gets the int overload, object gets the
        /// object one, and so on.
        /// </summary>
        private static void RegisterSystemDefaults()
        {
            // The dictionary must exist before the registrations below. That way each
            // RegisterDefaultValueComparer call sees a non-null table and adds directly instead of
            // calling back into this method.
            DefaultValueComparers = new Dictionary<Type, Delegate>();

            // Object 
            RegisterDefaultValueComparer<object>(NativeEqualityComparer);

	        // System value types.            
            RegisterDefaultValueComparer<bool>(NativeEqualityComparer);
            //System.Int16
            RegisterDefaultValueComparer<short>(NativeEqualityComparer);
            //System.Int32
            RegisterDefaultValueComparer<int>(NativeEqualityComparer);
            //System.Int64
            RegisterDefaultValueComparer<long>(NativeEqualityComparer);
            //System.UInt16
            RegisterDefaultValueComparer<ushort>(NativeEqualityComparer);
            //System.UInt32
            RegisterDefaultValueComparer<uint>(NativeEqualityComparer);
            //System.UInt64
            RegisterDefaultValueComparer<ulong>(NativeEqualityComparer);
            //System.Byte
            RegisterDefaultValueComparer<byte>(NativeEqualityComparer);
            //System.Single
            RegisterDefaultValueComparer<float>(NativeEqualityComparer);
            //System.Double
            RegisterDefaultValueComparer<double>(NativeEqualityComparer);
            //System.Decimal
            RegisterDefaultValueComparer<decimal>(NativeEqualityComparer);
            //System.DateTime
            RegisterDefaultValueComparer<DateTime>(NativeEqualityComparer);
            //System.TimeSpan
            RegisterDefaultValueComparer<TimeSpan>(NativeEqualityComparer);
            //System.Char
            RegisterDefaultValueComparer<char>(NativeEqualityComparer);

            // System built-in reference types
            RegisterDefaultValueComparer<string>(NativeEqualityComparer);   

            // Xna type
            RegisterDefaultValueComparer<Vector2>(NativeEqualityComparer);
            RegisterDefaultValueComparer<Vector3>(NativeEqualityComparer);
            RegisterDefaultValueComparer<Vector4>(NativeEqualityComparer);
            RegisterDefaultValueComparer<Matrix>(NativeEqualityComparer);
            RegisterDefaultValueComparer<Quaternion>(NativeEqualityComparer);
            RegisterDefaultValueComparer<Rectangle>(NativeEqualityComparer);
            RegisterDefaultValueComparer<Point>(NativeEqualityComparer);
            RegisterDefaultValueComparer<Ray>(NativeEqualityComparer);
            RegisterDefaultValueComparer<Plane>(NativeEqualityComparer);
            RegisterDefaultValueComparer<Color>(NativeEqualityComparer);
            RegisterDefaultValueComparer<BoundingBox>(NativeEqualityComparer);
            RegisterDefaultValueComparer<BoundingSphere>(NativeEqualityComparer);

            // Custom
            RegisterDefaultValueComparer<ObservableStringBuilder>(NativeEqualityComparer);
        }        

        /// <summary>
        /// This is the comparer that unregistered reference types fall back to. With object
        /// operands, == compares references, so two distinct instances with equal contents count as
        /// different, while two nulls count as equal.
        /// </summary>
        private static bool NativeEqualityComparer(object a, object b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(bool a, bool b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(short a, short b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(int a, int b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(long a, long b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(ushort a, ushort b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(uint a, uint b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(ulong a, ulong b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(byte a, byte b)
        {
            return a == b;
        }

        /// <summary>
        /// Float == follows IEEE rules, as does the double overload below: NaN is unequal even to
        /// itself, so a NaN value never matches, and 0.0 equals -0.0.
        /// </summary>
        private static bool NativeEqualityComparer(float a, float b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(double a, double b)
        {
            return a == b;
        }

        /// <summary>
        /// Decimal == compares numeric value, so 1.0m and 1.00m count as equal despite their
        /// different scale.
        /// </summary>
        private static bool NativeEqualityComparer(decimal a, decimal b)
        {
            return a == b;
        }

        /// <summary>
        /// DateTime == compares ticks only, so two values with the same ticks but a different Kind
        /// count as equal.
        /// </summary>
        private static bool NativeEqualityComparer(DateTime a, DateTime b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(TimeSpan a, TimeSpan b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(char a, char b)
        {
            return a == b;
        }

        /// <summary>
        /// Both parameters are string, so == here compares text, not references as the object
        /// overload does. Two separate "abc" instances count as equal.
        /// </summary>
        private static bool NativeEqualityComparer(string a, string b)
        {
            return a == b;
        }

        /// <summary>
        /// Each XNA struct from here on is compared with that type's own == operator, so the result
        /// follows how the type defines equality. For vectors this means component by component,
        /// with exact float comparison.
        /// </summary>
        private static bool NativeEqualityComparer(Vector2 a, Vector2 b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(Vector3 a, Vector3 b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(Vector4 a, Vector4 b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(Matrix a, Matrix b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(Quaternion a, Quaternion b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(Rectangle a, Rectangle b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(Point a, Point b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(Ray a, Ray b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(Plane a, Plane b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(Color a, Color b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(BoundingBox a, BoundingBox b)
        {
            return a == b;
        }

        private static bool NativeEqualityComparer(BoundingSphere a, BoundingSphere b)
        {
            return a == b;
        }

        /// <summary>
        /// Compares reference identity only. A builder counts as equal to itself even after its
        /// text changes, and two builders holding identical text count as different.
        /// </summary>
        private static bool NativeEqualityComparer(ObservableStringBuilder a, ObservableStringBuilder b)
        {
            return ReferenceEquals(a, b);
        }
        #endregion
    }
}
