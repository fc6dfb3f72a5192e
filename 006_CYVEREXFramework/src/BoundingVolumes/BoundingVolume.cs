using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.BoundingVolumes
{
    /// <summary>
    ///     Represents a bounding volume in 3D space.
    /// </summary>
    public abstract class BoundingVolume : DependencyObject
    {
        /// <summary>
        ///     Occurs when the transformation applied to this instance changes.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        ///     Contains dictionaries that contain methods that test containment.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<Type, ContainmentTestMethod>> containsDelegates = 
            new Dictionary<Type, Dictionary<Type, ContainmentTestMethod>>();

        /// <summary>
        ///     Contains dictionaries that contain methods that test intersection.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<Type, IntersectionTestMethod>> intersectsDelegates =
            new Dictionary<Type, Dictionary<Type, IntersectionTestMethod>>();

        /// <summary>
        ///     Contains dictionaries that contain methods that merge bounding volumes.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<Type, MergeMethod>> mergeDelegates =
            new Dictionary<Type, Dictionary<Type, MergeMethod>>();

        /// <summary>
        ///     Determines whether two bounding volumes and whether one volume contains 
        ///     the other.
        /// </summary>
        /// <param name="boundingVolume1">The first bounding volume.</param>
        /// <param name="boundingVolume2">The second bounding volume.</param>
        /// <returns>
        ///     <see cref="F:Microsoft.Xna.Framework.ContainmentType.Disjoint" /> if no part of 
        ///     <see param="boundingVolume2" /> is inside <see param="boundingVolume1" />;
        ///     <see cref="F:Microsoft.Xna.Framework.ContainmentType.Contains" /> if the entirety 
        ///     of <see param="boundingVolume2" /> is inside <see param="boundingVolume1" />; or 
        ///     <see cref="F:Microsoft.Xna.Framework.ContainmentType.Intersects" /> if a portion 
        ///     of <see param="boundingVolume2" /> overlaps <see param="boundingVolume1" />, 
        ///     or vice versa.
        /// </returns>
        public static ContainmentType Contains
        (
            [NotNull] BoundingVolume boundingVolume1, 
            [NotNull] BoundingVolume boundingVolume2
        )
        {
            // Dispatch uses the exact runtime types of both operands, in the given order. A
            // handler registered for a base class is not found for a subclass, and a pair with no
            // handler throws KeyNotFoundException.
            return containsDelegates[boundingVolume1.GetType()][boundingVolume2.GetType()]
                (boundingVolume1, boundingVolume2);
        }

        /// <summary>
        ///     Determines whether two bounding volumes intersect.
        /// </summary>
        /// <param name="boundingVolume1">The first bounding volume.</param>
        /// <param name="boundingVolume2">The second bounding volume.</param>
        /// <returns>
        ///     <see langword="true" /> if <see param="boundingVolume1" /> is 
        ///     intersecting or contains <see param="boundingVolume2" />. Otherwise, 
        ///     <see langword="false" />.
        /// </returns>
        public static bool Intersects
        (
            [NotNull] BoundingVolume boundingVolume1, 
            [NotNull] BoundingVolume boundingVolume2
        )
        {
            // Registering a handler for (A, B) does not register one for (B, A). Each order must
            // be registered separately, or the call throws KeyNotFoundException for the order that
            // is missing.
            return intersectsDelegates[boundingVolume1.GetType()][boundingVolume2.GetType()]
                (boundingVolume1, boundingVolume2);
        }

        /// <summary>
        ///     Merges two bounding volumes and creates a third bounding volume that contains 
        ///     the two bounding volumes.
        /// </summary>
        /// <param name="boundingVolume1">
        ///     The first bounding volume.
        /// </param>
        /// <param name="boundingVolume2">
        ///     The second bounding volume.
        /// </param>
        /// <returns>
        ///     The merged bounding volume that contains two bounding volumes.
        /// </returns>
        public static BoundingVolume Merge
        (
            [NotNull] BoundingVolume boundingVolume1, 
            [NotNull] BoundingVolume boundingVolume2
        )
        {
            // The handler is looked up by exact runtime types, so the type of the returned volume
            // is whatever the registered merge method chooses for that pair.
            return mergeDelegates[boundingVolume1.GetType()][boundingVolume2.GetType()]
                (boundingVolume1, boundingVolume2);
        }

        /// <summary>
        ///     Determines whether this bounding volume contains the specified bounding volume 
        ///     and whether two bounding volumes overlap.
        /// </summary>
        /// <param name="boundingVolume">
        ///     The bounding volume to test for overlap.
        /// </param>
        /// <returns>
        ///     <see cref="F:Microsoft.Xna.Framework.ContainmentType.Disjoint" /> if no part of 
        ///     <see param="boundingVolume" /> is inside this bounding volume;
        ///     <see cref="F:Microsoft.Xna.Framework.ContainmentType.Contains" /> if the entirety 
        ///     of <see param="boundingVolume" /> is inside this bounding volume; or 
        ///     <see cref="F:Microsoft.Xna.Framework.ContainmentType.Intersects" /> if a portion 
        ///     of <see param="boundingVolume" /> overlaps this bounding volume
        ///     or vice versa.
        /// </returns>
        public ContainmentType Contains([NotNull] BoundingVolume boundingVolume)
        {
            // The same lookup as the static overload, with this instance as the first operand. The
            // result describes how much of the argument lies inside this volume.
            return Contains(this, boundingVolume);
        }

        /// <summary>
        ///     Determines whether this instance intersects with the specified bounding volume.
        /// </summary>
        /// <param name="boundingVolume">
        ///     The bounding volume to test for intersections with.
        /// </param>
        /// <returns>
        ///     <see langword="true" /> if this instance intersects or contains 
        ///     <see param="boundingVolume" />. Otherwise, <see langword="false" />.
        /// </returns>
        public bool Intersects([NotNull] BoundingVolume boundingVolume)
        {
            // The pair is looked up in the order this instance first and the argument second.
            return Intersects(this, boundingVolume);
        }

        /// <summary>
        ///     Merges with another bounding volumes and returns the merged bounding volume that
        ///     contains two bounding volumes.
        /// </summary>
        /// <param name="boundingVolume">
        ///     The bounding volume to merge with this bounding volume.
        /// </param>
        /// <returns>
        ///     The merged bounding volume that contains two bounding volumes.
        /// </returns>
        public BoundingVolume Merge([NotNull] BoundingVolume boundingVolume)
        {
            // The pair is looked up in the order this instance first and the argument second.
            return Merge(this, boundingVolume);
        }

        /// <summary>
        ///     Registers the containment testing method used for the given pair of 
        ///     bounding volume types.
        /// </summary>
        /// <param name="method">
        ///     A containment testing method that determines whether this bounding volume
        ///     contains another bounding volume and whether two bounding volumes overlap.
        /// </param>
        protected static void RegisterContainsDelegate<TFirstOperand, TSecondOperand>([NotNull] ContainmentTestMethod method)
            where TFirstOperand : BoundingVolume
            where TSecondOperand : BoundingVolume
        {
            var firstOperand = typeof (TFirstOperand);
            var secondOperand = typeof (TSecondOperand);
            // The inner table for a first-operand type is created the first time any handler is
            // registered with that type as its first operand.
            if (!containsDelegates.ContainsKey(firstOperand))
            {
                containsDelegates.Add(firstOperand, new Dictionary<Type, ContainmentTestMethod>());
            }
            var relativeQuantities = containsDelegates[firstOperand];
            // Registering the same pair twice throws ArgumentException, because Dictionary.Add
            // rejects a duplicate key. The tables are plain static dictionaries with no locking.
            relativeQuantities.Add(secondOperand, method);
        }

        /// <summary>
        ///     Registers the intersection testing method used for the given pair of 
        ///     bounding volume types.
        /// </summary>
        /// <param name="method">
        ///     An intersection testing method that determines whether two
        ///     bounding volumes intersect.
        /// </param>
        protected static void RegisterIntersectsDelegate<TFirstOperand, TSecondOperand>([NotNull] IntersectionTestMethod method)
            where TFirstOperand : BoundingVolume
            where TSecondOperand : BoundingVolume
        {
            var firstOperand = typeof (TFirstOperand);
            var secondOperand = typeof (TSecondOperand);
            if (!intersectsDelegates.ContainsKey(firstOperand))
            {
                intersectsDelegates.Add(firstOperand, new Dictionary<Type, IntersectionTestMethod>());
            }
            var relativeQuantities = intersectsDelegates[firstOperand];
            // Registering the same ordered pair twice throws ArgumentException from
            // Dictionary.Add.
            relativeQuantities.Add(secondOperand, method);
        }

        /// <summary>
        ///     Registers the merging method used for the given pair of 
        ///     bounding volume types.
        /// </summary>
        /// <param name="method">
        ///     A merging method that merges two bounding volumes and returns a new bounding volume.
        /// </param>
        protected static void RegisterMergeDelegate<TFirstOperand, TSecondOperand>([NotNull] MergeMethod method)
            where TFirstOperand : BoundingVolume
            where TSecondOperand : BoundingVolume
        {
            var firstOperand = typeof (TFirstOperand);
            var secondOperand = typeof (TSecondOperand);
            if (!mergeDelegates.ContainsKey(firstOperand))
            {
                mergeDelegates.Add(firstOperand, new Dictionary<Type, MergeMethod>());
            }
            var relativeQuantities = mergeDelegates[firstOperand];
            // Registering the same ordered pair twice throws ArgumentException from
            // Dictionary.Add.
            relativeQuantities.Add(secondOperand, method);
        }

        /// <summary>
        ///     Defines a method that determines whether a bounding volume contains another 
        ///     bounding volume and whether the two bounding volumes overlap.
        /// </summary>
        /// <param name="boundingVolume1">The first bounding volume.</param>
        /// <param name="boundingVolume2">The second bounding volume.</param>
        /// <returns>
        ///     <see cref="F:Microsoft.Xna.Framework.ContainmentType.Disjoint" /> if no part of 
        ///     <see param="boundingVolume2" /> is inside <see param="boundingVolume1" />;
        ///     <see cref="F:Microsoft.Xna.Framework.ContainmentType.Contains" /> if the entirety 
        ///     of <see param="boundingVolume2" /> is inside <see param="boundingVolume1" />; or 
        ///     <see cref="F:Microsoft.Xna.Framework.ContainmentType.Intersects" /> if a portion 
        ///     of <see param="boundingVolume2" /> overlaps <see param="boundingVolume1" />, 
        ///     or vice versa.
        /// </returns>
        protected delegate ContainmentType ContainmentTestMethod(BoundingVolume boundingVolume1, BoundingVolume boundingVolume2);

        /// <summary>
        ///     Defines the methods that test intersections of two bounding volumes.
        /// </summary>
        /// <param name="boundingVolume1">The first bounding volume.</param>
        /// <param name="boundingVolume2">The second bounding volume.</param>
        /// <returns>
        ///     <see langword="true" /> if <see param="boundingVolume1" /> is 
        ///     intersecting or contains <see param="boundingVolume2" />. Otherwise, 
        ///     <see langword="false" />.
        /// </returns>
        protected delegate bool IntersectionTestMethod(BoundingVolume boundingVolume1, BoundingVolume boundingVolume2);

        /// <summary>
        ///     Defines a method that merges two bounding volumes and returns a new bounding volume.
        /// </summary>
        /// <param name="boundingVolume1">
        ///     The first bounding volume.
        /// </param>
        /// <param name="boundingVolume2">
        ///     The second bounding volume.
        /// </param>
        /// <returns>
        ///     The merged bounding volume that contains two bounding volumes.
        /// </returns>
        protected delegate BoundingVolume MergeMethod(BoundingVolume boundingVolume1, BoundingVolume boundingVolume2);

        /// <summary>
        ///     Called when the transformation applied to this instance changes.
        /// </summary>
        protected void OnChanged()
        {
            // The null check avoids a NullReferenceException when no handler is attached. The
            // event field is read twice, so a handler removed on another thread between the check
            // and the call could still make the call fail.
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }
}
