namespace Shifter.Tsip
{
    /// <summary>
    /// Holds one line of remote display data with its cursor position, cursor mode and flags, plus
    /// an optional decoded text copy in DisplayContent.
    /// </summary>
    public class TSIPRDIDisplayContent
    {
        /// <summary>
        /// The default arrays are 17 bytes for line contents and 5 reserved bytes. SetLineContents
        /// and SetReserved store whatever array they are given without checking its length.
        /// </summary>
        private const int LINE_CONTENT_LENGTH = 17;

        private const int RESERVED_DATA_LENGTH = 5;

        byte CursorX;

        byte CursorY;

        byte CursorMode;

        byte LineNumber;

        byte[] LineContents = new byte[LINE_CONTENT_LENGTH];

        byte[] Reserved = new byte[RESERVED_DATA_LENGTH];

        byte Flags;

        string DisplayContent;

        /// <returns> the cursorX
        ///         </returns>
        public byte GetCursorX()
        {
            return CursorX;
        }

        /// <param name="cursorX"> the cursorX to set </param>
        public void SetCursorX(byte cursorX)
        {
            this.CursorX = cursorX;
        }

        /// <returns> the cursorY
        ///         </returns>
        public byte GetCursorY()
        {
            return CursorY;
        }

        /// <param name="cursorY"> the cursorY to set </param>
        public void SetCursorY(byte cursorY)
        {
            this.CursorY = cursorY;
        }

        /// <returns> the cursorMode
        ///         </returns>
        public byte GetCursorMode()
        {
            return CursorMode;
        }

        /// <param name="cursorMode"> the cursorMode to set </param>
        public void SetCursorMode(byte cursorMode)
        {
            this.CursorMode = cursorMode;
        }

        /// <returns> the lineNumber
        ///         </returns>
        public byte GetLineNumber()
        {
            return LineNumber;
        }

        /// <param name="lineNumber"> the lineNumber to set </param>
        public void SetLineNumber(byte lineNumber)
        {
            this.LineNumber = lineNumber;
        }

        /// <returns> the lineContents
        ///         </returns>
        public byte[] GetLineContents()
        {
            // Returns the stored array itself, not a copy, so changes by the caller show up in
            // this object.
            return LineContents;
        }

        /// <param name="lineContents"> the lineContents to set </param>
        public void SetLineContents(byte[] lineContents)
        {
            this.LineContents = lineContents;
        }

        /// <returns> the reserved
        ///         </returns>
        public byte[] GetReserved()
        {
            return Reserved;
        }

        /// <param name="reserved"> the reserved to set </param>
        public void SetReserved(byte[] reserved)
        {
            this.Reserved = reserved;
        }

        /// <returns> the flags
        ///         </returns>
        public byte GetFlags()
        {
            return Flags;
        }

        /// <param name="flags"> the flags to set </param>
        public void SetFlags(byte flags)
        {
            this.Flags = flags;
        }

        /// <returns> the displayContent
        ///         </returns>
        public string GetDisplayContent()
        {
            return DisplayContent;
        }

        /// <param name="displayContent"> the displayContent to set </param>
        public void SetDisplayContent(string displayContent)
        {
            this.DisplayContent = displayContent;
        }
    }
}
