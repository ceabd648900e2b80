// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Media): a silent media player and the songs in the user's music folder.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    public sealed class Song
    {
        internal Song(string name)
        {
            Name = name;
            // Every song lasts two minutes here; XNA reports the track's real length.
            Duration = TimeSpan.FromMinutes(2);
        }

        public string Name { get; private set; }
        public TimeSpan Duration { get; private set; }
    }

    public sealed class SongCollection : ReadOnlyCollection<Song>
    {
        internal SongCollection(IEnumerable<Song> songs)
            : base(songs.ToList()) { }
    }

    public sealed class Playlist
    {
        internal Playlist(string name, SongCollection songs)
        {
            Name = name;
            Songs = songs;
        }

        public string Name { get; private set; }
        public SongCollection Songs { get; private set; }
    }

    public sealed class PlaylistCollection : ReadOnlyCollection<Playlist>
    {
        internal PlaylistCollection(IEnumerable<Playlist> playlists)
            : base(playlists.ToList()) { }
    }

    public sealed class MediaSource
    {
        internal MediaSource(string name, string folder)
        {
            Name = name;
            Folder = folder;
        }

        public string Name { get; private set; }
        internal string Folder { get; private set; }

        public static IList<MediaSource> GetAvailableMediaSources()
        {
            return new List<MediaSource> { new MediaSource("Music", Environment.GetFolderPath(Environment.SpecialFolder.MyMusic)) };
        }
    }

    public sealed class MediaLibrary
    {
        private static readonly string[] AudioExtensions = { ".mp3", ".wma", ".wav", ".ogg", ".m4a", ".flac" };

        public MediaLibrary(MediaSource mediaSource)
        {
            MediaSource = mediaSource;
            string folder = mediaSource.Folder;
            bool exists = !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
            // Songs are all audio files below the folder, ordered by path, and each subfolder is a
            // playlist; XNA takes both from the platform's media library.
            Songs = exists ? SongsIn(folder) : new SongCollection(new Song[0]);
            Playlists = new PlaylistCollection(exists
                ? Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal)
                    .Select(d => new Playlist(Path.GetFileName(d), SongsIn(d)))
                : new Playlist[0]);
        }

        public MediaSource MediaSource { get; private set; }
        public SongCollection Songs { get; private set; }
        public PlaylistCollection Playlists { get; private set; }

        private static SongCollection SongsIn(string folder)
        {
            return new SongCollection(Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => AudioExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new Song(Path.GetFileNameWithoutExtension(f))));
        }
    }

    public sealed class VisualizationData
    {
        private readonly float[] frequencies = new float[256];

        public VisualizationData()
        {
            Frequencies = new ReadOnlyCollection<float>(frequencies);
        }

        public ReadOnlyCollection<float> Frequencies { get; private set; }

        internal void Silence()
        {
            Array.Clear(frequencies, 0, frequencies.Length);
        }
    }

    public sealed class MediaQueue
    {
        private List<Song> songs = new List<Song>();
        private int activeSongIndex = -1;

        internal MediaQueue() { }

        public int Count { get { return songs.Count; } }
        public Song ActiveSong { get { return activeSongIndex < 0 ? null : songs[activeSongIndex]; } }

        public int ActiveSongIndex
        {
            get { return activeSongIndex; }
            set { Set(songs, value); }
        }

        internal void Set(IEnumerable<Song> queue, int index)
        {
            Song before = ActiveSong;
            songs = queue.ToList();
            activeSongIndex = songs.Count == 0 ? -1 : index;
            if (ActiveSong != before)
            {
                MediaPlayer.OnActiveSongChanged();
            }
        }
    }

    public static class MediaPlayer
    {
        private static float volume = 1f;

        static MediaPlayer()
        {
            Queue = new MediaQueue();
        }

        public static event EventHandler<EventArgs> ActiveSongChanged;

        public static MediaState State { get; private set; }
        public static bool IsRepeating { get; set; }
        public static bool IsVisualizationEnabled { get; set; }
        public static MediaQueue Queue { get; private set; }
        public static bool GameHasControl { get { return true; } }

        public static float Volume
        {
            get { return volume; }
            set { volume = MathHelper.Clamp(value, 0f, 1f); }
        }

        public static void Play(Song song)
        {
            Queue.Set(new[] { song }, 0);
            // Only the queue and state change; no sound plays, unlike XNA.
            State = MediaState.Playing;
        }

        public static void Play(SongCollection songs)
        {
            Queue.Set(songs, 0);
            State = MediaState.Playing;
        }

        public static void Pause()
        {
            if (State == MediaState.Playing)
            {
                State = MediaState.Paused;
            }
        }

        public static void Resume()
        {
            if (State == MediaState.Paused)
            {
                State = MediaState.Playing;
            }
        }

        public static void Stop()
        {
            State = MediaState.Stopped;
        }

        public static void MoveNext()
        {
            if (Queue.Count > 0)
            {
                Queue.ActiveSongIndex = (Queue.ActiveSongIndex + 1) % Queue.Count;
            }
        }

        public static void MovePrevious()
        {
            if (Queue.Count > 0)
            {
                Queue.ActiveSongIndex = (Queue.ActiveSongIndex + Queue.Count - 1) % Queue.Count;
            }
        }

        public static void GetVisualizationData(VisualizationData visualizationData)
        {
            // Always zeros all 256 frequencies here; XNA fills them from the playing song when
            // visualization is enabled.
            visualizationData.Silence();
        }

        internal static void OnActiveSongChanged()
        {
            if (ActiveSongChanged != null)
            {
                ActiveSongChanged(null, EventArgs.Empty);
            }
        }
    }
}
