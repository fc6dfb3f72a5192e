using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.UI.Managers;

namespace CYVEREX.Framework.UI.Controls
{
    /// <summary>
    /// Represents a button control.
    /// </summary>
    public class Button : Control
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Button"/> class.
        /// </summary>
        public Button()
        {
            inputGestures = new Collection<InputGesture>();
            subscribedInputGestures = new List<InputGesture>();

            // The hit border value is read once and cached. HitBorder then reads and writes
            // through this cached property value.
            hitBorder = GetDependencyPropertyValue(HitBorderProperty);

            SetCommandHandlers(UICommands.InputCommand, OnPreviewInput, OnInput);
            EnabledValue.AddValueChangedCallback(OnEnabledChanged);
            // By default a press survives dragging while the pointer stays in the hit area, and
            // repeated presses while Down are ignored.
            AllowDragClick = true;
            AllowDownIfDown = false;
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// Указывает координаты проверки коллизии необработанного ввода относительно границы элемента управления.
        /// </summary>
        public static readonly DependencyProperty<Thickness> HitBorderProperty = DependencyProperty.Register<Thickness>(
            "HitBorder", typeof(Button),
            new PropertyMetadata<Thickness>(() => Thickness.Zero, (e, v) => e == v));

        #endregion

        #region Fields

        /// <summary>
        /// Происходит при щелчке элемента управления.
        /// </summary>
        [CanBeNull]
        private EventHandler click;

        /// <summary>
        /// Указывает координаты проверки коллизии необработанного ввода относительно границы элемента управления.
        /// </summary>
        private readonly DependencyPropertyValue<Thickness> hitBorder;

        /// <summary>
        /// Значение, указывающее, обрабатывает ли команда клика приложения
        /// <see cref="MouseCursorGesture"/>, когда тип события <see cref="Vector2AxisGesture.AxisDelta"/>.
        /// </summary>
        private bool allowDragClick;

        /// <summary>
        /// Значение, указывающее, обрабатывает ли команда клика приложения
        /// <see cref="MouseKeyGesture"/> или <see cref="TouchLocationGesture"/> если оно находится в нажатии состояния.
        /// </summary>
        /// <value>
        /// true, если элемент управления находится в состояии <see cref="CommonVisualState.Down"/> и принимает новый жест
        /// для щелчка, в противном случае, false.
        /// </value>
        private bool allowDownIfDown;

        /// <summary>
        /// Жесты, которые устанавливают состояние любого нажатия элемента
        /// когда они запускаются. Может быть <see cref="MouseKeyGesture"/> или <see cref="TouchLocationGesture"/>.
        /// </summary>
        [NotNull]
        private readonly Collection<InputGesture> inputGestures;

        /// <summary>
        /// Заблокированные элементы управления жеста.
        /// </summary>
        [NotNull]
        private readonly List<InputGesture> subscribedInputGestures;

        #endregion

        #region Events

        /// <summary>
        /// Происходит при щелчке элемента управления.
        /// </summary>
        public event EventHandler Click
        {
            add
            {
                // This is a lock-free add. It retries the combine until no other thread has
                // replaced the delegate between reading it and swapping it in.
                EventHandler current = click;
                EventHandler previous;
                do
                {
                    previous = current;
                    var combined = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref click, combined, previous);
                }
                while (current != previous);
            }

            remove
            {
                // This is the lock-free counterpart of add. Removing a handler that was never
                // added leaves the delegate unchanged, so the loop exits after one pass.
                EventHandler current = click;
                EventHandler previous;
                do
                {
                    previous = current;
                    var removed = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref click, removed, previous);
                }
                while (current != previous);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Получает или задает координаты проверки коллизии необработанного ввода относительно границы элемента управления.
        /// </summary>
        [UsedImplicitly]
        public Thickness HitBorder
        {
            get { return hitBorder.Value; }

            set { hitBorder.Value = value; }
        }

        /// <summary>
        /// Получает жесты, которые устанавливают состояние любого нажатия элемента
        /// когда они запускаются. Может быть <see cref="MouseKeyGesture"/> или <see cref="TouchLocationGesture"/>.
        /// </summary>
        /// <value>
        /// A collection of <see cref="InputGesture"/>.
        /// </value>
        [UsedImplicitly, NotNull]
        public Collection<InputGesture> InputGestures
        {
            get { return inputGestures; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether activation of the <see cref="Click"/> event is
        /// handled by <see cref="MouseCursorGesture"/> when the event type is
        /// <see cref="Vector2AxisGesture.AxisDelta"/>.
        /// </summary>
        /// <value>
        /// <c>true</c> if the element is always activates if dragged and up,
        /// otherwise, allows only if mouse cursor at the control area.
        /// The default value is <c>true</c>.
        /// </value>
        public bool AllowDragClick
        {
            get { return allowDragClick; }

            set { allowDragClick = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether activation of the <see cref="Click"/> event is
        /// handled by <see cref="MouseKeyGesture"/> or <see cref="TouchLocationGesture"/> if the control
        /// is in the <see cref="CommonVisualState.Down"/> state.
        /// </summary>
        /// <value>
        /// <c>true</c> if the <see cref="Click"/> event can be activated if the control is in
        /// the <see cref="CommonVisualState.Down"/> state and accepts a new gesture for the click,
        /// otherwise, <c>false</c>. The default value is <c>false</c>.
        /// </value>
        public bool AllowDownIfDown
        {
            get { return allowDownIfDown; }

            set { allowDownIfDown = value; }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Вызывает происходящее событие клика.
        /// </summary>
        public void DoClick()
        {
            // The null check keeps DoClick from throwing when no handler is attached, which is
            // also the case after dispose clears the delegate.
            if (click != null)
            {
                click(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Вызывает высвобождение занятых элементом ресурсов.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c>, освободить управляемые и неуправляемые ресурсы; <c>false</c> для освобождения только неуправляемых ресурсов.
        /// </param>
        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);
            // Managed state such as gesture subscriptions and handlers is only touched when
            // disposing is true.
            if (!disposing)
            {
                // выход.
                return;
            }

            // Detaching from the gestures here stops them from calling this disposed control after
            // it is gone.
            UnsubscribeInputGestures();

            click = null;
        }

        /// <summary>
        /// Происходит когда <see cref="Control.State"/> изменяет свое значение.
        /// </summary>
        /// <param name="oldValue">
        /// Предыдущее состояние элемента управления.
        /// </param>
        /// <param name="newValue">
        /// Новое состояние элемента управления.
        /// </param>
        protected override void OnStateChanged(CommonVisualState oldValue, CommonVisualState newValue)
        {
            base.OnStateChanged(oldValue, newValue);

            // Every return to Normal, whether from a release, a cancel or a re-enable, drops all
            // tracked gestures. Because of this, subscriptions never outlive a single press.
            if (newValue == CommonVisualState.Normal)
            {
                UnsubscribeInputGestures();
            }
        }

        /// <summary>
        /// Вызывается, когда кнопка нажимается.
        /// </summary>
        /// <param name="cursorPosition">
        /// Этот параметр является позицией курсора мыши или центр касания на экране.
        /// </param>
        protected virtual void InternalActionOnDown(Vector2 cursorPosition)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Происходит когда <see cref="Control.IsEnabled"/> изменяет свое значение.
        /// </summary>
        /// <param name="arg1">
        /// Старое значение.
        /// </param>
        /// <param name="arg2">
        /// Новое значение.
        /// </param>
        private void OnEnabledChanged(bool arg1, bool arg2)
        {
            // Enabling always resets the button to Normal, and disabling puts it in Disabled.
            // Either way an ongoing press is dropped.
            State = arg2 ? CommonVisualState.Normal : CommonVisualState.Disabled;
        }

        /// <summary>
        /// Метод вызывается при создании событий ввода.
        /// </summary>
        /// <param name="sender">
        /// Объект, который создает событие.
        /// </param>
        /// <param name="e">
        /// Данные события.
        /// </param>
        [NotNull]
        private void OnInput(object sender, ExecutedEventArgs<InputGesture> e)
        {
            // Hidden or disabled buttons do not take input, and the event stays unhandled for
            // other controls.
            if (!ActualVisibility || !Enabled)
            {
                return;
            }

            var touchLocationGesture = e.Parameter as TouchLocationGesture;
            if (touchLocationGesture != null)
            {
                // движения касания по экрану.
                if (Measurement.IsInRectangle(touchLocationGesture.CurrentAxisValue, ActualPosition, ActualSize, HitBorder, Scale))
                {
                    // A second press while already Down is ignored unless AllowDownIfDown is set.
                    // This keeps a held press from firing InternalActionOnDown again and from
                    // adding another gesture subscription.
                    if (AllowDownIfDown || State != CommonVisualState.Down)
                    {
                        // was pressed.
                        if (touchLocationGesture.TouchLocationState == TouchLocationState.Pressed
                            || touchLocationGesture.TouchLocationState == TouchLocationState.Moved && AllowDragClick)
                        {
                            State = CommonVisualState.Down;
                            e.Handled = true;
                            InternalActionOnDown(touchLocationGesture.CurrentAxisValue);
                            UpdateInputGestures(touchLocationGesture);
                        }
                    }

                    // Once the button is Down, every touch inside the hit area is consumed,
                    // including moves that did not change the state, so controls further along the
                    // route do not also react.
                    if (State == CommonVisualState.Down)
                    {
                        e.Handled = true;
                    }

                    // touch was released.
                    if (State == CommonVisualState.Down
                        && touchLocationGesture.TouchLocationState == TouchLocationState.Released)
                    {
                        // State goes back to Normal before DoClick runs. This means a Click
                        // handler sees the button as released, and OnStateChanged has already
                        // dropped the gesture subscriptions.
                        State = CommonVisualState.Normal;
                        e.Handled = true;
                        DoClick();
                    }
                }
            }

            var mouseKeyGesture = e.Parameter as MouseKeyGesture;
            if (mouseKeyGesture != null)
            {
                // события мыши.
                if (Measurement.IsInRectangle(mouseKeyGesture.CursorPosition, ActualPosition, ActualSize, HitBorder, Scale))
                {
                    if (AllowDownIfDown || State != CommonVisualState.Down)
                    {
                        // the button is pressed when hovering the mouse over it.
                        if (mouseKeyGesture.GestureType == KeyGestureType.KeyDown)
                        {
                            // A mouse press does not subscribe to any gesture. Cancelling a mouse
                            // drag therefore depends on the cursor gesture picked up further down
                            // in OnInput.
                            State = CommonVisualState.Down;
                            InternalActionOnDown(mouseKeyGesture.CursorPosition);
                            e.Handled = true;
                        }
                    }

                    if (State == CommonVisualState.Down)
                    {
                        e.Handled = true;
                    }

                    // mouse button was released.
                    if (State == CommonVisualState.Down && mouseKeyGesture.GestureType == KeyGestureType.KeyUp)
                    {
                        State = CommonVisualState.Normal;
                        DoClick();
                        e.Handled = true;
                    }
                }
            }

            // события клавиатуры.
            if (inputGestures.Count > 0 && inputGestures.Any(e.Parameter.Equals))
            {
                e.Handled = true;
                DoClick();
                return;
            }

            // движения окна курсора мыши.
            var mouseMoveGesture = e.Parameter as MouseCursorGesture;
            if (mouseMoveGesture != null)
            {
                // if the left mouse button is not pressed on the control, then ignore.
                if (State == CommonVisualState.Down)
                {
                    // if dragging is allowed, the cursor is tracked while it is inside the hit rectangle,
                    // otherwise the button is set to the normal state.
                    if (AllowDragClick)
                    {
                        if (Measurement.IsInRectangle(mouseMoveGesture.CurrentAxisValue, ActualPosition, ActualSize, HitBorder, Scale))
                        {
                            UpdateInputGestures(mouseMoveGesture);
                        }
                    }
                    else
                    {
                        // With drag-click off, any cursor movement during a mouse press cancels
                        // it.
                        State = CommonVisualState.Normal;
                    }
                }
            }
        }

        /// <summary>
        /// Добавляет жест ввода для слежения.
        /// </summary>
        /// <param name="gesture">
        /// Экземпляр ввода жеста для слежения.
        /// </param>
        [NotNull]
        private void UpdateInputGestures([NotNull] InputGesture gesture)
        {
            // The same gesture instance is reported again on every move. This check stops
            // StateChanged from being subscribed more than once, which would run
            // OnGestureStateChanged several times per change.
            if (subscribedInputGestures.Contains(gesture))
            {
                return;
            }

            gesture.StateChanged += OnGestureStateChanged;

            subscribedInputGestures.Add(gesture);
        }

        /// <summary>
        /// Прекращает следить за событиями жеста.
        /// </summary>
        private void UnsubscribeInputGestures()
        {
            // Each handler is detached before the list is cleared. A gesture that was dropped
            // while still attached would keep calling back into this button.
            for (int i = 0; i < subscribedInputGestures.Count; i++)
            {
                subscribedInputGestures[i].StateChanged -= OnGestureStateChanged;
            }

            subscribedInputGestures.Clear();
        }

        /// <summary>
        /// Метод вызывается, когда изменяется состояние жеста.
        /// </summary>
        /// <param name="sender">
        /// Объект, который изменил свое состояние.
        /// </param>
        /// <param name="e">
        /// Параметры события.
        /// </param>
        [NotNull]
        private void OnGestureStateChanged([CanBeNull] object sender, [NotNull] EventArgs e)
        {
            var gesture = sender as TouchLocationGesture;
            if (gesture != null)
            {
                // if the button is pressed and the finger moves.
                if (State == CommonVisualState.Down)
                {
                    // if finger pan allowed.
                    if (AllowDragClick)
                    {
                        // if finger out hit rectangle then control set to normal state.
                        if (!Measurement.IsInRectangle(gesture.CurrentAxisValue, ActualPosition, ActualSize, HitBorder, Scale))
                        {
                            State = CommonVisualState.Normal;
                        }
                    }
                    else
                    {
                        // Without drag-click, a touch press survives small jitter. Only a move
                        // whose squared delta exceeds 200 cancels it, which is a move of more than
                        // about 14.1 units, since 14.1 squared is roughly 199 and 14.2 squared is
                        // roughly 202.
                        if (gesture.TouchLocationState == TouchLocationState.Moved)
                        {
                            if (gesture.AxisDelta.LengthSquared() > 200f)
                            {
                                // if dragging is not allowed, then cancels the click the moment that user drags control.
                                State = CommonVisualState.Normal;
                            }
                        }
                    }
                }
            }

            var cursorGesture = sender as MouseCursorGesture;
            if (cursorGesture != null)
            {
                // if the button is pressed and mouse cursor moves.
                if (State == CommonVisualState.Down)
                {
                    // if dragging is allowed for pressed state.
                    if (AllowDragClick)
                    {
                        // if mouse cursor out hit rectangle then control set to normal state.
                        if (!Measurement.IsInRectangle(cursorGesture.CurrentAxisValue, ActualPosition, ActualSize, HitBorder, Scale))
                        {
                            State = CommonVisualState.Normal;
                        }
                    }
                    else
                    {
                        // if dragging is not allowed, then cancels the click.
                        State = CommonVisualState.Normal;
                    }
                }
            }
        }

        /// <summary>
        /// Метод вызывается, когда жест входа.
        /// </summary>
        /// <param name="sender">
        /// Объект, который создает событие.
        /// </param>
        /// <param name="e">
        /// Данные события.
        /// </param>
        [NotNull]
        private void OnPreviewInput(object sender, [NotNull] PreviewExecutedEventArgs<InputGesture> e)
        {
            if (!ActualVisibility)
            {
                // perhaps this control will not receive an input.
                e.ContinueRouting = false;
            }
        }

        #endregion
    }
}
