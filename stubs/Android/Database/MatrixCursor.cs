// Stand-in for android.database.MatrixCursor and CursorIndexOutOfBoundsException (Android.Database): a cursor over rows held in memory.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Database
{
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columnNames;
        private readonly List<object[]> _rows = new List<object[]>();
        private int _position = -1;

        public MatrixCursor(string[] columnNames)
        {
            _columnNames = columnNames;
        }

        public void AddRow(object[] columnValues)
        {
            if (columnValues.Length != _columnNames.Length)
                throw new Java.Lang.IllegalArgumentException("columnNames.length = " + _columnNames.Length + ", columnValues.length = " + columnValues.Length);
            _rows.Add(columnValues);
        }

        public bool MoveToFirst()
        {
            // The position is set to 0 even when there are no rows, where Android leaves it past
            // the end; MoveToNext still gives false in that case.
            _position = 0;
            return _rows.Count > 0;
        }

        public bool MoveToNext()
        {
            if (_position < _rows.Count)
                _position++;
            return _position < _rows.Count;
        }

        public int GetColumnIndex(string columnName)
        {
            return Array.IndexOf(_columnNames, columnName);
        }

        public string GetString(int columnIndex)
        {
            object value = Cell(columnIndex);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public long GetLong(int columnIndex)
        {
            object value = Cell(columnIndex);
            return value == null ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public void Close()
        {
            _rows.Clear();
        }

        public override void Dispose()
        {
            Close();
        }

        private object Cell(int columnIndex)
        {
            if (_position < 0 || _position >= _rows.Count || columnIndex < 0 || columnIndex >= _columnNames.Length)
                throw new CursorIndexOutOfBoundsException("Index " + columnIndex + " requested, with a size of " + _rows.Count);
            return _rows[_position][columnIndex];
        }
    }

    public class CursorIndexOutOfBoundsException : Java.Lang.RuntimeException
    {
        public CursorIndexOutOfBoundsException(string message) : base(message)
        {
        }
    }
}
