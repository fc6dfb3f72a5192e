using System;
using System.IO;
using System.Linq;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Render.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Render
{
    /// <summary>
    /// Parallelization is off because every test shares the one game thread and the static host.
    /// </summary>
    [CollectionDefinition("Render", DisableParallelization = true)]
    public class RenderCollection
    {
    }

    [Collection("Render")]
    public class RenderTests
    {
        /// <summary>
        /// Each cell gets its own colour. Red steps by 50 per column (40, 90, 140, 190) and green
        /// by 120 per row (60, 180).
        /// </summary>
        private static Color Cell(int column, int row) => new Color(40 + 50 * column, 60 + 120 * row, 200);

        /// <summary>Pixels of a texture made of 4x4 cells coloured by Cell.</summary>
        private static Color[] Cells(int columns, int rows) =>
            Enumerable.Range(0, columns * rows * 16).Select(i => Cell(i % (columns * 4) / 4, i / (columns * 4) / 4)).ToArray();

        private static SpriteStateData State(string name, string image, Rectangle source, int perRow, int rows, int start, int end) =>
            new SpriteStateData { Name = name, ImageFileName = image, SourceRectangle = source, NumberOfFramesPerRow = perRow, NumberOfRows = rows, StartFrame = start, EndFrame = end };

        [Fact]
        public void SpriteSheetReadFromDataSelectsStatesAndAnimationFrames()
        {
            var written = new SpriteSheetData { DefaultStateName = "idle" };
            // Idle reads the atlas's second row of cells, from y 4, as four frames 4 pixels wide.
            // Only frame 0 is used.
            written.States.Add(State("idle", "atlas", new Rectangle(0, 4, 16, 4), 4, 1, 0, 0));
            SpriteStateData walk = State("walk", "atlas", new Rectangle(0, 0, 16, 4), 4, 1, 1, 3);
            walk.AnimationDuration = 0.3f;
            written.States.Add(walk);
            SpriteStateData fall = State("fall", "atlas", new Rectangle(8, 0, 8, 8), 2, 2, 1, 1);
            fall.FrameLayout = SpriteFrameLayout.Vertical;
            written.States.Add(fall);
            var stream = new MemoryStream();
            // The sheet goes through the serializer both ways, so the test draws what
            // deserialization gives.
            SpriteSheetDataSerializer.Serialize(written, new BinaryWriter(stream));
            stream.Position = 0;
            SpriteSheetData data = SpriteSheetDataSerializer.Deserialize(new BinaryReader(stream));

            RenderHost.Run(host =>
            {
                host.MakeTexture("atlas", 16, Cells(4, 2));
                var sprite = host.Container.Resolve<ImageSprite, SpriteSheet>(host.Container.Resolve<SpriteSheet, SpriteSheetData>(data));
                var scene = new GameObject();
                scene.Functionalities.Add(sprite);
                var viewport = new FullScreenViewport();
                // Index 9 of an 8x8 frame is pixel (1, 1).
                Color Drawn(int milliseconds) => host.DrawFrame(viewport, scene, 8, TimeSpan.FromMilliseconds(milliseconds))[9];

                Assert.Equal("idle", sprite.CurrentStateName);
                Assert.False(sprite.CurrentState.IsAnimated);
                Assert.Equal(Cell(0, 1), Drawn(0));
                // Vertical frames fill columns first: frame 1 of 2 rows is column 0, row 1.
                sprite.CurrentStateName = "fall";
                // Fall's source starts at x 8 and its 2x2 frames are 4 pixels each, so frame 1 is
                // at (8, 4).
                Assert.Equal(Cell(2, 1), Drawn(0));

                sprite.CurrentStateName = "walk";
                // Frames 1 to 3 make three frames. 0.3 s shared among them is 100 ms each.
                Assert.Equal(3, sprite.CurrentState.AnimationFramesCount);
                sprite.PlayAnimation(true);
                // Frame 1 starts at x 4, in Cell(1, 0).
                Assert.Equal(Cell(1, 0), Drawn(0));
                // 100 ms a frame: 250 ms moves two frames, 200 ms more wraps to the second.
                Assert.Equal(Cell(3, 0), Drawn(250));
                Assert.Equal(Cell(2, 0), Drawn(150));
                sprite.PlayAnimation(false);
                // Once stopped, the state keeps showing frame 3, the last.
                Assert.Equal(Cell(3, 0), Drawn(1000));
                Assert.Equal(AnimationState.Stopped, sprite.CurrentState.AnimationState);
                // A state of three frames takes no frame index of 3.
                Assert.Throws<ArgumentOutOfRangeException>(() => sprite.CurrentAnimationFrame = 3);
            });
        }

        [Fact]
        public void FrameDrawsSpritesOfEachLayerInLayerOrder()
        {
            RenderHost.Run(host =>
            {
                var content = host.Container.Resolve<IContentService>();
                var scene = new GameObject();
                void Square(string colour, Color color, object layer, int x)
                {
                    host.MakeTexture(colour, 1, color);
                    var sprite = host.Container.Resolve<ImageSprite, CYVEREX.Framework.Render.Assets.Texture>(content.Load<CYVEREX.Framework.Render.Assets.Texture>(colour));
                    sprite.LayerId = layer;
                    sprite.Scale = new Vector2(4);
                    sprite.Position = new Vector2(x, 0);
                    scene.Functionalities.Add(sprite);
                }

                var viewport = new FullScreenViewport();
                // Layers draw in the order they were added, so back comes before front.
                viewport.SpriteLayers.Add(new SpriteLayer("back", SpriteSortMode.Deferred, BlendState.Opaque));
                viewport.SpriteLayers.Add(new SpriteLayer("front", SpriteSortMode.Deferred, BlendState.AlphaBlend));
                Square("red", Color.Red, "front", 0);
                Square("green", Color.Green, "back", 0);
                Square("blue", Color.Blue, "back", 4);

                Color[] pixels = host.DrawFrame(viewport, scene, 8, TimeSpan.Zero);

                // At (1, 1) the front red covers the back green. At (6, 1) is blue, placed at x 4
                // to 7. The 4x4 squares leave (1, 6) at the clear colour.
                Assert.Equal(Color.Red, pixels[1 * 8 + 1]);
                Assert.Equal(Color.Blue, pixels[1 * 8 + 6]);
                Assert.Equal(Color.Black, pixels[6 * 8 + 1]);
            });
        }

        [Fact]
        public void NineGridSpriteStretchesOnlyItsMiddleCells()
        {
            var data = new SpriteSheetData { DefaultStateName = "panel" };
            SpriteStateData panel = State("panel", "grid", new Rectangle(0, 0, 12, 12), 1, 1, 0, 0);
            // The 12x12 image splits at 4 and 8 into nine 4x4 cells.
            panel.NineGridRectangle = new Rectangle(4, 4, 4, 4);
            data.States.Add(panel);

            RenderHost.Run(host =>
            {
                host.MakeTexture("grid", 12, Cells(3, 3));
                var sprite = host.Container.Resolve<ImageSprite, SpriteSheet>(host.Container.Resolve<SpriteSheet, SpriteSheetData>(data));
                // At position 2 and scale 2, the sprite covers pixels 2 to 25 on both axes.
                sprite.Position = new Vector2(2, 2);
                sprite.Scale = new Vector2(2, 2);
                var scene = new GameObject();
                scene.Functionalities.Add(sprite);

                Color[] pixels = host.DrawFrame(new FullScreenViewport(), scene, 28, TimeSpan.Zero);
                Color At(int x, int y) => pixels[y * 28 + x];

                // 24 pixels wide in all: corners stay 4 wide, the middle takes the other 16.
                Assert.Equal(Color.Black, At(1, 1));
                // Each corner keeps 4 pixels, at 2 to 5 and 22 to 25, and the middle stretches
                // over 6 to 21.
                Assert.Equal(Cell(0, 0), At(3, 3));
                Assert.Equal(Cell(1, 0), At(14, 3));
                Assert.Equal(Cell(2, 0), At(24, 3));
                Assert.Equal(Cell(0, 1), At(3, 14));
                Assert.Equal(Cell(1, 1), At(14, 14));
                Assert.Equal(Cell(2, 2), At(24, 24));
                Assert.Equal(Color.Black, At(26, 26));
            });
        }
    }
}
