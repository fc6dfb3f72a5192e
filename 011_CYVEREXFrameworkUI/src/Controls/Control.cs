/*
 * Lays out a tree of controls on each update. Each control keeps its layout values in
 * dependency-property holders, and a change to most of them sets InvalidateParameters. That raises
 * a private event which the parent handles by invalidating itself, so a change climbs toward the
 * root. On the update command's preview a control refreshes ActualVisibility, ActualPosition and
 * ActualSize; only when invalidated does it clear the flag and place each child Control inside its
 * own padded area, passing down visibility, layer id and layer depth. The parent link and event
 * subscriptions follow the Children collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.UI.Managers;

namespace CYVEREX.Framework.UI.Controls
{
	/// <summary>
	///   Serves as the base class for all controls. <see cref="Control" />
	///   class enables properties that define layout such as size,
	///   position, margin, padding and alignment.
	/// </summary>
	public class Control : TemplatedGameObject
	{
		/// <summary>
		///   The identifier of the <see cref="ActualPosition" /> property.
		/// </summary>
		public static readonly DependencyProperty<Vector2> ActualPositionProperty =
			DependencyProperty.Register<Vector2>(nameof(ActualPosition), typeof(Control), () => Measurement.NaNVector);

		/// <summary>
		///   The identifier of the <see cref="ActualSize" /> property.
		/// </summary>
		public static readonly DependencyProperty<Vector2> ActualSizeProperty =
			DependencyProperty.Register<Vector2>(nameof(ActualSize), typeof(Control), () => Measurement.NaNVector);

		/// <summary>
		///   The identifier of the <see cref="ActualVisibility" /> property.
		/// </summary>
		[UsedImplicitly]
		public static readonly DependencyProperty<bool> ActualVisibilityProperty =
			DependencyProperty.Register<bool>(nameof(ActualVisibility), typeof(Control), () => true);

		/// <summary>
		///   The identifier of the <see cref="Enabled" /> property.
		/// </summary>
		[UsedImplicitly]
		public static readonly DependencyProperty<bool> EnabledProperty =
			DependencyProperty.Register<bool>(nameof(Enabled), typeof(Control), () => true);

		/// <summary>
		///   The identifier of the <see cref="HorizontalAlignment" />
		///   property.
		/// </summary>
		[UsedImplicitly]
		public static readonly DependencyProperty<Alignment> HorizontalAlignmentProperty =
			DependencyProperty.Register<Alignment>(
				nameof(HorizontalAlignment),
				typeof(Control),
				new PropertyMetadata<Alignment>(() => Alignment.Left, (e, _) => e == _));

		/// <summary>
		///   The identifier of the <see cref="LayerDepth" /> property.
		/// </summary>
		public static readonly DependencyProperty<float> LayerDepthProperty =
			DependencyProperty.Register<float>(nameof(LayerDepth), typeof(Control));

		/// <summary>
		///   The identifier of the <see cref="LayerId" /> property.
		/// </summary>
		public static readonly DependencyProperty<object> LayerIdProperty =
			DependencyProperty.Register<object>(nameof(LayerId), typeof(Control));

		/// <summary>
		///   The identifier of the <see cref="Margin" /> property.
		/// </summary>
		public static readonly DependencyProperty<Thickness> MarginProperty =
			DependencyProperty.Register<Thickness>(
				nameof(Margin),
				typeof(Control),
				new PropertyMetadata<Thickness>(() => Thickness.Zero, (e, _) => e == _));

		/// <summary>
		///   The identifier of the <see cref="Padding" /> property.
		/// </summary>
		public static readonly DependencyProperty<Thickness> PaddingProperty =
			DependencyProperty.Register<Thickness>(
				nameof(Padding),
				typeof(Control),
				new PropertyMetadata<Thickness>(() => Thickness.Zero, (e, _) => e == _));

		/// <summary>
		///   The identifier of the <see cref="Position" /> property.
		/// </summary>
		public static readonly DependencyProperty<Vector2> PositionProperty =
			DependencyProperty.Register<Vector2>(nameof(Position), typeof(Control), () => Measurement.NaNVector);

		/// <summary>
		///   The identifier of the <see cref="Rotation" /> property.
		/// </summary>
		public static readonly DependencyProperty<float> RotationProperty =
			DependencyProperty.Register<float>(nameof(Rotation), typeof(Control));

		/// <summary>
		///   The identifier of the <see cref="Scale" /> property.
		/// </summary>
		public static readonly DependencyProperty<Vector2> ScaleProperty =
			DependencyProperty.Register<Vector2>(nameof(Scale), typeof(Control), () => Vector2.One);

		/// <summary>
		///   The identifier of the <see cref="Size" /> property.
		/// </summary>
		public static readonly DependencyProperty<Vector2> SizeProperty =
			DependencyProperty.Register<Vector2>(nameof(Size), typeof(Control), () => Measurement.NaNVector);

		/// <summary>
		///   The identifier of the <see cref="State" /> property.
		/// </summary>
		public static readonly DependencyProperty<CommonVisualState> StateProperty =
			DependencyProperty.Register<CommonVisualState>(
				nameof(State),
				typeof(Control),
				new PropertyMetadata<CommonVisualState>(() => CommonVisualState.Normal, (e, _) => e == _));

		/// <summary>
		///   The identifier of the <see cref="Tag" /> property.
		/// </summary>
		public static readonly DependencyProperty<object> TagProperty =
			DependencyProperty.Register<object>(nameof(Tag), typeof(Control));

		/// <summary>
		///   The identifier of the <see cref="VerticalAlignment" />
		///   property.
		/// </summary>
		[UsedImplicitly]
		public static readonly DependencyProperty<Alignment> VerticalAlignmentProperty =
			DependencyProperty.Register<Alignment>(
				nameof(VerticalAlignment),
				typeof(Control),
				new PropertyMetadata<Alignment>(() => Alignment.Left, (e, _) => e == _));

		/// <summary>
		///   The identifier of the <see cref="Visibility" /> property.
		/// </summary>
		[UsedImplicitly]
		public static readonly DependencyProperty<bool> VisibilityProperty =
			DependencyProperty.Register<bool>(nameof(Visibility), typeof(Control), () => true);

		/// <summary>
		/// Holders fetched once in InitializeProperties; every public layout property reads and
		/// writes through its holder.
		/// </summary>
		private DependencyPropertyValue<Vector2> actualPositionValue;
		private DependencyPropertyValue<Vector2> actualSizeValue;
		private DependencyPropertyValue<bool> actualVisibilityValue;

		private DependencyPropertyValue<bool> enabledValue;

		/// <summary>
		/// Starts true so the first update pass lays out the children.
		/// </summary>
		private bool invalidateParameters = true;
		private DependencyPropertyValue<Alignment> horizontalAlignmentValue;

		private DependencyPropertyValue<float> layerDepthValue;

		private DependencyPropertyValue<object> layerIdValue;

		private DependencyPropertyValue<Thickness> marginValue;

		private DependencyPropertyValue<Thickness> paddingValue;

		private DependencyPropertyValue<Vector2> positionValue;

		private DependencyPropertyValue<float> rotationValue;

		private DependencyPropertyValue<Vector2> scaleValue;

		private DependencyPropertyValue<Vector2> sizeValue;

		private DependencyPropertyValue<CommonVisualState> stateValue;

		private DependencyPropertyValue<object> tagValue;

		private DependencyPropertyValue<Alignment> verticalAlignmentValue;

		private DependencyPropertyValue<bool> visibilityValue;

		/// <summary>
		/// Set by the parent to the parent's ActualVisibility during the parent's update pass; it
		/// starts true, so a control that no parent Control has processed is actually visible
		/// whenever Visibility is true.
		/// </summary>
		private bool invalidateParametersOperator = true;

		private ImageSprite skinSprite;

		/// <summary>
		/// Maintained by AttachControls and DetachControls.
		/// </summary>
		private Control controlParent;

		/// <summary>
		/// Layout results written by ControlControlParentChanged; whenever Measurement.IsInvalid
		/// rejects them, the update pass falls back to the fixed Position and Size.
		/// </summary>
		private Vector2 innerPosition = Measurement.NaNVector;
		private Vector2 outerSize = Measurement.NaNVector;

		/// <summary>
		///   Initializes a new instance of the <see cref="Control" /> class.
		/// </summary>
		public Control()
		{
			// Holders and their callbacks must exist before the update handler below can read
			// them.
			InitializeProperties();

			// Only preview handlers are registered for the render and update commands; the
			// executed handler is null.
			this.SetCommandHandlers<GameTime>(
				RenderCommands.RenderCommand, PreviewRenderCommand, null);

			this.SetCommandHandlers<GameTime>(
				GameCommands.UpdateCommand, PreviewUpdateCommand, null);
		}

		/// <summary>
		/// Raised each time InvalidateParameters is set to true; a parent subscribes in
		/// AttachControls, which is how invalidation reaches the root.
		/// </summary>
		private event EventHandler InvalidateParametersChanged;

		/// <summary>
		/// Rewritten by every update pass from the layout result or the fixed Position, so a value
		/// set here from outside lasts only until the next pass.
		/// </summary>
		public Vector2 ActualPosition
		{
			get => actualPositionValue.Value;

			set => actualPositionValue.Value = value;
		}

		public Vector2 ActualSize
		{
			get => actualSizeValue.Value;

			set => actualSizeValue.Value = value;
		}

		public bool ActualVisibility
		{
			get => actualVisibilityValue.Value;

			set => actualVisibilityValue.Value = value;
		}

		/// <summary>
		/// When true, every update pass re-invalidates the control, so its children are laid out on
		/// each pass instead of only after a change.
		/// </summary>
		public bool AlwaysUpdate { get; set; }

		public bool Enabled
		{
			get => enabledValue.Value;

			set => enabledValue.Value = value;
		}

		public Alignment HorizontalAlignment
		{
			get => horizontalAlignmentValue.Value;

			set => horizontalAlignmentValue.Value = value;
		}

		public bool InvalidateParameters
		{
			get => invalidateParameters;
			// Setting true raises the event even if the flag was already true; setting false
			// raises nothing.
			set
			{
				invalidateParameters = value;

				// if a parameter has changed
				if (invalidateParameters)
					// notifies control that parameter has been changed
					InvalidateParametersChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Left unset, the parent's layout pass sets it to the parent's depth plus 0.01.
		/// </summary>
		public float LayerDepth
		{
			get => layerDepthValue.Value;

			set => layerDepthValue.Value = value;
		}

		[CanBeNull]
		public object LayerId
		{
			get => layerIdValue.Value;

			set => layerIdValue.Value = value;
		}

		public Thickness Margin
		{
			get => marginValue.Value;

			set => marginValue.Value = value;
		}

		public string Name { [UsedImplicitly] get; set; }

		public Thickness Padding
		{
			get => paddingValue.Value;

			set => paddingValue.Value = value;
		}

		/// <summary>
		/// Left unset, the parent computes the position during layout; once set, the parent uses it
		/// unchanged.
		/// </summary>
		public Vector2 Position
		{
			get => positionValue.Value;

			set => positionValue.Value = value;
		}

		public float Rotation
		{
			get => rotationValue.Value;

			set => rotationValue.Value = value;
		}

		public Vector2 Scale
		{
			get => scaleValue.Value;

			set => scaleValue.Value = value;
		}

		/// <summary>
		/// When Position is unset, a NaN component is filled from the parent's content area during
		/// layout.
		/// </summary>
		public Vector2 Size
		{
			get => sizeValue.Value;

			set => sizeValue.Value = value;
		}

		/// <summary>
		/// Stored only; nothing in this class reads it or invalidates on a change.
		/// </summary>
		public ImageSprite SkinSprite
		{
			get => skinSprite;
			set => skinSprite = value;
		}

		[CanBeNull]
		public CommonVisualState State
		{
			get => stateValue.Value;

			set => stateValue.Value = value;
		}

		[CanBeNull]
		public object Tag
		{
			get => tagValue.Value;

			set => tagValue.Value = value;
		}

		public Alignment VerticalAlignment
		{
			get => verticalAlignmentValue.Value;

			set => verticalAlignmentValue.Value = value;
		}

		public bool Visibility
		{
			get => visibilityValue.Value;

			set => visibilityValue.Value = value;
		}

		/// <summary>
		///   Gets or sets <see cref="Visibility" /> under the name the game's dialogs and buttons use; a dialog
		///   shows and closes itself through it.
		/// </summary>
		public virtual bool Visible
		{
			get => Visibility;

			set => Visibility = value;
		}

		/// <summary>
		/// Not read by the layout pass, which receives the parent directly as this.
		/// </summary>
		protected internal Control ControlParent
		{
			get => controlParent;
			set => controlParent = value;
		}

		/// <summary>
		///   Gets the value holder of the <see cref="Enabled" /> property.
		/// </summary>
		protected DependencyPropertyValue<bool> EnabledValue => enabledValue;

		/// <summary>
		/// Hook run on every update after the actual values are refreshed and before the
		/// invalidation check, so it runs even on passes that then stop routing.
		/// </summary>
		protected virtual void UpdateCommandPreviewCore(
			[NotNull] object sender, [NotNull] PreviewExecutedEventArgs<GameTime> e)
		{
		}

		/// <summary>
		///   Called when the <see cref="State" /> property changes.
		/// </summary>
		protected virtual void OnStateChanged(
			CommonVisualState oldValue, CommonVisualState newValue) =>
			InvalidateParameters = true;

		/// <summary>
		///   Called when game object is disposing.
		/// </summary>
		protected override void OnDisposed(bool disposing)
		{
			// Base disposal runs first; subscribers are dropped only on the disposing path, not
			// when called with false.
			base.OnDisposed(disposing);

			if (disposing != true)
				return;

			// Clearing the event drops the parent's handler, so this control no longer holds a
			// reference to the parent through it.
			InvalidateParametersChanged = null;
		}

		/// <summary>
		/// Computes the child's layout slot inside parent and stores it in innerPosition and
		/// outerSize, never in Position or Size. A child whose Position is set keeps it, and its
		/// outerSize is its Size multiplied and then divided by its Scale.
		/// </summary>
		[NotNull]
		private static void ControlControlParentChanged([NotNull] Control parent, [NotNull] Control control)
		{
			var position = control.Position;
			var scale = control.Scale;
			// Size is scaled so it compares with the parent's scaled content area; it is unscaled
			// again at the end.
			var size = control.Size * scale;

			if (control.positionValue.IsUnset)
			{
				var controlMargin = Measurement.Fix(control.Margin);
				var parentPadding = Measurement.Fix(parent.Padding);
				var controlParentScale = parent.Scale;
				var controlParentPosition = parent.ActualPosition;
				var controlParentSize = parent.ActualSize * controlParentScale;

				// The content area starts after the parent's padding and the child's margin on the
				// left and top edges.
				var x = controlParentPosition.X + parentPadding.Left + controlMargin.Left;
				var y = controlParentPosition.Y + parentPadding.Top + controlMargin.Top;

				// Width and height lose both sides' padding and margin; nothing here clamps them
				// at zero.
				var width = controlParentSize.X -
							parentPadding.Left -
							parentPadding.Right -
							controlMargin.Left -
							controlMargin.Right;

				var height = controlParentSize.Y -
							 parentPadding.Top -
							 parentPadding.Bottom -
							 controlMargin.Top -
							 controlMargin.Bottom;

				// Alignment is read from the parent, not the child, so all children of one parent
				// share it.
				var horizontalAlignment = parent.HorizontalAlignment;
				var hAlign = Measurement.CalculateAlign(horizontalAlignment);

				// A NaN width means the child has no own width, so it fills the area; Stretch
				// fills it regardless.
				if (float.IsNaN(size.X) || horizontalAlignment == Alignment.Stretch)
					size.X = width;

				var verticalAlignment = parent.VerticalAlignment;
				var vAlign = Measurement.CalculateAlign(verticalAlignment);

				if (float.IsNaN(size.Y) || verticalAlignment == Alignment.Stretch)
					size.Y = height;

				// The leftover space is shifted by the alignment factor. Example: parent at
				// (10,20), ActualSize 200x100, scale 1, padding 5, margin 2, child width 50: x =
				// 17, width = 186, so X = 17 + 136 × hAlign; under Stretch the width becomes 186
				// and X = 17.
				position.X = x + (width - size.X) * hAlign;
				position.Y = y + (height - size.Y) * vAlign;
			}

			control.innerPosition = position;
			// Dividing by the child's Scale stores an unscaled size, matching how a parent's
			// ActualSize is scaled again when it lays out its own children.
			control.outerSize = size / scale;
		}

		/// <summary>
		/// Subscribes this control to each new child's invalidation and makes itself that child's
		/// ControlParent.
		/// </summary>
		private void AttachControls([NotNull] IEnumerable<Control> newControls)
		{
			foreach (var control in newControls)
			{
				control.InvalidateParametersChanged += Control_InvalidateParametersChanged;

				control.ControlParent = this;
			}
		}

		private void DetachControls(
			[NotNull] IEnumerable<Control> oldControls)
		{
			foreach (var control in oldControls)
			{
				control.InvalidateParametersChanged -= Control_InvalidateParametersChanged;

				// Clears the link only if it still points here, so a child already attached to
				// another parent keeps that one.
				if (ReferenceEquals(control.ControlParent, this))
					control.ControlParent = null;
			}
		}

		/// <summary>
		///   Initializes the dependency property values and their callbacks.
		/// </summary>
		private void InitializeProperties()
		{
			// Every holder is fetched before any callback is attached.
			layerDepthValue = GetDependencyPropertyValue(LayerDepthProperty);
			layerIdValue = GetDependencyPropertyValue(LayerIdProperty);
			positionValue = GetDependencyPropertyValue(PositionProperty);
			actualPositionValue = GetDependencyPropertyValue(ActualPositionProperty);
			sizeValue = GetDependencyPropertyValue(SizeProperty);
			actualSizeValue = GetDependencyPropertyValue(ActualSizeProperty);
			paddingValue = GetDependencyPropertyValue(PaddingProperty);
			rotationValue = GetDependencyPropertyValue(RotationProperty);
			scaleValue = GetDependencyPropertyValue(ScaleProperty);
			stateValue = GetDependencyPropertyValue(StateProperty);
			marginValue = GetDependencyPropertyValue(MarginProperty);
			visibilityValue = GetDependencyPropertyValue(VisibilityProperty);
			enabledValue = GetDependencyPropertyValue(EnabledProperty);
			horizontalAlignmentValue = GetDependencyPropertyValue(HorizontalAlignmentProperty);
			verticalAlignmentValue = GetDependencyPropertyValue(VerticalAlignmentProperty);
			tagValue = GetDependencyPropertyValue(TagProperty);
			actualVisibilityValue = GetDependencyPropertyValue(ActualVisibilityProperty);

			// appends the callbacks
			stateValue.AddValueChangedCallback(OnStateChanged);
			// Each callback sets InvalidateParameters; Rotation, Tag and Enabled get none, so
			// changing them does not trigger a layout pass.
			visibilityValue.AddValueChangedCallback(
				Control_VisibilityPropertyValueChanged);
			positionValue.AddValueChangedCallback(Control_PositionPropertyValueChanged);
			sizeValue.AddValueChangedCallback(Control_SizePropertyValueChanged);
			scaleValue.AddValueChangedCallback(Control_ScalePropertyValueChanged);
			actualVisibilityValue.AddValueChangedCallback(
				Control_ActualVisibilityPropertyValueChanged);
			actualPositionValue.AddValueChangedCallback(
				Control_ActualPositionPropertyValueChanged);
			actualSizeValue.AddValueChangedCallback(
				Control_ActualSizePropertyValueChanged);
			layerDepthValue.AddValueChangedCallback(
				Control_LayerDepthPropertyValueChanged);
			layerIdValue.AddValueChangedCallback(
				Control_LayerIdPropertyValueChanged);
			paddingValue.AddValueChangedCallback(
				Control_PaddingPropertyValueChanged);
			marginValue.AddValueChangedCallback(
				Control_MarginPropertyValueChanged);
			horizontalAlignmentValue.AddValueChangedCallback(
				Control_HorizontalAlignmentPropertyValueChanged);
			verticalAlignmentValue.AddValueChangedCallback(
				Control_VerticalAlignmentPropertyValueChanged);

			// A change to the Functionalities collection also invalidates the control.
			Functionalities.CollectionChanged += Functionalities_CollectionChanged;
			// Children present before this point are attached directly; later changes arrive
			// through Children_CollectionChanged.
			AttachControls(Children.OfType<Control>());
			Children.CollectionChanged += Children_CollectionChanged;
		}

		private void Control_VisibilityPropertyValueChanged(
			bool oldValue, bool newValue) =>
			InvalidateParameters = true;

		private void Control_PositionPropertyValueChanged(
			Vector2 oldValue, Vector2 newValue) =>
			InvalidateParameters = true;

		private void Control_SizePropertyValueChanged(
			Vector2 oldValue, Vector2 newValue) =>
			InvalidateParameters = true;

		private void Control_ScalePropertyValueChanged(
			Vector2 oldValue, Vector2 newValue) =>
			InvalidateParameters = true;

		private void Control_ActualVisibilityPropertyValueChanged(
			bool oldValue, bool newValue) =>
			InvalidateParameters = true;

		private void Control_ActualPositionPropertyValueChanged(
			Vector2 oldValue, Vector2 newValue) =>
			InvalidateParameters = true;

		private void Control_ActualSizePropertyValueChanged(
			Vector2 oldValue, Vector2 newValue) =>
			InvalidateParameters = true;

		private void Control_LayerDepthPropertyValueChanged(
			float oldValue, float newValue) =>
			InvalidateParameters = true;

		private void Control_LayerIdPropertyValueChanged(
			object oldValue, object newValue) =>
			InvalidateParameters = true;

		private void Control_PaddingPropertyValueChanged(
			Thickness oldValue, Thickness newValue) =>
			InvalidateParameters = true;

		private void Control_MarginPropertyValueChanged(
			Thickness oldValue, Thickness newValue) =>
			InvalidateParameters = true;

		private void Control_HorizontalAlignmentPropertyValueChanged(
			Alignment oldValue, Alignment newValue) =>
			InvalidateParameters = true;

		private void Control_VerticalAlignmentPropertyValueChanged(
			Alignment oldValue, Alignment newValue) =>
			InvalidateParameters = true;

		private void Functionalities_CollectionChanged(
			object sender, NotifyCollectionChangedEventArgs<Functionality> e) =>
			InvalidateParameters = true;

		private void Children_CollectionChanged(
			object sender, NotifyCollectionChangedEventArgs<GameObject> e)
		{
			// Any collection change invalidates; actions other than Add, Remove and Replace attach
			// or detach nothing.
			InvalidateParameters = true;

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AttachControls(e.NewItems.OfType<Control>());

					break;

				case NotifyCollectionChangedAction.Remove:
					DetachControls(e.OldItems.OfType<Control>());

					break;

				case NotifyCollectionChangedAction.Replace:
					// Old items are detached before new ones are attached, so an item present in
					// both ends up attached.
					DetachControls(e.OldItems.OfType<Control>());
					AttachControls(e.NewItems.OfType<Control>());

					break;
			}
		}

		/// <summary>
		/// Handles a child's invalidation by invalidating this control, which raises this control's
		/// own event in turn.
		/// </summary>
		private void Control_InvalidateParametersChanged(
			object sender, EventArgs e) => InvalidateParameters = true;

		private void PreviewRenderCommand(
			[NotNull] object sender, [NotNull] PreviewExecutedEventArgs<GameTime> e)
		{
			// The render command is not routed further past a control that isn't actually visible.
			if (!ActualVisibility)
				e.ContinueRouting = false;
		}

		[NotNull]
		private void PreviewUpdateCommand(
			[NotNull] object sender, [NotNull] PreviewExecutedEventArgs<GameTime> e)
		{
			// A control is actually visible only when its own Visibility and the value passed down
			// by its parent are both true.
			ActualVisibility = invalidateParametersOperator && Visibility;

			// Layout from the parent wins; Measurement.Fix(Position) is used only when
			// Measurement.IsInvalid rejects innerPosition.
			ActualPosition = Measurement.IsInvalid(innerPosition)
				? Measurement.Fix(Position)
				: innerPosition;

			ActualSize = Measurement.IsInvalid(outerSize)
				? Measurement.Fix(Size)
				: outerSize;

			UpdateCommandPreviewCore(sender, e);

			if (AlwaysUpdate)
				InvalidateParameters = true;

			// Without invalidation the pass stops routing here and the children are not laid out
			// again.
			if (!InvalidateParameters)
			{
				e.ContinueRouting = false;

				return;
			}

			// Cleared before the children are touched, because writing a child's LayerId or
			// LayerDepth below can fire its callback, invalidate it and, through the event, this
			// control again, which schedules another pass.
			InvalidateParameters = false;

			foreach (var gameObject in Children)
			{
				if (!(gameObject is Control control))
					continue;

				// Passed down before the visibility check, so a hidden control still marks every
				// child Control as not visible.
				control.invalidateParametersOperator = ActualVisibility;

				if (!ActualVisibility)
					continue;

				// Children inherit LayerId only while their own is unset.
				if (control.layerIdValue.IsUnset)
					control.LayerId = LayerId;

				// An unset depth becomes 0.01 deeper than this control; with both levels unset, a
				// grandchild ends 0.02 deeper than its grandparent.
				if (control.layerDepthValue.IsUnset)
					control.LayerDepth = LayerDepth + 0.01f;

				// Layout runs only while this control is visible; under a hidden one the children
				// keep their previous innerPosition and outerSize.
				ControlControlParentChanged(this, control);
			}
		}
	}
}
