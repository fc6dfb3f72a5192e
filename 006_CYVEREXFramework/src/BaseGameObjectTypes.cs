/*
 * Defines two shared game object types: one matches objects that have an IntersectionVolume
 * functionality, the other matches objects that have an Attitude functionality.
 */
using CYVEREX.Framework.BoundingVolumes;
using CYVEREX.Framework.Typing;

namespace CYVEREX.Framework
{
    public static class BaseGameObjectTypes
    {
        public static readonly GameObjectType IntersectingObjectType = new GameObjectType(
            new FunctionalityExistsCondition(typeof(IntersectionVolume)));
        public static readonly GameObjectType MovableObjectType = new GameObjectType(
            new FunctionalityExistsCondition(typeof(Attitude)));
    }
}
