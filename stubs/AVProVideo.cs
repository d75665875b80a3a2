// Stand-in for AVPro Video (RenderHeads), written for this project from what it calls; not that
// library's code. The player's clock, no decoding: it reads a playlist's or an MP4's duration.
using System;
using System.Buffers.Binary;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo {
	public enum ErrorCode { None, LoadFailed }

	public enum StereoPacking { None, TopBottom, LeftRight }

	public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode> {
		public enum EventType { ReadyToPlay, Started, FinishedPlaying, Error }
	}

	public class MediaPlayer : MonoBehaviour {
		public enum FileLocation { AbsolutePathOrURL }

		static readonly HttpClient http = new HttpClient ();
		public MediaPlayerEvent Events = new MediaPlayerEvent ();
		public StereoPacking m_StereoPacking;
		MediaPlayerEvent.EventType? pending;
		bool loaded, playing, hasStarted;
		long durationMs;
		double timeMs;

		/// <summary>
		/// Here Control and Info are the component itself; in AVPro Video they return the platform
		/// player's control and info interfaces, not the MediaPlayer.
		/// </summary>
		public MediaPlayer Control { get { return this; } }
		public MediaPlayer Info { get { return this; } }

		// Reads the media now; the next frame tells ReadyToPlay, or Error when it can't be read.
		public void OpenVideoFromFile (FileLocation location, string path, bool autoPlay) {
			loaded = hasStarted = false;
			playing = autoPlay;
			timeMs = durationMs = 0;
			try {
				durationMs = ReadDurationMs (path);
				pending = MediaPlayerEvent.EventType.ReadyToPlay;
			} catch (Exception e) {
				Debug.LogWarning ("Can't read " + path + ": " + e.Message);
				pending = MediaPlayerEvent.EventType.Error;
			}
		}

		// An .m3u8 playlist lasts the sum of its #EXTINF seconds, an MP4 its mvhd duration.
		static long ReadDurationMs (string path) {
			// AVPro Video opens media asynchronously; this stub reads the whole file or URL inside
			// the call, blocking until an HTTP fetch ends.
			byte[] data = path.StartsWith ("http") ? http.GetByteArrayAsync (path).GetAwaiter ().GetResult () : File.ReadAllBytes (path.StartsWith ("file:") ? new Uri (path).LocalPath : path);
			if (path.EndsWith (".m3u8")) {
				MatchCollection segments = Regex.Matches (Encoding.UTF8.GetString (data), @"#EXTINF:([\d.]+)");
				return (long)Math.Round (segments.Sum (m => double.Parse (m.Groups[1].Value, CultureInfo.InvariantCulture)) * 1000);
			}
			int box = data.AsSpan ().IndexOf ("mvhd"u8);
			if (box < 0) {
				throw new InvalidDataException ("no mvhd box");
			}
			bool version1 = data[box + 4] == 1;
			Span<byte> fields = data.AsSpan (box + (version1 ? 24 : 16));
			long timescale = BinaryPrimitives.ReadUInt32BigEndian (fields);
			long duration = version1 ? (long)BinaryPrimitives.ReadUInt64BigEndian (fields.Slice (4)) : BinaryPrimitives.ReadUInt32BigEndian (fields.Slice (4));
			return duration * 1000 / timescale;
		}

		void Update () {
			if (pending is MediaPlayerEvent.EventType et) {
				pending = null;
				loaded = et == MediaPlayerEvent.EventType.ReadyToPlay;
				Events.Invoke (this, et, loaded ? ErrorCode.None : ErrorCode.LoadFailed);
			} else if (loaded && playing && !hasStarted) {
				hasStarted = true;
				Events.Invoke (this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
			} else if (loaded && playing) {
				timeMs = Math.Min (timeMs + Time.deltaTime * 1000.0, durationMs);
				if (timeMs >= durationMs) {
					playing = false;
					Events.Invoke (this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
				}
			}
		}

		public void Play () {
			playing = true;
		}

		public void Pause () {
			playing = false;
		}

		public void Stop () {
			playing = false;
			timeMs = 0;
		}

		public void Seek (float timeMs) {
			this.timeMs = Math.Clamp (timeMs, 0, durationMs);
		}

		public long GetCurrentTimeMs () {
			return (long)timeMs;
		}

		public long GetDurationMs () {
			return durationMs;
		}
	}
}
