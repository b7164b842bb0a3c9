using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TrnsysParser.Statements;

namespace TrnsysParser
{
    /// <summary>
    /// Load the content of a stream in TRNSYS Studio dck file format
    /// </summary>
    public class TrnsysLoader : IDisposable
    {
        /// <summary>
        /// Maps a line prefix to the statement type built for it. Lines matching no key become
        /// UnknowStatement.
        /// </summary>
        private Dictionary<string, Type> RegStatements = null;

        /// <summary>
        /// Return a none null exception if the process is fail
        /// </summary>
        public Exception Error { get;  private set; }

        /// <summary>
        /// Return the list of statements
        /// </summary>
        public List<Statement> Statements { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TrnsysLoader()
        {
            Error = null;
            Statements = new List<Statement>();
            RegStatements = RegisterStatements();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~TrnsysLoader() { Dispose(false); }

        /// <summary>
        /// Dispose the allocated memory
        /// </summary>
        public void Dispose()
        {            
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Load the content of the stream and parse statements
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool Load(Stream stream)
        {            
            // Each load starts with no error and no statements.
            Error = null;
            Statements = new List<Statement>();
            // Closing the reader also closes the caller's stream.
            StreamReader reader = new StreamReader(stream);
            try
            {
                var lines = ReadCleanLines(reader);
                LoadDck(new StreamText(lines));
            }
            catch (Exception ex)
            {
                Error = ex;
            }

            reader.Close();
            // True only when no exception was raised while reading or parsing.
            return Error == null;
        }

        /// <summary>
        /// Read all not empty and not commented line of the stream
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static List<string> ReadCleanLines(StreamReader reader)
        {            
            List<string> res = new List<string>();
            while (reader.Peek() >= 0)
            {
                // Tabs become spaces before matching. Only lines whose first character is '*'
                // count as comments, and whitespace-only lines are kept.
                string line = reader.ReadLine().Replace("\t", " ");
                if (line.Length>0 && line[0] != '*')
                    res.Add(line);
            }
            return res;
        }

        /// <summary>
        /// Create the dictionary of statements
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, Type> RegisterStatements()
        {
            return new Dictionary<string, Type>
            {
                { "VERSION", typeof(VersionStatement)},
                { "SIMULATION", typeof(SimulationStatement)},
                { "TOLERANCES", typeof(TolerancesStatement)},
                { "LIMITS", typeof(LimitsStatement)},
                { "NAN_CHECK", typeof(NanCheckStatement)},
                { "OVERWRITE_CHECK", typeof(OverwriteCheckStatement)},
                { "TIME_REPORT", typeof(TimeReportStatement)},
                { "CONSTANTS", typeof(ConstantStatement)},
                { "EQUATIONS", typeof(EquationsStatement)}, 
                { "ACCELERATE", typeof(AccelerateStatement)},
                { "LOOP", typeof(LoopStatement)},
                { "DFQ", typeof(DfqStatement)},
                { "NOCHECK", typeof(NoCheckStatement)},
                { "UNIT", typeof(UnitStatement)},
                { "ASSIGN", typeof(AssignStatement)},
                { "WIDTH", typeof(WidthStatement)},
                { "LIST", typeof(ListStatement)},
                { "MAP", typeof(MapStatement)},
                { "SOLVER", typeof(SolverStatement)},
                { "EQSOLVER", typeof(EqSolverStatement)},
                { "END", typeof(EndStatement)}
            };
        }

        /// <summary>
        /// Dispose content
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if(disposing)
            {
                Statements = null;
                RegStatements.Clear();
                RegStatements = null;
                Error = null;
            }
        }

        /// <summary>
        ///  Load the content of the text in dck format
        /// </summary>
        /// <param name="text"></param>
        /// <remarks>Do not handle commented or crypted file (BLACK BOX)</remarks>
        private void LoadDck(StreamText text)
        {
            // Upper-casing lets keywords match in any case. There is no trim, so a line with
            // leading spaces matches no keyword and becomes a generic statement. The loop stops
            // only when the next line reads "EOF".
            string line = text.LookNextLine().ToUpper(); // no trim();
            while(line!=StreamText.EndOfFile)
            {
                Statement statement;
                // The first key that the line starts with is taken. With no match, the default
                // pair has a null Key, which selects the generic branch.
                var regStatement = RegStatements.FirstOrDefault(x => line.StartsWith(x.Key));
                if (regStatement.Key != null)
                {
                    try
                    {
                        // Each registered type needs a constructor taking a single StreamText,
                        // which it reads its own lines from.
                        object[] constructorParameters = { text };
                        statement = (Statement)Activator.CreateInstance(regStatement.Value, constructorParameters);
                    }
                    catch(Exception ex)
                    {
                        // A failing constructor is wrapped with the keyword. That ends the whole
                        // load, and Load reports it through Error.
                        throw new ApplicationException(string.Format("Error creating instance for {0}.", regStatement.Key), ex);
                    }                    
                }
                else // generic statement
                {
                    statement = new UnknowStatement(text);
                }

                Statements.Add(statement);
                line = text.LookNextLine().ToUpper();
            }            
        }                
    }
}
