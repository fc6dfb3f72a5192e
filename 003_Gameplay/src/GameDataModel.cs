using System;
using Dalvetra.FarmFrenzy2.Gameplay;
using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Templates;

/// <summary>
/// Model of the game data.
/// </summary>
internal sealed class GameDataModel : GameObjectModel
{
    /// <summary>
    /// Built once from the same data manager passed to the constructor and never replaced.
    /// </summary>
    private readonly AudioOptionsModel dataModel;

    private IGameDataManager dataManager;

    public GameDataModel([NotNull] IGameDataManager newGameDataManager, [NotNull] IInstanceResolver serviceLocator)
    {
        this.dataModel = new AudioOptionsModel(newGameDataManager, serviceLocator);
        this.SetGameDataManager(newGameDataManager);
    }

    /// <summary>
    /// Private events are reached only through the Add and Remove methods below, so outside code
    /// cannot raise or clear them.
    /// </summary>
    private event EventHandler Updated;

    private event EventHandler Finished;

    /// <summary>
    /// Subscribes a handler to data updates.
    /// </summary>
    /// <param name="handler">Handler to add.</param>
    public void AddUpdatedHandler(EventHandler handler)
    {
        this.Updated += handler;
    }

    /// <summary>
    /// Unsubscribes a handler from data updates.
    /// </summary>
    /// <param name="handler">Handler to remove.</param>
    public void RemoveUpdatedHandler(EventHandler handler)
    {
        this.Updated -= handler;
    }

    /// <summary>
    /// Subscribes a handler to the end of the game.
    /// </summary>
    /// <param name="handler">Handler to add.</param>
    public void AddFinishedHandler(EventHandler handler)
    {
        this.Finished += handler;
    }

    /// <summary>
    /// Unsubscribes a handler from the end of the game.
    /// </summary>
    /// <param name="handler">Handler to remove.</param>
    public void RemoveFinishedHandler(EventHandler handler)
    {
        this.Finished -= handler;
    }

    /// <summary>
    /// Gets managing data manager.
    /// </summary>
    /// <returns>Game data manager.</returns>
    public IGameDataManager GetGameDataManager()
    {
        return this.dataManager;
    }

    private void SetGameDataManager(IGameDataManager value)
    {
        this.dataManager = value;
    }

    /// <summary>
    /// Gets the data model.
    /// </summary>
    /// <returns>Data model.</returns>
    public AudioOptionsModel GetDataModel()
    {
        return this.dataModel;
    }

    /// <summary>
    /// Notifies that the data was updated.
    /// </summary>
    public void RaiseUpdated()
    {
        // The null check skips raising when there are no subscribers; invoking a null delegate
        // would throw.
        if (this.Updated != null)
        {
            this.Updated(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Notifies that the game has finished.
    /// </summary>
    public void RaiseFinished()
    {
        // Raises only when at least one handler is subscribed.
        if (this.Finished != null)
        {
            this.Finished.Invoke(this, EventArgs.Empty);
        }
    }
}
