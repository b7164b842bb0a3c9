using System.Collections.Generic;

namespace TrnsysParser
{
    public class StreamText
    {
        public const string EndOfFile = "EOF";

        public const string StartOfFile = "SOF";

        public int Count => Lines.Count;

        public int Index { get; private set; }

        public List<string> Lines { get; private set; }

        public StreamText(List<string> text)
        {
            Lines = text;
            // -1 means that no line has been read yet.
            Index = -1;
        }

        public string BackLine()
        {
            Index--;
            return GetBackLine(Index);
        }

        /// <summary>
        /// Reads the line before the current one without moving the cursor; BackLine reads the
        /// same line and moves there.
        /// </summary>
        public string LookBackLine()
        {
            return GetBackLine(Index - 1);
        }

        public string LookNextLine()
        {
            return GetNextLine(Index + 1);
        }

        public string NextLine()
        {
            Index++;
            return GetNextLine(Index);
        }

        public void NextLine(out string text, out string comment)
        {
            Index++;
            text = GetNextLine(Index).Trim();
            // The comment is read from Lines directly, so a line must exist at the new position.
            comment = GetComment(Lines[Index]).Trim();
        }

        private string GetBackLine(int index)
        {
            if (index < 0)
            {
                return StartOfFile;
            }

            return RemoveComment(Lines[index]);
        }

        private string GetComment(string line)
        {
            int comment = line.IndexOf('!');
            if (comment == -1)
            {
                return string.Empty;
            }

            return line.Substring(comment + 1, line.Length - comment - 1);
        }

        private string GetNextLine(int index)
        {
            if (index < Lines.Count)
            {
                return RemoveComment(Lines[index]);
            }

            return EndOfFile;
        }

        private string RemoveComment(string line)
        {
            int comment = line.IndexOf('!');
            if (comment == -1)
            {
                return line;
            }

            // A '!' inside quoted text also starts a comment here.
            return line.Substring(0, comment);
        }
    }
}
