using System;
using System.Collections.Generic;
using System.IO;
using TrnsysParser.Statements;

namespace TrnsysParser
{
   /// <summary>
   /// Save a list of statements to a dck text
   /// </summary>
    public class TrnsysSaver : IDisposable
    {
        private List<Statement> statements;

        public Exception Error { get; private set; }

        public TrnsysSaver(List<Statement> statements)
        {
            Error = null;
            this.statements = statements;
        }

        ~TrnsysSaver() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///  Save the list of statements to a dck text and a path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool Save(string path)
        {
            try
            {
                // The writer is closed also when a statement fails, so the file is not left open.
                using (StreamWriter writer = new StreamWriter(path))
                {
                    foreach (Statement statement in statements)
                    {
                        // A blank line is written before every unit to separate units in the deck.
                        if (statement is UnitStatement )
                            writer.WriteLine();

                        // The deck text of each statement comes only from its ToString.
                        writer.WriteLine(statement.ToString());
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure, including a null statement list, is kept in Error and reported as
                // false.
                Error = ex;
                return false;
            }
            return true;
        }

        private void Dispose(bool disposing)
        {
            if(disposing)
            {
                Error = null;
                statements = null;
            }
        }
    }
}
