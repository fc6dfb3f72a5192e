/*
 * Loads background music tracks through the content service and plays them on the XNA MediaPlayer.
 * LoadSong must run for a track before PlaySong, which reads the song from a per-instance cache.
 * The static Volume, Pause, Resume and Stop members act on the global MediaPlayer, whichever
 * instance loaded the song. The playback calls first check MediaPlayer.GameHasControl and swallow
 * any exception the player throws, so such failures never reach the caller.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using CSLib.Net.Annotations;

    using NotNullAttribute = CSLib.Net.Annotations.NotNullAttribute;

    using Microsoft.Xna.Framework.Media;

    using CYVEREX.Framework.Content;
    using CYVEREX.Framework.DependencyInjection;

    using Math = System.Math;

    public sealed class BackgroundMusicPlayer
    {
        /// <summary>
        /// A track is added once and never removed, so loaded songs stay cached for the life of the
        /// instance.
        /// </summary>
        private readonly Dictionary<BackgroundMusicTrackId, Song> tracks = new Dictionary<BackgroundMusicTrackId, Song>(); 

        private readonly IContentService contentService;

        public BackgroundMusicPlayer([NotNull] IInstanceResolver instanceResolver)
        {
            this.contentService = instanceResolver.Resolve<IContentService>();
        }

        public static float Volume
        {
            get
            {
                return MediaPlayer.Volume;
            }

            set
            {
                // Clamps to the range 0 to 1 first, so 1.4 is stored as 1.0 and -0.2 as 0.0.
                MediaPlayer.Volume = Math.Max(Math.Min(value, 1.0f), 0.0f);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Can't do anything here.")]
        public static void Pause()
        {
            // When the game does not have control of the media player, the call leaves the player
            // alone.
            if (!MediaPlayer.GameHasControl)
            {
                return;
            }

            try
            {
                MediaPlayer.Pause();
            }
            catch
            {
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Can't do anything here.")]
        public static void Resume()
        {
            if (!MediaPlayer.GameHasControl)
            {
                return;

            }

            try
            {
                MediaPlayer.Resume();
            }
            catch
            {
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Can't do anything here.")]
        public static void Stop()
        {
            if (!MediaPlayer.GameHasControl)
            {
                return;
            }

            try
            {
                MediaPlayer.Stop();
            }
            catch
            {
            }
        }

        internal void LoadSong(BackgroundMusicTrackId musicTrackId)
        {
            // Later calls for a cached track do nothing, so loading before every play is cheap.
            if (this.tracks.ContainsKey(musicTrackId))
            {
                return;
            }

            string fileName;
            switch (musicTrackId)
            {
                case BackgroundMusicTrackId.MainMenu:
                    fileName = "Sound/DL_Background_Music";
                    break;

                case BackgroundMusicTrackId.Game:
                    fileName = "Sound/DL_Game_Music_Loop";
                    break;

                case BackgroundMusicTrackId.LevelComplete:
                    fileName = "Sound/DL_Level_Win_Music";
                    break;

                case BackgroundMusicTrackId.Award:
                    fileName = "Sound/DL_Award_Music";
                    break;

                // An enum value with no mapped asset throws before anything is loaded or cached.
                default:
                    throw new ArgumentOutOfRangeException("musicTrackId");
            }

            var music = this.contentService.Load<Song>(fileName);
            this.tracks.Add(musicTrackId, music);
        }

        internal void PlaySong(BackgroundMusicTrackId musicTrackId, bool isRepeating)
        {
            // Throws KeyNotFoundException if LoadSong was not called for this track, even when the
            // game lacks player control.
            Song track = this.tracks[musicTrackId];

            if (!MediaPlayer.GameHasControl)
            {
                return;
            }

            // A track that is already active is not restarted, so calling again with the same
            // track also leaves its repeat setting as it was.
            if (MediaPlayer.Queue != null && MediaPlayer.Queue.ActiveSong == track)
            {
                return;
            }

            try
            {
                MediaPlayer.Stop();
                MediaPlayer.Play(track);
                MediaPlayer.IsRepeating = isRepeating;
            }
            catch
            {
            }
        }
    }
}
