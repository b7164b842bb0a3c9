using System;
using System.Collections.Generic;

namespace DrasaVan.Values
{
    public class TimeInterval : ICloneable
    {
        /// <summary>
        /// Format used by PI to get records 
        /// </summary>
        private const string PI_DATETIME_FORMAT = "dd/MM/yyyy HH:mm:ss";

        /// <summary>
        /// Property for end date interval.
        /// </summary>
        public DateTime End
        {
            get;
            set;
        }

        /// <summary>
        /// Property for start date interval.
        /// </summary>
        public DateTime Start
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor for specifying start and end of time 
        /// </summary>
        public TimeInterval(long start, long end)
            : this(new DateTime(start), new DateTime(end))
        {
        }

        /// <summary>
        /// Constructor for specifying start and end of time 
        /// </summary>
        public TimeInterval(DateTime start, DateTime end)
        {
            // Equal start and end is allowed, giving a zero-length interval.
            if (start > end)
            {
                throw new ArgumentException("The start time must be before the end time");
            }

            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// Method that clones this object
        /// </summary>
        public object Clone()
        {
            return new TimeInterval(new DateTime(Start.Ticks), new DateTime(End.Ticks));
        }

        /// <summary>
        /// This method create a list for this interval of time every period
        /// </summary>
        /// <param name="period">Time in seconds</param>
        public IList<long> CreateTimeList(int period)
        {
            IList<long> lista = new List<long>();
            // Seconds to ticks. Example: a 60 s period gives 600,000,000.
            long incremento = period * TimeSpan.TicksPerSecond;

            long actual = this.Start.Ticks;
            long fin = this.End.Ticks;
            // Both ends are included when they fall on the step. Example: 0 to 120 s every 60 s
            // gives three entries; a period of zero or less never ends this loop.
            while (actual <= fin)
            {
                lista.Add(actual);
                actual += incremento;
            }

            return lista;
        }

        /// <summary>
        /// Method that translate End property to string
        /// </summary>
        public string EndToString()
        {
            return this.End.ToString(PI_DATETIME_FORMAT);
        }

        /// <summary>
        /// Method for knowing if a given time is in this range
        /// </summary>
        public bool IsInInterval(DateTime time)
        {
            bool res = false;
            // Only the time of day of the argument is kept and placed on Start's date, so a date
            // is tested by clock time alone; milliseconds are dropped, and intervals past midnight
            // check only the first day.
            DateTime currInterval = new DateTime(this.Start.Year,this.Start.Month,this.Start.Day,time.Hour,time.Minute,time.Second);

            //If it is in the middle
            if (this.Start <= currInterval && currInterval <= this.End)
            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// This method return the time spaned by this interval.
        /// </summary>
        public TimeSpan Span()
        {
            return this.End - this.Start;
        }

        /// <summary>
        /// This method translate Start properly to string
        /// </summary>
        public string StartToString()
        {
            return this.Start.ToString(PI_DATETIME_FORMAT);
        }
    }
}
