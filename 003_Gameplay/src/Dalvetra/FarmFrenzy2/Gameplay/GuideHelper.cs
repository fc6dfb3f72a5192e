/*
 * Routes Guide requests (message boxes and the marketplace) through one locked queue so that only
 * one Guide overlay is started at a time. The ShowMessageBox overloads and ShowMarketplace enqueue
 * requests under the lock. Each call to Update does nothing while the Guide is visible; otherwise
 * it dequeues one request and shows it. A message box finishes in an asynchronous callback that
 * reports the chosen button and clears the current request. A marketplace request is cleared once
 * the Guide has closed and nothing else is queued.
 */
using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Dalvetra.FarmFrenzy2.Gameplay.Content;

namespace Dalvetra.FarmFrenzy2.Gameplay
{
	public partial class GuideHelper : IGuideHelper
	{
		/// <summary>
		/// Request currently being shown, or null when none; cleared by OnMessageBoxCallback or by
		/// Update.
		/// </summary>
		private object _guideCommand;
		private bool isVisible;
		/// <summary>
		/// Holds MessageBoxRequest and ShowMarketplaceCommand objects in arrival order; every
		/// access goes through commandQueueLock.
		/// </summary>
		private readonly Queue<object> commandsQueue = new Queue<object>();
		private readonly object commandQueueLock = new object();

		public bool IsVisible
		{
			get { return isVisible; }
		}

		private void SetIsVisible(bool value)
		{
			isVisible = value;
		}

		public void ShowMarketplace()
		{
			var command = new ShowMarketplaceCommand();
			lock(commandQueueLock)
			{
				commandsQueue.Enqueue(command);
			}
		}

		public void ShowMessageBox(string title, string text, IEnumerable<string> buttons)
		{
			ShowMessageBox(title, text, buttons, null);
		}

		public void ShowMessageBox(string title, string text, IEnumerable<string> buttons, ShowMessageBoxCallback callback)
		{
			ShowMessageBox(title, text, buttons, callback, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.None);
		}

		public void ShowMessageBox(
			string title,
			string text,
			IEnumerable<string> buttons,
			ShowMessageBoxCallback callback,
			Microsoft.Xna.Framework.GamerServices.MessageBoxIcon messageBoxIcon)
		{
			ShowMessageBox(title, text, buttons, callback, messageBoxIcon, 0);
		}

		public void ShowMessageBox(
			string title,
			string text,
			IEnumerable<string> buttons,
			ShowMessageBoxCallback callback,
			Microsoft.Xna.Framework.GamerServices.MessageBoxIcon messageBoxIcon,
			int focusButton)
		{
			ShowMessageBox(title, text, buttons, callback, messageBoxIcon, focusButton, null);
		}

		public void ShowMessageBox(
			[NotNull] string title,
			[NotNull] string text,
			[NotNull] IEnumerable<string> buttons,
			[CanBeNull] ShowMessageBoxCallback callback,
			Microsoft.Xna.Framework.GamerServices.MessageBoxIcon messageBoxIcon,
			int focusButton,
			[CanBeNull] object state)
		{
			var showMessageBoxCommand = new MessageBoxRequest
			{
				State = state,
				Callback = callback,
				Title = title,
				Text = text,
				Buttons = buttons,
				MessageBoxIcon = messageBoxIcon,
				FocusButton = focusButton
			};
			lock(commandQueueLock)
			{
				commandsQueue.Enqueue(showMessageBoxCommand);
			}
		}

