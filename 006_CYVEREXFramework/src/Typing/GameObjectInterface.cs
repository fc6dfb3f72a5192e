/*
 * Views a GameObject as an instance of a GameObjectType and tracks whether the object currently
 * satisfies that type's final condition. The constructor builds and evaluates a condition
 * evaluator for the object, then forwards its ConditionStateChanged as IsImplementedChanged.
 * Children, properties, functionalities, bindings and the Finalizing event are all delegated to
 * the wrapped object. Equality and hashing also go by the wrapped object, so two interfaces over
 * the same object count as equal whatever their type.
 */
#region >> Using directives.

using System;
using System.Threading;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Hierarchy;

#endregion

namespace CYVEREX.Framework.Typing
{
	public class GameObjectInterface
	{
		private readonly ConditionEvaluator conditionEvaluator;
		private readonly GameObject gameObject;
		private readonly GameObjectType gameObjectType;

		private EventHandler isImplementedChanged;


		public GameObjectInterface([NotNull] GameObjectType gameObjectType, [NotNull] GameObject gameEntity)
		{
			this.gameObjectType = gameObjectType;
			gameObject = gameEntity;
			// FinalCondition already includes the base types' conditions, so IsImplemented covers
			// the whole type chain.
			conditionEvaluator = this.gameObjectType.FinalCondition.CreateEvaluator2(gameEntity);
			// Evaluating before subscribing makes IsImplemented valid as soon as construction
			// finishes.
			conditionEvaluator.Evaluate();
			conditionEvaluator.ConditionStateChanged += OnConditionStateChanged;
		}

		public event EventHandler Finalizing
		{
			// Handlers are stored on the wrapped GameObject, not on this wrapper.
			add { this.gameObject.Finalizing += value; }
			remove { this.gameObject.Finalizing -= value; }
		}

		public event EventHandler IsImplementedChanged
		{
			add
			{
				EventHandler handler;
				EventHandler original;
				// The same lock-free compare-and-swap loop as the FunctionalityChanged accessor:
				// read, combine, then swap, retrying if another thread changed the field in
				// between.
				do
				{
					handler = this.isImplementedChanged;
					var changedHandler = (EventHandler)Delegate.Combine(handler, value);
					original = Interlocked.CompareExchange(ref this.isImplementedChanged, changedHandler, handler);
				}
				while (original != handler);
			}
			remove
			{
				EventHandler handler;
				EventHandler original;
				do
				{
					handler = this.isImplementedChanged;
					var changedHandler = (EventHandler)Delegate.Remove(handler, value);
					original = Interlocked.CompareExchange(ref this.isImplementedChanged, changedHandler, handler);
				}
				while (original != handler);
			}
		}

		public ObservableCollection<GameObject> Children
		{
			get { return this.gameObject.Children; }
		}

		public ConditionEvaluator ConditionEvaluator
		{
			get { return this.conditionEvaluator; }
		}

		public System.Collections.Generic.Dictionary<string, DependencyProperty> DependencyProperties
		{
			get { return this.gameObject.DependencyProperties; }
		}

		public ObservableCollection<Functionality> Functionalities
		{
			get { return this.gameObject.Functionalities; }
		}

		public GameObject GameObject
		{
			get { return this.gameObject; }
		}

		public GameObjectType GameObjectType
		{
			get { return this.gameObjectType; }
		}

		public bool IsImplemented
		{
			// This reads the evaluator's last result; it does not re-evaluate.
			get { return this.conditionEvaluator.ConditionIsMet; }
		}

		public static bool operator ==([NotNull] GameObject gameObject, [NotNull] GameObjectInterface gameObjectInterface)
		{
			// The comparison uses whatever == GameObject itself defines.
			return gameObject == gameObjectInterface.GameObject;
		}

		public static bool operator ==([NotNull] GameObjectInterface gameObjectInterface, [NotNull] GameObject gameObject)
		{
			return gameObjectInterface.GameObject == gameObject;
		}

		public static bool operator ==([NotNull] GameObjectInterface gameObjectInterface1, [NotNull] GameObjectInterface gameObjectInterface2)
		{
			// Equals handles a null right operand by returning false, but a null left operand
			// throws NullReferenceException.
			return gameObjectInterface1.Equals(gameObjectInterface2);
		}

