/*
 * Tracks the objects put in GameObjects, sorts them into implemented and unimplemented lists by
 * their IsImplemented flag, and queues any object that raises Changed. Each time the update
 * command runs, every queued object's bounding volume is tested against every implemented object's
 * volume, and the intersection command is run in both directions for each overlap. Handlers are
 * hooked to an object when it is added to GameObjects and unhooked when it is removed. If no
 * update command binding is found when the object is built, objects are still tracked but no pass
 * ever runs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Hierarchy;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework
{
    public class IntersectionDetection : Functionality
    {
        /// <summary>
        /// Objects whose volume changed since the last update; filled by Changed events and emptied
        /// at the start of each pass.
        /// </summary>
        readonly List<IntersectingObject> active = new List<IntersectingObject>();

        /// <summary>
        /// Only Add, Remove and Replace actions attach or detach handlers; any other action matches
        /// no case in the switch and changes nothing.
        /// </summary>
        readonly ObservableCollection<GameObject> entities = new ObservableCollection<GameObject>();

        /// <summary>
        /// Objects whose IsImplemented was true when last sorted; only these are tested as the
        /// other side of a queued object.
        /// </summary>
        readonly List<IntersectingObject> implemented = new List<IntersectingObject>();

        /// <summary>
        /// Objects whose IsImplemented was false when last sorted; they are kept here so that
        /// detaching can still find them.
        /// </summary>
        readonly List<IntersectingObject> unimplemented = new List<IntersectingObject>();

        public IntersectionDetection()
        {
            CommandBinding<GameTime> updateCommand = this.GetCommandBinding<GameTime>(GameCommands.UpdateCommand);
            if (updateCommand != null)
            {
                updateCommand.Executed += this.UpdateCommand_Executed;
            }

            this.entities.CollectionChanged += this.GameObjects_CollectionChanged;
        }

        [CanBeNull]
        public ObservableCollection<GameObject> GameObjects
        {
            get
            {
                return this.entities;
            }
        }

        [NotNull]
        void HandleImplementedChanged([NotNull] IntersectingObject intersectingObject)
        {
            // Moves the object to the list that matches its current flag. It runs on attach as
            // well as on each flag change, so it also does the first sort.
            if (intersectingObject.IsImplemented)
            {
                this.implemented.Add(intersectingObject);
                this.unimplemented.Remove(intersectingObject);
            }
            else
            {
                this.unimplemented.Add(intersectingObject);
                this.implemented.Remove(intersectingObject);
            }
        }

        [NotNull]
        void GameObjects_CollectionChanged([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<GameObject> e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.AttachEntities(e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.DetachEntities(e.OldItems);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Old items are detached before new ones are attached, so the replaced object
                    // loses its handlers first.
                    this.DetachEntities(e.OldItems);
                    this.AttachEntities(e.NewItems);
                    break;
            }
        }

        [NotNull]
        void IntersectingObject_Changed([NotNull] object sender, [NotNull] System.EventArgs e)
        {
            var isi = (IntersectingObject)sender;
            // Keeps each object in the queue once, even if it raises Changed several times before
            // a pass.
            if (!this.active.Contains(isi))
            {
                this.active.Add(isi);
            }
        }

        [NotNull]
        void IntersectingObject_ImplementedChanged([NotNull] object sender, [NotNull] System.EventArgs e)
        {
            var isi = (IntersectingObject)sender;
            this.HandleImplementedChanged(isi);
        }

        [NotNull]
        void AttachEntities([NotNull] IEnumerable<GameObject> entities)
        {
            foreach (GameObject entity in entities)
            {
                // This instance is stored in the lists and subscribed, and detaching must find
                // this same instance.
                var isi = (IntersectingObject)entity;
                this.HandleImplementedChanged(isi);
                isi.Changed += this.IntersectingObject_Changed;
                isi.IsImplementedChanged += this.IntersectingObject_ImplementedChanged;
            }
        }

        [NotNull]
        void DetachEntities([NotNull] IEnumerable<GameObject> entities)
        {
            foreach (GameObject entity in entities)
            {
                // The wrapper made on attach is looked up, as a cast would make a new one.
                var isi = this.implemented.Find(i => i == entity) ?? this.unimplemented.Find(i => i == entity);
                this.RemoveFromImplementationLists(isi);
                isi.Changed -= this.IntersectingObject_Changed;
                isi.IsImplementedChanged -= this.IntersectingObject_ImplementedChanged;
            }
        }

        [NotNull]
        void RemoveFromImplementationLists([NotNull] IntersectingObject isi)
        {
            // This relies on the object sitting in the list that matches its flag, which
            // HandleImplementedChanged keeps true.
            if (isi.IsImplemented)
            {
                this.implemented.Remove(isi);
            }
            else
            {
                this.unimplemented.Remove(isi);
            }
        }

        [NotNull]
        void UpdateCommand_Executed([NotNull] object sender, [NotNull] ExecutedEventArgs<GameTime> e)
        {
            // Two changed objects that overlap are found from both sides, so the command pair runs
            // twice, four commands in all.
            // Cleared before the loop; a Changed raised by a command during the loop is kept for
            // the next pass.
            IntersectingObject[] pass = this.active.ToArray();
            this.active.Clear();
            foreach (IntersectingObject activeObject in pass)
            {
                // Queued objects are compared only with implemented ones. For example, if objects
                // A and B are both unimplemented and overlap, no command runs unless one of them
                // is implemented.
                foreach (IntersectingObject isi in this.implemented)
                {
                    // Stops an object from being tested against its own volume.
                    if (isi != activeObject)
                    {
                        if (isi.BoundingVolume.Intersects(activeObject.BoundingVolume))
                        {
                            // The first argument is the object that handles the hit, cast to
                            // GameEntity. The second call swaps the roles so that each side gets
                            // notified.
                            GameCommands.HandleIntersectionCommand.Execute((GameEntity)(GameObject)isi, (GameObject)activeObject);
                            GameCommands.HandleIntersectionCommand.Execute((GameEntity)(GameObject)activeObject, (GameObject)isi);
                        }
                    }
                }
            }
        }
    }
}
