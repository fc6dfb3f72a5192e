/*
 * Serializable model base that holds a back-reference to the GameObject it belongs to; the
 * reference is set through the internal SetGameObject and is kept out of both XML and the
 * framework serializer.
 */
using System.Xml.Serialization;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Serialization;

namespace CYVEREX.Framework.Templates
{
    public abstract class GameObjectModel : InstanceFactoryObject
    {
        private GameObject _gameObject;

        [XmlIgnore]
        [UsedImplicitly]
        [CanBeNull]
        [SerializerIgnore]
        protected internal GameObject GameObject
        {
            get { return _gameObject; }
        }

        internal void SetGameObject([CanBeNull] GameObject value)
        {
            _gameObject = value;
        }

        protected override void OnDisposed(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Dropping the reference on explicit disposal lets the game object be collected even
            // if the model lives on; the finalizer path leaves it as it is.
            _gameObject = null;
        }
    }
}
