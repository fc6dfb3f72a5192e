#region Using Directives

using System.Collections.Generic;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Collections;

#endregion

namespace CYVEREX.Framework.Hierarchy
{
   /// <summary>
   ///    Represents any <see cref="GameEntity"/> in a scene.
   /// </summary>
   public class GameObject
      : GameEntity
   {
      private bool gameObjectIsDisposed = false;

      /// <summary>
      /// Children and functionalities are mirrored into the base entity's child list through
      /// GameObjectChanged.
      /// </summary>
      private readonly ObservableCollection<GameObject> children;
      private readonly ObservableCollection<Functionality> functionalities;

      /// <summary>
      ///    Initializes a new instance of the <see cref="GameObject"/> class.
      /// </summary>
      public GameObject()
      {
         // Setting up Children.
         this.children = new ObservableCollection<GameObject>();
         this.children.CollectionChanged += this.GameObjectChanged<GameObject>;

         // Setting up Functionalities.
         this.functionalities = new ObservableCollection<Functionality>();
         this.functionalities.CollectionChanged += this.GameObjectChanged<Functionality>;
      }

      /// <summary>
      ///    Gets the children of this instance.
      /// </summary>
      /// <value>The children.</value>
      [NotNull]
      public ObservableCollection<GameObject> Children
      {
         get { return this.children; }
      }

      /// <summary>
      ///    Gets the functionalities of this instance.
      /// </summary>
      /// <value>The functionalities.</value>
      [NotNull]
      public ObservableCollection<Functionality> Functionalities
      {
         get { return this.functionalities; }
      }

      /// <summary>
      ///    Inserts the specified game object before all other child objects.
      /// </summary>
      /// <param name="gameObject">The child to insert.</param>
      public void InsertAtFirst([NotNull] GameObject gameObject)
      {
         // The handler is detached so the insert does not also append the object through AddChild;
         // InsertChildFirst puts it at the front of the base list instead.
         this.children.CollectionChanged -= this.GameObjectChanged<GameObject>;
         this.Children.Insert(0, gameObject);
         this.InsertChildFirst(gameObject);
         this.children.CollectionChanged += this.GameObjectChanged<GameObject>;
      }

      /// <summary>
      ///    Called when this instance is being disposed.
      /// </summary>
      /// <param name="disposing">
      ///    <code>
      ///       <see langword="true" />
      ///    </code>
      ///    to release both managed and unmanaged resources;
      ///    <code>
      ///       <see langword="false" />
      ///    </code>
      ///    to release only unmanaged resources.
      /// </param>
      protected override void OnDisposed(bool disposing)
      {
         // Base cleanup runs first and detaches parent references before these collections are
         // disposed.
         base.OnDisposed(disposing);

         if (this.gameObjectIsDisposed)
            return;

         if (!disposing)
            return;

         // Handlers are removed before disposing so disposing the collections does not send remove
         // notifications back into the tree.
         this.children.CollectionChanged -= this.GameObjectChanged<GameObject>;
         this.functionalities.CollectionChanged -= this.GameObjectChanged<Functionality>;

         this.children.Dispose();
         this.functionalities.Dispose();

         this.gameObjectIsDisposed = true;
      }

      [NotNull]
      private void GameObjectChanged<T>([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<T> e)
         where T : GameEntity
      {
         switch (e.Action)
         {
            case NotifyCollectionChangedAction.Add:
               this.GameEntitiesAdded(e.NewItems);
               break;
            case NotifyCollectionChangedAction.Remove:
               this.GameEntitiesRemoved(e.OldItems);
               break;
            case NotifyCollectionChangedAction.Replace:
               this.GameEntitiesRemoved(e.OldItems);
               this.GameEntitiesAdded(e.NewItems);
               break;
         }
      }

      [NotNull]
      private void GameEntitiesAdded<T>([NotNull] IEnumerable<T> entities)
         where T : GameEntity
      {
         // Each item goes through AddChild, so during command execution it reaches the base tree
         // only after the command completes.
         foreach (var entity in entities)
            this.AddChild(entity);
      }

      [NotNull]
      private void GameEntitiesRemoved<T>([NotNull] IEnumerable<T> entities)
         where T : GameEntity
      {
         foreach (var entity in entities)
            this.RemoveChild(entity);
      }
   }
}
