/*
 * Controls the shared XNA MediaPlayer from two sources: the game's own Songs list, chosen when
 * UseInGameMusic is true, or the device media libraries that LoadDefaultLibrary reads from
 * MediaSource. Play starts whichever source is selected, but only when the player is stopped, and
 * resumes it when paused. For that reason the library, playlist and source switches call
 * MediaPlayer.Stop before Play. Update runs each frame: it notices when the game loses and regains
 * control of the player and restarts playback, fills the visualization buffer, and counts down the
 * current in-game song so it can advance to the next one. The library and playlist methods read
 * m_mediaLibrary and currentLibrary, which LoadContent fills.
 */
namespace Core.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.Types;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Media;
    

    /// <summary>
    /// Can Be Attached to a GameScreen.  To play different mediaInfo sounds throughout a screen
    /// </summary>
    public class MusicManager : BaseGameObject
    {
        #region Local Variables
        /// <summary>
        /// The in-game track list; callers fill it through the Songs property, and in-game playback
        /// indexes it with current.
        /// </summary>
        private IList<Song> m_Songs;
        /// <summary>
        /// Index of the current song in m_Songs; Next and Previous wrap it, and library or playlist
        /// playback sets it to 0.
        /// </summary>
        private int current;
        private int currentLibraryIndex;
        private VisualizationData m_data;
        /// <summary>
        /// Rebuilt by LoadDefaultLibrary with one MediaLibrary per available MediaSource;
        /// currentLibraryIndex points into it.
        /// </summary>
        private IList<MediaLibrary> m_mediaLibrary;
        private MediaState currentState;
        private TimeSpan timeLeft;
        private MediaState currentLocalState;
        /// <summary>
        /// Set while MediaPlayer.GameHasControl is false; Update uses it to detect the frame when
        /// control returns.
        /// </summary>
        private bool customTrackControl;
        #endregion

        #region Properties
        /// <summary>
        /// Default Library from Media
        /// </summary>
        public IList<MediaLibrary> MusicLibrary
        {
            get
            {
                return this.m_mediaLibrary;
            }
        }

        /// <summary>
        /// Get the currently selected MediaLibrary
        /// </summary>
        MediaLibrary currentLibrary;
        /// <summary>
        /// Stays null until LoadDefaultLibrary finds a library with at least one song.
        /// </summary>
        public MediaLibrary CurrentLibrary
        {
            get
            {
                return this.currentLibrary;
            }
        }

        /// <summary>
        /// Enabled Visualization - Investigation why this is stuttering currently
        /// </summary>
        public bool EnableVisualization { get; set; }

        /// <summary>
        /// Should Play the entire song library
        /// </summary>
        public bool PlayAllFromLibrary { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// The position is GlobalDefaults.MaximumCenter scaled by GlobalScale, as for other
        /// centered objects.
        /// </summary>
        public MusicManager(GameContext context)
            : base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
        {
            this.m_data = new VisualizationData();
            this.m_mediaLibrary = new List<MediaLibrary>();
            this.m_Songs = new List<Song>();
            this.current = 0;
            this.customTrackControl = false;
            // Volume, visualization and repeat are static MediaPlayer settings, so they apply to
            // the whole game, not to this instance.
            MediaPlayer.Volume = 0.7f;
            MediaPlayer.IsVisualizationEnabled = true;
            MediaPlayer.IsRepeating = false;
            this.UseInGameMusic = true;
            // A placeholder countdown used until Play or Next sets it to a real song's Duration.
            this.timeLeft = TimeSpan.FromSeconds(60);
            this.EnableVisualization = true;
        }

        /// <summary>
        /// Allows for Using the InGameTracks, otherwise uses the
        /// custom music tracks. 
        /// </summary>
        public bool UseInGameMusic { get; set; }

        /// <summary>
        /// Changes to the next Library
        /// </summary>
        public void SelectNextLibrary()
        {
            System.Diagnostics.Trace.WriteLine("MusicManager.SelectNextLibrary");
            // Wraps forward by modulo: with 3 libraries, index 2 goes to 0. With no libraries the
            // modulo throws DivideByZeroException.
            this.currentLibraryIndex = (this.currentLibraryIndex + 1) % this.m_mediaLibrary.Count;
            this.currentLibrary = this.m_mediaLibrary[currentLibraryIndex];
            // Switching library resets the playlist index and switches to whole-library playback.
            // Play still uses the library only when UseInGameMusic is false.
            this.CurrentPlayList = 0;
            this.PlayAllFromLibrary = true;
            // Stop comes first because Play starts new music only from the Stopped state;
            // otherwise the old track would keep playing.
            MediaPlayer.Stop();
            Play();
        }

        /// <summary>
        /// Changes to the previous Library
        /// </summary>
        public void SelectPreviousLibrary()
        {
            System.Diagnostics.Trace.WriteLine("MusicManager.SelectPreviousLibrary");
            this.currentLibraryIndex--;
            // Wraps backward: from index 0 the index goes to the last library.
            this.currentLibraryIndex = this.currentLibraryIndex < 0 ? this.m_mediaLibrary.Count - 1 : this.currentLibraryIndex;
            this.currentLibrary = this.m_mediaLibrary[currentLibraryIndex];
            this.CurrentPlayList = 0;
            this.PlayAllFromLibrary = true;
            MediaPlayer.Stop();
            Play();
        }

        /// <summary>
        /// Changes to the next Playlist
        /// </summary>
        public void SelectNextPlaylist()
        {
            System.Diagnostics.Trace.WriteLine("MusicManager.SelectNextPlaylist");
            // Needs currentLibrary to be set; a library with no playlists leaves everything
            // unchanged.
            if (this.currentLibrary.Playlists.Count > 0)
            {
                this.PlayAllFromLibrary = false;
                // Wraps forward through the playlists, for example from index 1 of 2 to index 0.
                this.CurrentPlayList = (this.CurrentPlayList + 1) % this.currentLibrary.Playlists.Count;
                // An empty playlist still becomes the current index, but nothing new is played.
                // This path calls MediaPlayer.Play directly, whatever UseInGameMusic is.
                if (this.currentLibrary.Playlists[this.CurrentPlayList].Songs.Count > 0)
                {
                    MediaPlayer.Play(this.currentLibrary.Playlists[this.CurrentPlayList].Songs);
                }
            }
        }

        /// <summary>
        /// Changes to the previous playlist
        /// </summary>
        public void SelectPreviousPlaylist()
        {
            System.Diagnostics.Trace.WriteLine("MusicManager.SelectPreviousPlaylist");
            if (this.currentLibrary.Playlists.Count > 0)
            {
                this.PlayAllFromLibrary = false;
                this.CurrentPlayList--;
                // Decrements and wraps, so from playlist 0 the index goes to the last playlist.
                this.CurrentPlayList = this.CurrentPlayList < 0 ? this.currentLibrary.Playlists.Count - 1 : this.CurrentPlayList;
                if (this.currentLibrary.Playlists[this.CurrentPlayList].Songs.Count > 0)
                {
                    MediaPlayer.Play(this.currentLibrary.Playlists[this.CurrentPlayList].Songs);
                }
            }
        }

        /// <summary>
        /// If Before Loading Content you must update the MediaLibrary
        /// However, loading content will always call this method.
        /// </summary>
        public void LoadDefaultLibrary()
        {
            System.Diagnostics.Trace.WriteLine("MusicManager.LoadDefaultLibrary");
            // Clearing first means repeated calls replace the list rather than append duplicate
            // sources.
            this.m_mediaLibrary.Clear();
            foreach (MediaSource source in MediaSource.GetAvailableMediaSources())
            {
                this.m_mediaLibrary.Add(new MediaLibrary(source));
            }

            // Select the first Non-empty library
            if (this.m_mediaLibrary.Count > 0)
            {
                MediaLibrary mediaLibrary;
                // Picks the first library, in source order, that has songs. If none has songs,
                // currentLibrary and currentLibraryIndex keep their earlier values, which are null
                // and 0 on the first call.
                for (int index = 0; index < this.m_mediaLibrary.Count; index++)
                {
                    mediaLibrary = this.m_mediaLibrary[index];
                    if (mediaLibrary.Songs.Count > 0)
                    {
                        this.PlayAllFromLibrary = true;
                        this.currentLibraryIndex = index;
                        this.currentLibrary = mediaLibrary;
                        return;
                    }
                }
            }
        }

        #region Overrides
        public override void LoadContent()
        {
            base.LoadContent();
            // Loading content always refreshes the library list, so the selection methods work
            // after LoadContent.
            LoadDefaultLibrary();
        }
        #endregion

        /// <summary>
        /// Get Visualization Data
        /// </summary>
        public VisualizationData VisualizationData
        {
            get
            {
                return this.m_data;
            }
        }

        /// <summary>
        /// Get The Songs being played
        /// </summary>
        public IList<Song> Songs
        {
            get
            {
                // Returns the live list, so songs a caller adds here are the ones in-game playback
                // uses.
                return this.m_Songs;
            }
        }

        /// <summary>
        /// Get is the MediaPlayer.State == MediaState.Playing
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return (MediaPlayer.State == MediaState.Playing);
            }
        }

        /// <summary>
        /// Updates the visualization data
        /// </summary>
        /// <param name="gameTime">ElapsedTime object</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // GameHasControl is false while music outside the game owns the player; in that case
            // only the flag below is set.
            if (MediaPlayer.GameHasControl)
            {
                if (this.customTrackControl)
                {
                    this.customTrackControl = false;
                    // currentLocalState is recorded only while the game has control, so it holds
                    // the player's state from before control was lost; playback restarts only if
                    // music was playing then.
                    if (currentLocalState == MediaState.Playing)
                    {
                        System.Diagnostics.Trace.WriteLine("MusicManager.Updated:  Game resumed control");
                        Play();
                    }
                }

                if (this.IsPlaying)
                {
                    if (this.EnableVisualization && MediaPlayer.IsVisualizationEnabled)
                    {
                        // Fills the reused m_data buffer in place each frame while music is
                        // playing.
                        MediaPlayer.GetVisualizationData(this.m_data);
                    }

                    if (this.UseInGameMusic)
                    {
                        // Counts real elapsed time only while playing, so time spent paused or
                        // stopped does not use up the song.
                        this.timeLeft -= gameTime.ElapsedRealTime;
                        // Advances a little early, once under 750 ms remain: a 180-second song
                        // calls Next after about 179.25 seconds of play.
                        if (this.timeLeft.TotalMilliseconds < 750.0d)
                        {
                            System.Diagnostics.Trace.WriteLine("MusicManager.Updated:  Playing next song");
                            this.Next();
                        }
                    }
                }

                // Saved every frame under game control, to be compared after any later loss of
                // control.
                currentLocalState = MediaPlayer.State;
            }
            else
            {
                // Marks that control was lost; the next frame with GameHasControl true runs the
                // restart check above.
                this.customTrackControl = true;
            }
        }

        /// <summary>
        /// Skip to Next Song in Jukebox, music resumes from stop
        /// </summary>
        public void Next()
        {
            System.Diagnostics.Trace.WriteLine("MusicManager.Next");
            // Does nothing unless music is playing.
            if (this.IsPlaying)
            {
                if (this.UseInGameMusic)
                {
                    if (this.m_Songs.Count > 0)
                    {
                        // Wraps through m_Songs, for example from the last of 4 songs (index 3) to
                        // index 0, and resets the countdown to the new song's Duration.
                        this.current = (this.current + 1) % this.m_Songs.Count;
                        MediaPlayer.Play(this.m_Songs[this.current]);
                        this.timeLeft = this.m_Songs[this.current].Duration;
                    }
                }
                else
                {
                    // In library or playlist mode, MediaPlayer moves within the queue it is
                    // already playing.
                    MediaPlayer.MoveNext();
                }
            }
        }

        /// <summary>
        /// Skip to Previous Song in Jukebox, music resumes from stop
        /// </summary>
        public void Previous()
        {
            System.Diagnostics.Trace.WriteLine("MusicManager.Previous");
            if (this.IsPlaying)
            {
                if (this.UseInGameMusic)
                {
                    if (this.m_Songs.Count > 0)
                    {
                        // Steps back one song, or wraps from index 0 to the last song.
                        if (this.current > 0)
                        {
                            this.current--;
                        }
                        else
                        {
                            this.current = this.m_Songs.Count - 1;
                        }
                        MediaPlayer.Play(this.m_Songs[this.current]);
                        this.timeLeft = this.m_Songs[this.current].Duration;
                    }
                }
                else
                {
                    MediaPlayer.MovePrevious();
                }
            }
        }

        /// <summary>
        /// Gets/Sets CurrentPlatList index in MediaLibrary.Playlists
        /// </summary>
        public int CurrentPlayList { get; set; }

        /// <summary>
        /// Plays if Paused or Stopped
        /// </summary>
        public void Play()
        {
            System.Diagnostics.Trace.WriteLine("MusicManager.Play");
            // Only the Stopped and Paused states act; while Playing this method does nothing.
            switch (MediaPlayer.State)
            {
                case MediaState.Stopped:
                    // In-game mode plays m_Songs[current], so m_Songs must hold at least one song
                    // or indexing throws.
                    if (this.UseInGameMusic)
                    {
                        MediaPlayer.Play(this.m_Songs[this.current]);
                        this.timeLeft = this.m_Songs[this.current].Duration;
                    }
                    else
                    {
                        try
                        {
                            if (this.currentLibrary != null)
                            {
                                // Plays the whole library's Songs collection, or the playlist at
                                // CurrentPlayList if that index is in range and the playlist has
                                // songs; otherwise nothing starts.
                                if (this.PlayAllFromLibrary)
                                {
                                    if (this.currentLibrary.Songs.Count > 0)
                                    {
                                        this.current = 0;
                                        MediaPlayer.Play(this.currentLibrary.Songs);
                                        System.Diagnostics.Trace.WriteLine("MusicManager.Play: PlayAllFromLibrary");
                                    }
                                }
                                else
                                {
                                    if (this.currentLibrary.Playlists.Count > this.CurrentPlayList
                                        && this.currentLibrary.Playlists[this.CurrentPlayList].Songs.Count > 0)
                                    {
                                        System.Diagnostics.Trace.WriteLine("MusicManager.Play: Play from PlayList");
                                        this.current = 0;
                                        MediaPlayer.Play(this.currentLibrary.Playlists[this.CurrentPlayList].Songs);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine(string.Format("MusicManager Play():{0}", ex.Message));
                            // Any exception in the library path switches to in-game music for good
                            // and plays the current in-game song instead.
                            this.UseInGameMusic = true;
                            MediaPlayer.Play(this.m_Songs[this.current]);
                            this.timeLeft = this.m_Songs[this.current].Duration;
                        }
                    }
                    break;
                // A paused player resumes where it stopped rather than restarting the source.
                case MediaState.Paused:
                    MediaPlayer.Resume();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stops the Jukebox.
        /// </summary>
        public void Stop()
        {
            System.Diagnostics.Trace.WriteLine("MusicManager.Stop");
            MediaPlayer.Stop();
        }

        /// <summary>
        /// Pauses or Plays the current song, based on current state.
        /// </summary>
        public void TogglePlayPause()
        {
            // Any state other than Playing goes to Play, which resumes from Paused and starts from
            // Stopped.
            if (MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Pause();
            }
            else
            {
                Play();
            }
        }

        /// <summary>
        /// Switches between built in Songs and a custom playlist.  Custom Playlist must
        /// be already set.  If the custom playlist is not set, the library will default
        /// to Songs List.
        /// </summary>
        public void ToggleMusicSource()
        {
            System.Diagnostics.Trace.WriteLine("MusicManager.ToggleMusicSource");
            // Loads the libraries lazily, so the source can be toggled even before LoadContent has
            // run.
            if (this.currentLibrary == null)
            {
                LoadDefaultLibrary();
            }
            // If no library has songs, the toggle is refused and playback stays on in-game music.
            if (this.currentLibrary != null)
            {
                this.UseInGameMusic = !this.UseInGameMusic;
                // Stop then Play makes the new source start at once, since Play only starts music
                // from Stopped.
                MediaPlayer.Stop();
                Play();
            }
        }

        #endregion
    }
}
