/*
 * Holds a mutable pairing of a game entity with a collection action, set by the constructor and
 * changeable afterwards through its two properties.
 */
namespace CYVEREX.Framework.Hierarchy
{
	public class ChildAction
	{
		private CollectionAction m_collectionAction;
		private GameEntity m_gameEntity;

		public ChildAction(GameEntity gameEntity, CollectionAction action)
		{
			m_gameEntity = gameEntity;
			m_collectionAction = action;
		}

		public CollectionAction Action
		{
			get { return m_collectionAction; }
			set { m_collectionAction = value; }
		}

		public GameEntity GameEntity
		{
			get { return m_gameEntity; }
			set { m_gameEntity = value; }
		}
	}
}
