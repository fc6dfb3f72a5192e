using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using CYVEREX.Framework;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Render;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Hierarchy;
using RenderTarget = CYVEREX.Framework.Render.RenderTarget;
using Viewport = CYVEREX.Framework.Render.Viewport;

namespace Tests.Render
{
    /// <summary>
    /// One game, joined as the game joins it (content manager, scene manager, render component),
    /// living on its own thread, since the GL context belongs to the thread that made it.
    /// </summary>
    internal sealed class RenderHost
    {
        /// <summary>
        /// One static queue and one thread serve every test. The game and its GL context are made
        /// and used only on that thread.
        /// </summary>
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        /// <summary>
        /// The host is made on the worker thread by the first Run and kept for the whole process.
        /// </summary>
        private static RenderHost host;

        public readonly InstanceContainer Container = new InstanceContainer();
        /// <summary>The assets the content manager serves by name: textures, and whatever else a test puts here.</summary>
        public readonly Dictionary<string, object> Textures = new Dictionary<string, object>();
        public Game Game;
        public RenderComponent Render;
        public ISceneManager Scenes;

        static RenderHost()
        {
            new Thread(() =>
            {
                // The worker waits on the queue for ever. As a background thread, it does not keep
                // the process alive.
                foreach (Action action in Work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true }.Start();
        }

        public GraphicsDevice Device => Render.GraphicsDeviceManager.GraphicsDevice;

        /// <summary>Runs the action on the game's thread and rethrows what it throws.</summary>
        public static void Run(Action<RenderHost> action)
        {
            // The exception is captured on the worker and rethrown on the caller's thread with its
            // original stack trace.
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try
                    {
                        action(host ??= Start());
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    // The event is set after the catch, so the caller is released even when the
                    // action throws.
                    done.Set();
                });
                // Run must not be called from inside an action: the caller would wait on work
                // queued behind its own.
                done.Wait();
            }
            error?.Throw();
        }

        private static RenderHost Start()
        {
            var result = new RenderHost { Game = new Game() };
            // The content manager serves only the Textures dictionary. A name not in it throws
            // KeyNotFoundException.
            result.Container.RegisterType<IContentManager>(resolver => new TextureContent(result.Textures));
            result.Game.Components.Add(new SceneManagerComponent(result.Game, result.Container));
            result.Render = new RenderComponent(result.Game, result.Container);
            result.Game.Components.Add(result.Render);
            result.Scenes = result.Container.Resolve<ISceneManager>();
            // One frame is run so the graphics device exists before Device or MakeTexture is used.
            result.Game.RunOneFrame();
            return result;
        }

        public Texture2D MakeTexture(string name, int width, params Color[] pixels)
        {
            // The height is the pixel count divided by the width. For example, 240*40 pixels at
            // width 240 give 40 rows.
            var texture = new Texture2D(Device, width, pixels.Length / width);
            texture.SetData(pixels);
            // A later texture made under the same name replaces this one in the dictionary.
            Textures[name] = texture;
            return texture;
        }

        /// <summary>Draws one frame into a new off-screen target and returns its pixels.</summary>
        public Color[] DrawFrame(Viewport viewport, GameObject scene, int size, TimeSpan elapsed)
        {
            var target = new TextureTarget(Render.GraphicsDeviceManager, size);
            IRenderService service = Container.Resolve<IRenderService>();
            // Only this frame's target is drawn. Passes left from an earlier frame are cleared.
            service.RenderPassCollection.Clear();
            service.RenderPassCollection.Add(new RenderPass(new[] { target }, new CustomViewportLayout(new[] { viewport })) { Enabled = true });
            viewport.Scene = scene;
            // A scene is added to the scene manager once and stays there for later frames.
            if (!Scenes.Scenes.Contains(scene))
            {
                Scenes.Scenes.Add(scene);
            }

            // Only elapsed matters to the sprites: animations advance by it.
            Render.Draw(new GameTime(TimeSpan.Zero, elapsed));
            var pixels = new Color[size * size];
            target.Texture.GetData(pixels);
            // The target is freed once its pixels are read.
            target.Texture.Dispose();
            return pixels;
        }

        private sealed class TextureTarget : RenderTarget
        {
            public readonly RenderTarget2D Texture;

            public TextureTarget(IGraphicsDeviceService service, int size) : base(service)
            {
                Texture = new RenderTarget2D(service.GraphicsDevice, size, size);
            }

            public override int Height => Texture.Height;

            public override int Width => Texture.Width;

            protected override RenderTargetBinding? Binding => new RenderTargetBinding(Texture);
        }

        private sealed class TextureContent : IContentManager
        {
            private readonly Dictionary<string, object> textures;

            public TextureContent(Dictionary<string, object> textures) => this.textures = textures;

            public string RootDirectory => null;

            public TAsset Load<TAsset>(string assetName) => (TAsset)(object)textures[assetName];

            public void Release(string assetName)
            {
            }

            public void Unload()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
