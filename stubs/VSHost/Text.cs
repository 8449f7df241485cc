// Stand-in for Visual Studio: the text of an open file, with points that move with every edit,
// edit points, and find and replace in Visual Studio's own regular expression syntax.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EnvDTE;

namespace VSHost
{
    public class Marker
    {
        public int Offset;
        public bool Right;
    }

    public class TextBuffer
    {
        /// <summary>
        /// Counts every edit of every buffer, so code models know when to parse again.
        /// </summary>
        public static int Edits;
        readonly string _Path;
        readonly List<Marker> _Markers = new List<Marker>();

        public TextBuffer(string path)
        {
            _Path = path;
            Text = File.ReadAllText(path);
        }

        public string Text { get; private set; }
        public int Version { get; private set; }

        public string NewLine
        {
            get { return Text.Contains("\r\n") ? "\r\n" : "\n"; }
        }

        public void Save()
        {
            File.WriteAllText(_Path, Text);
        }

        public void Reload()
        {
            Text = File.ReadAllText(_Path);
            Version++;
            Edits++;
        }

        /// <summary>
        /// A right marker moves past text inserted at its offset; a left one stays before it.
        /// </summary>
        public Marker Mark(int offset, bool right)
        {
            var marker = new Marker { Offset = offset, Right = right };
            _Markers.Add(marker);
            return marker;
        }

        public void Replace(int start, int length, string text)
        {
            Text = Text.Remove(start, length).Insert(start, text);
            Version++;
            Edits++;
            foreach (var marker in _Markers)
            {
                if (marker.Offset < start)
                    continue;
                if (marker.Offset == start)
                {
                    if (length == 0 && marker.Right)
                        marker.Offset += text.Length;
                }
                else if (marker.Offset >= start + length)
                    marker.Offset += text.Length - length;
                else
                    marker.Offset = start;
            }
        }

        public static Regex Pattern(string pattern, int flags)
        {
            var options = (flags & (int)vsFindOptions.vsFindOptionsMatchCase) != 0 ? RegexOptions.None : RegexOptions.IgnoreCase;
            if ((flags & (int)vsFindOptions.vsFindOptionsRegularExpression) == 0)
                return new Regex(Regex.Escape(pattern), options);
            var net = new StringBuilder();
            // Only {}, ~( and < are translated; Visual Studio's older syntax also has > for end of
            // word, @ and # for shortest repeats, and colon shortcuts such as :b, which pass
            // through here as .NET syntax.
            for (int i = 0; i < pattern.Length; i++)
            {
                var c = pattern[i];
                if (c == '\\' && i + 1 < pattern.Length)
                    net.Append(c).Append(pattern[++i]);
                else if (c == '~' && i + 1 < pattern.Length && pattern[i + 1] == '(')
                {
                    net.Append("(?!");
                    i++;
                }
                else if (c == '{')
                    net.Append('(');
                else if (c == '}')
                    net.Append(')');
                else if (c == '<')
                    net.Append(@"\b(?=\w)");
                else
                    net.Append(c);
            }
            return new Regex(net.ToString(), options);
        }

        public bool ReplaceAll(string find, string replace, int flags)
        {
            var regular = (flags & (int)vsFindOptions.vsFindOptionsRegularExpression) != 0;
            var replacement = regular ? Regex.Replace(replace.Replace("$", "$$"), @"\\(\d)", "$${$1}") : replace.Replace("$", "$$");
            var matches = Pattern(find, flags).Matches(Text).Cast<Match>().ToList();
            for (int i = matches.Count - 1; i >= 0; i--)
                Replace(matches[i].Index, matches[i].Length, matches[i].Result(replacement));
            return matches.Count > 0;
        }
    }

    public class Point
    {
        readonly TextBuffer _Buffer;
        readonly Marker _Marker;

        public Point(TextBuffer buffer, int offset)
        {
            _Buffer = buffer;
            _Marker = buffer.Mark(offset, true);
        }

        public string[] ComNames
        {
            get { return new[] { "TextPoint", "EditPoint", "EditPoint2", "VirtualPoint" }; }
        }

        public int Offset
        {
            get { return _Marker.Offset; }
        }

        public Point CreateEditPoint()
        {
            return new Point(_Buffer, Offset);
        }

        public void Insert(string Text)
        {
            _Buffer.Replace(Offset, 0, Text);
        }

        public void Delete(object PointOrCount)
        {
            var end = PointOrCount is Point ? ((Point)PointOrCount).Offset : Offset + Convert.ToInt32(PointOrCount);
            _Buffer.Replace(Math.Min(Offset, end), Math.Abs(end - Offset), "");
        }

        /// <summary>
        /// Tags is left as passed, where Visual Studio returns the tagged subexpressions through
        /// it. Of the find options, only match case, regular expression and from start are read.
        /// </summary>
        public bool FindPattern(string Pattern, int vsFindOptionsValue, ref Point EndPoint, ref object Tags)
        {
            var from = (vsFindOptionsValue & (int)vsFindOptions.vsFindOptionsFromStart) != 0 ? 0 : Offset;
            var match = TextBuffer.Pattern(Pattern, vsFindOptionsValue).Match(_Buffer.Text, from);
            if (!match.Success)
                return false;
            _Marker.Offset = match.Index;
            EndPoint = new Point(_Buffer, match.Index + match.Length);
            return true;
        }
    }
}
