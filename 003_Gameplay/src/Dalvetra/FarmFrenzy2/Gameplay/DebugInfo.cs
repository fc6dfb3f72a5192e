/*
 * Rebuilds the text of two sprites on each Update call, from the FpsCounter and UpsCounter in
 * ApplicationCounters. Each sprite shows a prefix taken from the string table, the counter's
 * current rate, a semicolon and its average update time rounded to two decimal places.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay
{
    using System;
    using CYVEREX.Framework;
    using CYVEREX.Framework.Render;
    using CYVEREX.Framework.Templates;

    public sealed class DebugInfo : GameObjectModel
    {
        private TextSprite fpsSprite;
        private TextSprite upsSprite;

        public TextSprite FpsSprite
        {
            get
            {
                return this.fpsSprite;
            }

            set
            {
                this.fpsSprite = value;
            }
        }

        public TextSprite UpsSprite
        {
            get
            {
                return this.upsSprite;
            }

            set
            {
                this.upsSprite = value;
            }
        }
        
        /// <summary>
        /// Both sprites must be assigned before the first call, or the Text access throws. Each
        /// text buffer is cleared and refilled in place, so stale characters from the previous
        /// frame never remain.
        /// </summary>
        public void Update()
        {
            var fpsCounter = ApplicationCounters.FpsCounter;
            this.FpsSprite.Text.Clear();
            this.FpsSprite.Text.Append(StringTable.GetString(-144773843));
            this.FpsSprite.Text.Append(fpsCounter.CurrentRate);
            this.FpsSprite.Text.Append(';');
            // Rounding to two decimals keeps the label short, for example 16.6667 becomes 16.67.
            this.FpsSprite.Text.Append(Math.Round(fpsCounter.AverageUpdateTime, 2));
            
            var upsCounter = ApplicationCounters.UpsCounter;
            this.UpsSprite.Text.Clear();
            this.UpsSprite.Text.Append(StringTable.GetString(-144773831));
            this.UpsSprite.Text.Append(upsCounter.CurrentRate);
            this.UpsSprite.Text.Append(';');
            this.UpsSprite.Text.Append(Math.Round(upsCounter.AverageUpdateTime, 2));
        }
    }
}
