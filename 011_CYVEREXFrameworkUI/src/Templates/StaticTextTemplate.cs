using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;

using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;

namespace CYVEREX.Framework.UI.Templates
{
    /// <summary>
    /// Template for static text.
    /// </summary>
    public sealed class StaticTextTemplate : ControlTemplate<VerticalStackPanel>
    {
        /// <summary>
        /// Backing store for <see cref="Scale" />.
        /// </summary>
        private Vector2 scale = Vector2.One;

        /// <summary>
        /// Backing store for <see cref="Text" />.
        /// </summary>
        private string text = string.Empty;

        /// <summary>
        /// Backing store for <see cref="Width" />.
        /// </summary>
        private float width = float.NaN;
        private Color color = Color.White;

        /// <summary>
        /// Initializes a new instance of the <see cref="StaticTextTemplate"/> class.
        /// </summary>
        public StaticTextTemplate()
        {
        }

        [UsedImplicitly]
        public Vector2 Scale
        {
            get => this.scale;
            set => this.scale = value;
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get => this.text;
            [UsedImplicitly]
            set => this.text = value;
        }

        /// <summary>
        /// Gets or sets the width of the text.
        /// </summary>
        /// <value>The width.</value>
        public float Width
        {
            get => this.width;
            [UsedImplicitly]
            set => this.width = value;
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        public Color Color
        {
            get => this.color;
            [UsedImplicitly]
            set => this.color = value;
        }

        /// <inheritdoc />
        protected override IEnumerable<IDisposable> BuildGameObject(VerticalStackPanel stackPanel, [NotNull] IInstanceResolver instanceResolver)
        {
            var disposables = new List<IDisposable>();
            // Sums only the heights of the lines that are added; it becomes the panel height.
            var totalHeight = 0f;

            // Splitting on spaces and newlines, then dropping empty pieces, collapses repeated
            // separators, so "a  b\nc" gives the words a, b, c and the original line breaks are
            // lost.
            var segments = this.Text.Split(new[] { ' ', '\n' });
            var words = segments.Where(s => !string.IsNullOrEmpty(s));
            var iter = words.GetEnumerator();
            // Empty or all-separator text adds no lines and leaves the height at zero.
            if (iter.MoveNext())
            {
                var line = iter.Current;
                // A word wider than Width on its own still gets a line of its own, because the
                // first word of a line is never measured against Width before it is placed.
                while (iter.MoveNext())
                {
                    var newLine = string.IsNullOrEmpty(line) ? iter.Current : line + " " + iter.Current;

                    // Create a newline if a word doesn't fit on current line
                    var newSize = this.MeasureString(newLine, this.Skin as FontSkin, instanceResolver);
                    // When Width is NaN this comparison is always false, so all words stay on one
                    // line.
                    if (newSize.X > this.Width)
                    {
                        // The added line gets newSize.Y, the height of the longer candidate, not
                        // of the line itself; the totals assume both have the same height.
                        this.AddLine(stackPanel, line, newSize, instanceResolver, disposables);
                        line = iter.Current;
                        totalHeight += newSize.Y;
                    }
                    else
                    {
                        line = newLine;
                    }
                }

                // Add final label
                if (!string.IsNullOrEmpty(line))
                {
                    var size = this.MeasureString(line, this.Skin as FontSkin, instanceResolver);
                    this.AddLine(stackPanel, line, size, instanceResolver, disposables);
                    totalHeight += size.Y;
                }
            }

            // The panel width is Width, which may be NaN, not the measured text width.
            stackPanel.Size = new Vector2(this.Width, totalHeight);

            return disposables;
        }

        /// <summary>
        /// Measures the string.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="labelSkin">The label skin.</param>
        /// <param name="instanceResolver">The instance resolver.</param>
        /// <returns>The <see cref="Vector2"/>.</returns>
        private Vector2 MeasureString(string line, FontSkin? labelSkin, IInstanceResolver instanceResolver)
        {
            var contentService = instanceResolver.Resolve<IContentService>();
            // A skin that is null or not a FontSkin throws here; the font is loaded and disposed
            // again on every measurement.
            var spriteFont = contentService.Load<SpriteFont>(labelSkin!.Path);
            var result = spriteFont.MeasureString(line);
            spriteFont.Dispose();
            // The measured size is scaled so it matches the label, which gets the same scale in
            // AddLine.
            if (this.scale != Vector2.One)
            {
                result *= this.scale;
            }

            return result;
        }

        /// <summary>
        /// Adds the line.
        /// </summary>
        /// <param name="stackPanel">The stack panel.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Members are disposed later.")]
        private void AddLine(VerticalStackPanel stackPanel, string line, Vector2 size, IInstanceResolver instance, ICollection<IDisposable> disposables)
        {
            var template = new CanvasTemplate();
            var canvas = template.Build<Canvas>(instance);
            // Each line gets its own canvas with the full Width and the line's height, so the
            // labels stack vertically.
            canvas.Size = new Vector2(this.Width, size.Y);
            // Each line canvas follows the panel's horizontal alignment, so every line aligns the
            // same way.
            _ = canvas.SetBinding(
                Control.HorizontalAlignmentProperty,
                stackPanel,
                Control.HorizontalAlignmentProperty);

            stackPanel.Children.Add(canvas);
            disposables.Add(canvas);

            var labelTemplate = new LabelTemplate { Skin = this.Skin, AutoSize = true };
            var label = labelTemplate.Build(instance);

            label.Text.Append(line);
            label.Color = this.Color;

            if (this.scale != Vector2.One)
            {
                label.Scale = this.scale;
            }

            canvas.Children.Add(label);
            disposables.Add(label);
        }
    }
}
