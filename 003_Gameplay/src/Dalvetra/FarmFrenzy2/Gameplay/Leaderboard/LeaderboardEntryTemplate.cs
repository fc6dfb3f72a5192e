/*
 * Builds one leaderboard row as a canvas on the dialog sprite layer. A full-width clickable strip
 * opens a detail dialog for the entry, and four labels show the gamer name, score, completed
 * levels and total play time. Model must be set before building, because BuildGameObject and
 * ConstructEntry read it and position every element from its Index. Each created element is both
 * attached to the canvas hierarchy and returned as a disposable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.Leaderboard
{
    public sealed class LeaderboardEntryTemplate : GameObjectTemplate<Canvas>
    {
        private LeaderboardEntry _model;

        public LeaderboardEntry Model
        {
            get { return _model; }
            set { _model = value; }
        }

        /// <summary>
        /// TotalDays is fractional, so any positive span takes the day format; for example, 1 hour
        /// 5 minutes gives "0d 1:5m". Hours, minutes and seconds are printed without zero padding.
        /// </summary>
        public static string ConvertTime(TimeSpan totalGameTime)
        {
            if (totalGameTime.TotalDays > 0)
                return totalGameTime.Days.ToString(CultureInfo.InvariantCulture) + "d " + totalGameTime.Hours.ToString(CultureInfo.InvariantCulture) + ":" + totalGameTime.Minutes.ToString(CultureInfo.InvariantCulture) + "m";
            return totalGameTime.Hours.ToString(CultureInfo.InvariantCulture) + ":" + totalGameTime.Minutes.ToString(CultureInfo.InvariantCulture) + "m" + totalGameTime.Seconds.ToString(CultureInfo.InvariantCulture) + "s";
        }

        public static string ConvertLevels(int levelsComplete)
        {
            // Counts above 999 are divided by 999 and printed with at most one decimal plus "K";
            // for example, 1500 / 999 ≈ 1.50 gives "1.5K".
            if (levelsComplete > 999) return (levelsComplete / (float)999).ToString("#.#", CultureInfo.CurrentCulture) + "K";
            return levelsComplete.ToString(CultureInfo.CurrentCulture);
        }

        public static string ConvertName(string gamerName)
        {
            // Names longer than 20 characters keep their first 20 characters followed by "...", so
            // the displayed text is at most 23 characters.
            if (gamerName.Length > 20) return gamerName.Substring(0, 20) + "...";
            return gamerName;
        }

        public static string ConvertScore(long score)
        {
            // Scores of one million or more are shown in millions with at most one decimal; for
            // example, 1,500,000 gives "1.5M".
            if (score > 999999) return (score / (float)1000000).ToString("#.#", CultureInfo.CurrentCulture) + "M";
            return score.ToString(CultureInfo.CurrentCulture);
        }

        protected override IEnumerable<IDisposable> BuildGameObject(Canvas gameObject, IInstanceResolver instanceResolver)
        {
            var disposables = new List<IDisposable>();

            gameObject.LayerDepth = 0.4f;
            gameObject.LayerId = SpriteLayerId.Dialog;

            // The button covers the whole 800-wide, 30-high row at the same y as the labels, so a
            // click anywhere on the row hits it.
            var clickableCanvas = new ButtonTemplate { ClickSound = "click" }.Build<Button>(instanceResolver);
            clickableCanvas.Size = new Vector2(800, 30);
            // Rows start at y = 110 and are 30 apart; for example, Index 2 sits at 110 + 60 = 170.
            clickableCanvas.Position = new Vector2(0, 110 + 30 * Model.Index);
            gameObject.Children.Add(clickableCanvas);
            disposables.Add(clickableCanvas);

            // One dialog is built per row up front and kept as a child, so a click only needs to
            // show it.
            var dialog = new LeaderboardDialogTemplate { Entry = Model }.Build(instanceResolver);
            gameObject.Children.Add(dialog);
            disposables.Add(dialog);

            clickableCanvas.Click += (s, e) =>
                                     {
                                         dialog.ShowModal(null, null);
                                         dialog.DialogResult = true;
                                     };


            ConstructEntry(instanceResolver, disposables, gameObject, Model, Model.Index);

            return disposables;
        }

        /// <summary>
        /// Lays out the four text columns at x = 35, 385, 475 and 640, all on the same row y as the
        /// button. Their MaxSize widths are 350, 90, 160 and 140. The entry's IsCurrentGamerEntry
        /// flag switches every label to the highlight color.
        /// </summary>
        private static void ConstructEntry(IInstanceResolver resolver, List<IDisposable> disposables, TemplatedGameObject gObject, LeaderboardEntry entry, int index)
        {
            var textColor = entry.IsCurrentGamerEntry ? GameColors.HighlightLabelColor : GameColors.LabelOnDialogBackgroundColor;
            int y = 110 + 30 * index;

            var labelName = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("UI_Texts")), Color = textColor }.Build(resolver);
            labelName.Text.Append(ConvertName(entry.GamerName));
            labelName.AutoSize = true;
            labelName.Position = new Vector2(35, y);
            labelName.MaxSize = new Vector2(350, float.NaN);

            var labelScore = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("UI_Texts")), Color = textColor }.Build(resolver);
            labelScore.Text.Append(ConvertScore(entry.Score));
            labelScore.Position = new Vector2(385, y);
            labelScore.AutoSize = true;
            labelScore.MaxSize = new Vector2(90, float.NaN);

            var labelLevel = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("UI_Texts")), Color = textColor }.Build(resolver);
            labelLevel.Text.Append(ConvertLevels(entry.LevelsComplete));
            labelLevel.AutoSize = true;
            labelLevel.MaxSize = new Vector2(160, float.NaN);

            // The level label sits inside a 160-wide canvas with centered horizontal alignment.
            // This centers the level count within its column, while the other labels are placed by
            // their own left position.
            var levelCanvas = new CanvasTemplate().Build<Canvas>(resolver);
            levelCanvas.Position = new Vector2(475, y);
            levelCanvas.Size = new Vector2(160, 30);
            levelCanvas.HorizontalAlignment = Alignment.Center;
            levelCanvas.Children.Add(labelLevel);

            var labelTime = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("UI_Texts")), Color = textColor }.Build(resolver);
            labelTime.Text.Append(ConvertTime(entry.TotalGameTime));
            labelTime.Position = new Vector2(640, y);
            labelTime.AutoSize = true;
            labelTime.MaxSize = new Vector2(140, float.NaN);

            // labelLevel is disposed through this list even though its parent is levelCanvas and
            // not the row canvas.
            disposables.Add(labelName);
            disposables.Add(labelScore);
            disposables.Add(labelLevel);
            disposables.Add(levelCanvas);
            disposables.Add(labelTime);

            gObject.Children.Add(labelName);
            gObject.Children.Add(labelScore);
            gObject.Children.Add(levelCanvas);
            gObject.Children.Add(labelTime);

        }
    }
}