		public static implicit operator GameObject([NotNull] GameObjectInterface objectInterface)
		{
			// Converting a null interface throws NullReferenceException, because GetGameObject
			// dereferences it.
			return GetGameObject(objectInterface);
		}

		public static bool operator !=([NotNull] GameObject gameObject, [NotNull] GameObjectInterface gameObjectInterface)
		{
			return gameObject != gameObjectInterface.GameObject;
		}

		public static bool operator !=([NotNull] GameObjectInterface gameObjectInterface, [NotNull] GameObject gameObject)
		{
			return gameObjectInterface.GameObject != gameObject;
		}

		public static bool operator !=([NotNull] GameObjectInterface gameObjectInterface1, [NotNull] GameObjectInterface gameObjectInterface2)
		{
			return !gameObjectInterface1.Equals(gameObjectInterface2);
		}

		public void ClearAllBindings()
		{
			this.gameObject.ClearAllBindings();
		}

		public void ClearBinding<TValue>([NotNull] DependencyProperty<TValue> property)
		{
			this.gameObject.ClearBinding(property);
		}

		public bool Equals([CanBeNull] GameObjectInterface gameObjectInterface)
		{
			if (ReferenceEquals(null, gameObjectInterface))
				return false;
			if (ReferenceEquals(this, gameObjectInterface))
				return true;
			// Two wrappers are equal when they wrap equal GameObjects, even if their
			// GameObjectTypes differ.
			return Equals(gameObjectInterface.gameObject, gameObject);
		}

		public bool Equals([CanBeNull] GameObject gameObject)
		{
			if (ReferenceEquals(null, gameObject))
				return false;
			if (ReferenceEquals(this, gameObject))
				return true;
			return Equals(gameObject, this.gameObject);
		}

		public override bool Equals([CanBeNull] object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// The checks compare exact runtime types, so an object whose type derives from either
			// class falls through to false.
			if (obj.GetType() == typeof(GameObjectInterface))
				return Equals((GameObjectInterface)obj);
			if (obj.GetType() == typeof(GameObject))
				return Equals((GameObject)obj);
			return false;
		}

		public Binding<TValue> GetBinding<TValue>([NotNull] DependencyProperty<TValue> property)
		{
			return this.gameObject.GetBinding(property);
		}

		public DependencyPropertyValue<TValue> GetDependencyPropertyValue<TValue>([NotNull] DependencyProperty<TValue> dependencyProperty)
		{
			return this.gameObject.GetDependencyPropertyValue(dependencyProperty);
		}

		public sealed override int GetHashCode()
		{
			// Hashing the wrapped object keeps the hash consistent with Equals, so equal wrappers
			// hash alike.
			return this.gameObject.GetHashCode();
		}

		public BindingExpression<TValue> SetBinding<TValue>([NotNull] DependencyProperty<TValue> dependencyProperty, [NotNull] Binding<TValue> binding)
		{
			return this.gameObject.SetBinding(dependencyProperty, binding);
		}

		public BindingExpression<TValue> SetBinding<TValue>([NotNull] DependencyProperty<TValue> dependencyProperty, [NotNull] DependencyObject source, [NotNull] DependencyProperty<TValue> sourceProperty)
		{
			return this.gameObject.SetBinding(dependencyProperty, source, sourceProperty);
		}

		public BindingExpression<TValue> SetBinding<TValue>([NotNull] DependencyProperty<TValue> dependencyProperty, [NotNull] DependencyObject source, [NotNull] DependencyProperty<TValue> sourceProperty, BindingMode bindingMode)
		{
			return this.gameObject.SetBinding(dependencyProperty, source, sourceProperty, bindingMode);
		}

		[NotNull]
		private static GameObject GetGameObject(GameObjectInterface objectInterface)
		{
			return objectInterface.GameObject;
		}

		[NotNull]
		private void OnConditionStateChanged(object sender, EventArgs e)
		{
			// Raised for every state change the evaluator reports, with no check on whether
			// IsImplemented actually flipped.
			if (isImplementedChanged != null)
				this.isImplementedChanged(this, EventArgs.Empty);
		}
	}
}
