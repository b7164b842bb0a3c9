/*
 * Parses a UNIT block. The header line gives the unit number, the type number and a trailing
 * comment. The sub-sections that follow (PARAMETERS, INPUTS with their initial values, and LABELS)
 * are read in whatever order they appear, until a line starts with some other word. Parameter and
 * input lines keep their value text and the '!' comment after it, and initial values keep the line
 * they came from. ToString writes the header, then the parameters, then the inputs with their
 * initial values, then the labels, skipping empty sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaVan.Converters;

namespace TrnsysParser.Statements
{
    public class UnitStatement : Statement
    {
        /// <summary>
        /// Holds one initial-value token and the 1-based line, within the initial-values block,
        /// that it was read from; ToString uses that line number to restore the original line
        /// breaks.
        /// </summary>
        public class LineTextTuple
        {
            public int Line { get; set; }

            public string Text { get; set; }
        }

        /// <summary>
        /// Holds the value text of a parameter or input line and the comment after its '!'.
        /// </summary>
        public class TextCommentTuple
        {
            public string Comment { get; set; }

            public string Text { get; set; }
        }

        public UnitStatement(StreamText text)
        {
            Inputs = new List<TextCommentTuple>();
            Parameters = new List<TextCommentTuple>();
            InitialValues = new List<LineTextTuple>();
            Labels = new List<string>();

            Load(text);
        }

        public string Comment { get; set; }

        public List<LineTextTuple> InitialValues { get; set; }

        public List<TextCommentTuple> Inputs { get; set; }

        public List<string> Labels { get; set; }

        public List<TextCommentTuple> Parameters { get; set; }

        public int TypeNumber { get; set; }

        public int UnitNumber { get; set; }

        public override string ToString()
        {
            string item = string.Format("UNIT {0} TYPE {1}\t {2}", UnitNumber, TypeNumber, Comment);

            if (Parameters.Count > 0)
            {
                item +=
                    string.Format("\r\nPARAMETERS {0}", Parameters.Count.ToString(Converter.NumberFormatDev));

                foreach (var parameter in Parameters)
                {
                    item += string.Format("\r\n{0}\t\t! {1}", parameter.Text, parameter.Comment);
                }
            }

            if (Inputs.Count > 0)
            {
                item += string.Format("\r\nINPUTS {0}", Inputs.Count.ToString(Converter.NumberFormatDev));
                foreach (var parameter in Inputs)
                {
                    item += string.Format("\r\n{0} \t\t! {1}", parameter.Text, parameter.Comment);
                }

                // Initial values are written only inside the INPUTS section, matching how they are
                // read straight after the input lines.
                item += ToStringInitialValues();
            }

            if (Labels.Count > 0)
            {
                item += string.Format("\r\nLABELS {0}", Labels.Count);
                foreach (var parameter in Labels)
                {
                    item += string.Format("\r\n\"{0}\"", parameter);
                }
            }

            return item;
        }

        private static string LoadComment(List<string> sections)
        {
            string comment = string.Empty;
            // Tokens 0 to 3 are UNIT, the unit number, TYPE and the type number; the rest join
            // with single spaces, so "UNIT 5 TYPE 15 Weather  data" gives "Weather data".
            for (int index = 4; index < sections.Count; index++)
            {
                comment = string.Format("{0} {1}", comment, sections[index]);
            }
            return comment.Trim();
        }

        private void Load(StreamText text)
        {
            var sections = SplitBySep(text.NextLine());

            UnitNumber = ParseInt(sections[1]);
            TypeNumber = ParseInt(sections[3]);
            Comment = LoadComment(sections);

            LoadSubSections(text);
        }

        private void LoadInitialValues(StreamText text)
        {
            string line;
            List<string> data;
            int lineno = 0;
            while (InitialValues.Count < Inputs.Count)
            {
                lineno++;
                line = text.NextLine();
                data = SplitBySep(line);
                InitialValues.AddRange(data.Select(x => new LineTextTuple { Line = lineno, Text = x }));
            }

            // A line that overshoots, such as "0 0 0 0" for 3 inputs, leaves more values than
            // inputs and throws.
            if (InitialValues.Count != Inputs.Count)
            {
                throw new ApplicationException("The number of initial values is wrong!");
            }
        }

        private void LoadInputs(StreamText text)
        {
            var sections = SplitBySep(text.NextLine());

            int size = ParseInt(sections[1]);
            for (int index = 0; index < size; index++)
            {
                string item;
                string comment;
                text.NextLine(out item, out comment);
                Inputs.Add(new TextCommentTuple { Text = item, Comment = comment });
            }

            if (Inputs.Count > 0)
            {
                LoadInitialValues(text);
            }
        }

        private void LoadLabels(StreamText text)
        {
            var sections = SplitBySep(text.NextLine());

            int size = ParseInt(sections[1]);
            for (int index = 0; index < size; index++)
            {
                var item = text.NextLine();
                // Drops the first and last characters, the surrounding quotes, so a line holding
                // "Temp" gives Temp.
                Labels.Add(item.Substring(1, item.Length - 2));
            }
        }

        private void LoadParameters(StreamText text)
        {
            var sections = SplitBySep(text.NextLine());

            int size = ParseInt(sections[1]);
            for (int index = 0; index < size; index++)
            {
                string item, comment;
                text.NextLine(out item, out comment);
                Parameters.Add(new TextCommentTuple { Text = item.Trim(), Comment = comment });
            }
        }

        private void LoadSubSections(StreamText text)
        {
            var loaders = RegisterLoaders(text);

            KeyValuePair<string, Action> loader;
            do
            {
                // Only peeks, so the first line that does not start with INPUTS, PARAMETERS or
                // LABELS stays unread for the next statement.
                var sections = SplitBySep(text.LookNextLine());

                loader = loaders.FirstOrDefault(x => x.Key == sections[0]);

                // When nothing matches, FirstOrDefault yields a default pair whose Key is null,
                // and that ends the loop.
                if (loader.Key != null)
                {
                    loader.Value();
                }
            } while (loader.Key != null);
        }

        private Dictionary<string, Action> RegisterLoaders(StreamText text)
        {
            // Each loader reads its own header line, so the line peeked by LoadSubSections is
            // consumed by the loader it selects.
            return new Dictionary<string, Action>
            {
                {"INPUTS", () => LoadInputs(text)},
                {"PARAMETERS", () => LoadParameters(text)},
                {"LABELS", () => LoadLabels(text)}
            };
        }

        private string ToStringInitialValues()
        {
            string item = string.Empty;
            int sequence = 0;
            int line = 0;
            foreach (var initValue in InitialValues)
            {
                if(initValue.Line > line)
                {
                    item += "\r\n";
                    line++;
                    sequence = 0;
                }
                if (sequence == 0)
                    item += initValue.Text;
                else
                    item += string.Format(" {0}", initValue.Text);
                sequence++;
            }

            return item;
        }
    }
}
