/*
 * Trace listener that mirrors trace output into an ObservableCollection of strings, adding new
 * text at index 0. Every change to the collection is queued on the given Dispatcher with
 * BeginInvoke, so a UI-bound list can be fed from any thread. WriteLine splits its text at '\n'
 * and inserts the pieces at the top. Write joins text without a line end onto entry 0 and splits
 * the result again. Because both methods queue their work, entries appear only after the
 * dispatcher runs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Threading;


namespace UserInterface.ViewModel
{
    public class ObservableTraceListener : System.Diagnostics.TraceListener
    {
        #region FIELDS

        private Dispatcher dispatcher;

        private ObservableCollection<string> items;

        #endregion FIELDS

        public ObservableTraceListener(ObservableCollection<string> items, Dispatcher dispatcher)
        {
            this.items = items;
            this.dispatcher = dispatcher;
        }

        public override void Write(string message)
        {
            // With no entry to join to, the text simply starts new entries.
            if (this.items.Count == 0)
            {
                this.WriteLine(message);
            }
            else
            {
                this.dispatcher.BeginInvoke(new Action(() =>
                                                            {
                                                                // Text written without a newline replaces the newest
                                                                // entry joined to it, so a partial line is joined to
                                                                // what came before it. It is read on the UI thread,
                                                                // after the changes queued before it.
                                                                string joined = this.items[0] + message;
                                                                items.RemoveAt(0);
                                                                List<string> messages = new List<string>(joined.Split(new char[] { '\n' },
                                                                    StringSplitOptions.RemoveEmptyEntries));
                                                                // Reversing and then inserting each piece at 0 keeps
                                                                // the split order at the top; for example, "a\nb"
                                                                // leaves a at index 0 and b at index 1.
                                                                messages.Reverse();
                                                                // Write also drops whitespace-only pieces, while
                                                                // WriteLine drops only empty ones.
                                                                foreach (var m in messages.Where(m => m.Trim().Length > 0))
                                                                {
                                                                    items.Insert(0, m);
                                                                }
                                                            }));
            }
        }

        public override void WriteLine(string message)
        {
            // The split runs on the calling thread. RemoveEmptyEntries makes "\n\n" add nothing,
            // but a '\r' stays part of its line.
            List<string> messages = new List<string>(message.Split(new char[] { '\n' },
                    StringSplitOptions.RemoveEmptyEntries));
            messages.Reverse();
            this.dispatcher.BeginInvoke(
                new Action(() => 
                                { 
                                    foreach (var s in messages)
                                    {
                                        items.Insert(0, s);
                                    } 
                                }));

        }
    }
}
