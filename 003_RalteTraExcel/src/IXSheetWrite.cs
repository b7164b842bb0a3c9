/*
 * Contract for writing to a sheet at a string key. There is one overload per scalar type and per
 * collection type: arrays, lists and sequences.
 */
using System;
using System.Collections.Generic;
using DrasaVan.Values;

namespace RalteTra.Excel
{
    public interface IXSheetWrite
    {
        void Write(string key, int value);

        void Write(string key, bool value);

        void Write(string key, double value);

        void Write(string key, string value);

        void Write(string key, DateTime value);

        void Write(string key, IValue value);

        void Write(string key, double[] collection);

        /// <summary>
        /// A List argument also fits the IEnumerable overloads, but C# picks the exact List
        /// overload where one exists.
        /// </summary>
        void Write(string key, List<double> collection);

        void Write(string key, List<int> collection);

        void Write(string key, List<string> collection);

        void Write(string key, List<IValue> collection);

        void Write(string key, List<DateTime> collection);

        /// <summary>
        /// This is the only write whose elements may be null.
        /// </summary>
        void Write(string key, IEnumerable<double?> collection);

        void Write(string key, IEnumerable<double> collection);

        void Write(string key, IEnumerable<int> collection);

        void Write(string key, IEnumerable<string> collection);

        void Write(string key, IEnumerable<DateTime> collection);

        void Write(string key, IEnumerable<IValue> collection);
    }
}