		public void Update()
		{
			// Pending requests wait while any Guide overlay is up, so a second box is never
			// started over the first.
			if(Guide.IsVisible)
			{
				return;
			}

			lock(commandQueueLock)
			{
				if(commandsQueue.Count == 0)
				{
					// A marketplace request has no completion callback, so its end is detected
					// here, on an Update where the Guide is hidden and the queue is empty.
					if(_guideCommand is ShowMarketplaceCommand)
					{
						SetIsVisible(false);
						_guideCommand = null;
					}
					return;
				}

				// Only one request is taken per Update; the rest wait until the Guide closes
				// again.
				_guideCommand = commandsQueue.Dequeue();

				var messageBoxCommand = _guideCommand as MessageBoxRequest;
				if(messageBoxCommand != null)
				{
					// BeginShowMessageBox returns at once; the result arrives later in
					// OnMessageBoxCallback.
					BeginShowMessageBox(messageBoxCommand);
					return;
				}

				var showMarketplaceCommand = _guideCommand as ShowMarketplaceCommand;
				if(showMarketplaceCommand != null)
				{
					SetIsVisible(true);
					Guide.ShowMarketplace(PlayerIndex.One);
					return;
				}
			}
		}

		public void ShowTitleUpdateMessageBox([CanBeNull] Action callback)
		{
			// The caller's action travels as the state object, so
			// ShowTitleUpdateMessageBoxCallback receives it; button 0 is Yes and is also the
			// focused button.
			ShowMessageBox(GlobalResources.GameUpdateRequiredMessageBoxTitle, GlobalResources.GameUpdateRequiredMessageBoxText,
				new[] {GlobalResources.Yes, GlobalResources.No}, ShowTitleUpdateMessageBoxCallback,
				MessageBoxIcon.Warning, 0, callback);
		}

		private void OnMessageBoxCallback([NotNull] IAsyncResult asyncResult)
		{
			lock(commandQueueLock)
			{
				// AsyncState is the request passed to Guide.BeginShowMessageBox, so its callback
				// and state come back here; the caller's callback runs while the lock is held.
				var showMessageBoxCommand = (MessageBoxRequest)asyncResult.AsyncState;
				int? selectedItem = Guide.EndShowMessageBox(asyncResult);
				if(showMessageBoxCommand.Callback != null)
				{
					showMessageBoxCommand.Callback(selectedItem, showMessageBoxCommand.State);
				}
				SetIsVisible(false);
				_guideCommand = null;
			}
		}

		private void BeginShowMessageBox([NotNull] MessageBoxRequest showMessageBoxCommand)
		{
			// Set before the Guide call so IsVisible is true even before Guide.IsVisible turns
			// true.
			SetIsVisible(true);
			Guide.BeginShowMessageBox(PlayerIndex.One, showMessageBoxCommand.Title, showMessageBoxCommand.Text, showMessageBoxCommand.Buttons, showMessageBoxCommand.FocusButton,
				showMessageBoxCommand.MessageBoxIcon,
				OnMessageBoxCallback, showMessageBoxCommand);
		}

		private void ShowTitleUpdateMessageBoxCallback(int? selectedItem, [CanBeNull] object callback)
		{
			// The caller's action runs whichever button was chosen, including a null selection.
			var action = callback as Action;
			if(action != null)
			{
				action.Invoke();
			}

			// Only "Yes" opens the store; a null selection means the box was closed without
			// choosing a button.
			if(selectedItem == 0)
			{
				// In trial mode the request goes through the queue and opens on a later Update;
				// otherwise a MarketplaceDetailTask for applications is shown directly.
				if(Guide.IsTrialMode)
				{
					ShowMarketplace();
				}
				else
				{
					var marketplaceDetailTask = new MarketplaceDetailTask();
					marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
					marketplaceDetailTask.Show();
				}
			}
		}

		/// <summary>
		/// Captures the arguments of one ShowMessageBox call so they can be queued and later passed
		/// through the Guide as async state.
		/// </summary>
		private sealed class MessageBoxRequest
		{
			public IEnumerable<string> Buttons { get; set; }

			public ShowMessageBoxCallback Callback { get; set; }

			public int FocusButton { get; set; }

			public Microsoft.Xna.Framework.GamerServices.MessageBoxIcon MessageBoxIcon { get; set; }

			public object State { get; set; }

			public string Text { get; set; }

			public string Title { get; set; }
		}
	}
}
