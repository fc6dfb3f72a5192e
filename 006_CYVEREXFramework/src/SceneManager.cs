/*
 * Keeps the game's scenes in an observable collection, marks scenes as in game when they join and
 * out of game when they leave, and runs the same update command on each scene every Update.
 * Marking starts only after Start, which then attaches every scene already in the collection.
 */
using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Hierarchy;

internal sealed class SceneManager : IDisposable, ISceneManager
{
    #region Fields

    private readonly ObservableCollection<GameObject> _scenes = new ObservableCollection<GameObject>();

    private bool _disposed;

    #endregion

    #region .ctor and finalizer

    public SceneManager()
    {
        // Each new manager adds the update command to the command registry and subscribes to its
        // own collection before any scene can be added.
        CommandManager.RegisteredCommands.Add(GameCommands.UpdateCommand);
        _scenes.CollectionChanged += _OnSceneCollectionChanged;
    }

    ~SceneManager()
    {
        _Dispose(disposing: false);
    }

    #endregion

    #region Public properties

    [NotNull]
    public ObservableCollection<GameObject> Scenes
    {
        get { return _scenes; }
    }

    #endregion

    #region Private methods

    private void _Dispose(bool disposing)
    {
        // The finalizer path returns at once, so the collection is disposed only through Dispose.
        if (disposing == false)
            return;

        _scenes.Dispose();
    }

    #endregion

    #region Implementation of IDisposable

    public void Dispose()
    {
        _Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    #endregion

    #region Implementation of ISceneManager

    public void Start()
    {
        // _disposed is set only here and gates attaching and detaching, so scenes added or removed
        // before Start are not marked.
        _disposed = true;
        _AttachScenes(_scenes);
    }

    [NotNull]
    public void Update(GameTime gameTime)
    {
        foreach (var scene in Scenes)
        {
            GameCommands.UpdateCommand.Execute(scene, gameTime);
        }
    }

    [NotNull]
    private void _AttachScenes([NotNull, ItemNotNull] IEnumerable<GameObject> scenes)
    {
        if (!_disposed)
            return;

        foreach (var scene in scenes)
        {
            scene.SetInGame(true);
        }
    }

    [NotNull]
    private void _DetachScenes([NotNull, ItemNotNull] IEnumerable<GameObject> scenes)
    {
        if (!_disposed)
            return;

        foreach (var scene in scenes)
        {
            scene.SetInGame(false);
        }
    }

    [NotNull]
    private void _OnSceneCollectionChanged(object sender, NotifyCollectionChangedEventArgs<GameObject> e)
    {
        // Replace detaches the old scenes before attaching the new ones; other actions change no
        // scene's in-game state.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                _AttachScenes(e.NewItems);
                break;

            case NotifyCollectionChangedAction.Remove:
                _DetachScenes(e.OldItems);
                break;

            case NotifyCollectionChangedAction.Replace:
                _DetachScenes(e.OldItems);
                _AttachScenes(e.NewItems);
                break;
        }
    }

    #endregion
}
