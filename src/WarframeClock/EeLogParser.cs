/*
 * Reads the log incrementally: each Update reads only the bytes added since the last complete
 * entry, splits them at the header that starts each entry, and raises OnLogEntry with the entry
 * text and an absolute UTC time. Times come from each entry's seconds counter plus a base taken
 * from the first 'Current time:' entry, so entries before that one raise nothing. When the file
 * shrinks, the read position and time base reset and OnLogFileReset fires.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace WarframeClock
{
    internal class EeLogParser
    {
        private static readonly string EeLogFullPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Warframe\\EE.log";

        /// <summary>
        /// Matches the CRLF and the seconds, level and channel header that begin the next entry;
        /// the text before a match is one complete entry.
        /// </summary>
        private readonly Regex _logLineDelimiter = new Regex(@"\r\n\d+.\d\d\d \w+ \[\w+\]: ", RegexOptions.Compiled);
        private int _previousSize;
        private DateTimeOffset? _timeOffset;
        private bool _isUpdating;

        public event EventHandler OnLogFileReset;
        public event EventHandler<OnEntryEventArgs> OnLogEntry;
        public class OnEntryEventArgs : EventArgs
        {
            public DateTimeOffset DateTime { get; set; }
            public string Content { get; set; }
        }

        public void Update()
        {
            // Skips a call that arrives while a previous update is still running; the finally
            // clears the flag even when DoUpdate throws.
            if (_isUpdating)
            {
                return;
            }

            _isUpdating = true;

            try
            {
                DoUpdate();
            }
            finally
            {
                _isUpdating = false;
            }
        }

        private void DoUpdate()
        {
            var eeLogFile = new FileInfo(EeLogFullPath);

            var size = (int)eeLogFile.Length;

            var offset = _previousSize;
            if (offset > size)
            {
                // File has been truncated
                Trace.WriteLine($"EE.log: Reset");

                // The time base must be found again from the new content, so entries are held back
                // until the next 'Current time:' entry.
                _timeOffset = null;
                offset = 0;

                OnLogFileReset?.Invoke(this, new EventArgs());
            }

            var newBytes = new byte[size - offset];
            using (var eeLogFileStream = new FileStream(EeLogFullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Skip previously read bytes
                eeLogFileStream.Seek(offset, SeekOrigin.Begin);

                // Read new bytes
                eeLogFileStream.Read(newBytes, 0, newBytes.Length);
            }

            var content = Encoding.ASCII.GetString(newBytes);

            var contentOffset = 0;
            var lines = 0;
            while (true)
            {
                var match = _logLineDelimiter.Match(content, contentOffset);

                if (!match.Success)
                {
                    // No more matches found.
                    // Save the rest of the file for next time.
                    _previousSize = offset + contentOffset;
                    break;
                }

                var matchIndex = match.Index;

                var line = content.Substring(contentOffset, matchIndex - contentOffset);

                // Skips only the CRLF, so the next entry starts at its timestamp. The last entry
                // has no following header yet, so it is left unread and read again once another
                // entry is appended.
                contentOffset = matchIndex + "\r\n".Length;

                // The timestamp is the text before the first space, e.g. '12.345' from '12.345 Sys
                // [Info]: text', and the content is everything after the first colon and its
                // space.
                var lineTimestamp = double.Parse(line.Substring(0, line.IndexOf(' ')), System.Globalization.CultureInfo.InvariantCulture);

                var lineContent = line.Substring(line.IndexOf(':') + 2);

                if (_timeOffset == null && lineContent.StartsWith("Current time: "))
                {
                    var currentTimeMatch = new Regex(@"^Current time: .+ \[UTC: (.+)\]$", RegexOptions.Compiled).Match(lineContent);

                    if (currentTimeMatch.Success)
                    {
                        // The second format handles single-digit days padded with an extra space.
                        var formats = new[] { "ddd MMM dd HH:mm:ss yyyy", "ddd MMM  d HH:mm:ss yyyy" };

                        var utcTime = DateTimeOffset.ParseExact(currentTimeMatch.Groups[1].Value, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AllowInnerWhite);

                        // Example: a Current time entry stamped 30.0 s sets the base to its UTC
                        // time minus 30 s, so an entry stamped 90.5 s maps to that UTC time plus
                        // 60.5 s.
                        _timeOffset = utcTime.AddSeconds(-lineTimestamp);
                    }
                }

                if (_timeOffset != null)
                {
                    OnLogEntry?.Invoke(this, new OnEntryEventArgs()
                    {
                        DateTime = _timeOffset.Value.AddSeconds(lineTimestamp),
                        Content = lineContent,
                    });
                }

                lines++;
            }

            if (lines > 0)
            {
                Trace.WriteLine($"EE.log: Read {lines} lines");
            }
        }
    }
}
