/*
 * Mirrors a two-line remote display on the page and forwards six navigation buttons to the shared
 * AgRemotePacketParser. The constructor gives the parser a delegate. Each display packet that
 * arrives through it replaces one line's text, moves the block cursor and rebuilds a debug string.
 * The page supplies the width of one cursor cell through UpdateBlockCursorWidth. It reads the
 * cursor line and mode through GetCursorLine and GetCursorMode when the cursor's visibility
 * changes.
 */
using System;
using System.Windows.Input;
using Shifter.Parser;
using Shifter.Tsip;
using Shifter.Util;
using ShifterApp.Translation;

namespace Shifter.ViewModels
{
    class RDIPageViewModel : TBBasePageViewModel
    {
        /// <summary>
        /// The page shows these two lines until the first display packet arrives.
        /// </summary>
        public string _DisplayLineOne = "No Response";
        public string _DisplayLineTwo = "Received";
        public string _DebugData = "";
        public string debugLineOne;
        public string debugLineTwo;
        private bool _IsCursorVisible;
        /// <summary>
        /// A cursor mode equal to this value hides the cursor; any other mode shows it.
        /// </summary>
        private const byte EMPTY = 0x00;
        public const byte BLOCK_CURSOR = 0x01;
        /// <summary>
        /// Line numbers as carried in a display packet; packets with any other number are ignored.
        /// </summary>
        const byte LINE_ONE = 0x00;
        const byte LINE_TWO = 0x01;
        int _CursorLine = 1;
        private int CursorMode;
        /// <summary>
        /// Width of one character cell. It stays zero until UpdateBlockCursorWidth is called, so
        /// the offset is then only 0.2 per column.
        /// </summary>
        private double _CursorWidth;
        private double _TranslationX;

        public ICommand EnterCommand { get; }
        public ICommand EscCommand { get; }
        public ICommand LeftCommand { get; }
        public ICommand UpCommand { get; }
        public ICommand DownCommand { get; }
        public ICommand RightCommand { get; }
        delegate void DisplayContentDelegate(TSIPRDIDisplayContent content);
        DisplayContentDelegate displayContentDelegate;
        public RDIPageViewModel()
        {
            EnterCommand = new Microsoft.Maui.Controls.Command(EnterButtonPressed);
            EscCommand = new Microsoft.Maui.Controls.Command(EscButtonPressed);
            LeftCommand = new Microsoft.Maui.Controls.Command(LeftButtonPressed);
            UpCommand = new Microsoft.Maui.Controls.Command(UpButtonPressed);
            DownCommand = new Microsoft.Maui.Controls.Command(DownButtonPressed);
            RightCommand = new Microsoft.Maui.Controls.Command(RightButtonPressed);
            displayContentDelegate = new DisplayContentDelegate(DisplayContentFromShifter);
            AgRemotePacketParser.Instance.Initialize(displayContentDelegate);
        }

        /// <summary>
        /// Progress is dismissed for every packet, including one with an invalid line. An invalid
        /// line then returns before the cursor or debug text change.
        /// </summary>
        void DisplayContentFromShifter(TSIPRDIDisplayContent content)
        {
            DismissProgress();
            int lineNum = content.GetLineNumber();
            if (lineNum == LINE_ONE)
            {
                String lineContent = content.GetDisplayContent();
                // Removing NUL characters makes the line length count only the stored text, and
                // the cursor clamp below relies on that length.
                lineContent = lineContent.Replace("\0", "");
                DisplayLineOne = lineContent;
                debugLineOne = "Line No : " + content.GetLineNumber() + " X: " + content.GetCursorX() + " Y: " + content.GetCursorY();
            }
            else if (lineNum == LINE_TWO)
            {
                String lineContent = content.GetDisplayContent();
                lineContent = lineContent.Replace("\0", "");
                DisplayLineTwo = lineContent;
                debugLineTwo = "\nLine No : " + content.GetLineNumber() + " X: : " + content.GetCursorX() + " Y: " + content.GetCursorY();
            }
            else //invalid line
                return;
            if (content.GetCursorMode() != EMPTY)
            {
                // Example: line text "MENU" (length 4) with X of 7 is clamped to column 3.
                int cursorStopX = Convert.ToInt32(content.GetCursorX());
                int cursorStopY = Convert.ToInt32(content.GetCursorY());
                // A cursor past the end of the text is moved to the last character, or to the first
                // column when the text is empty.
                if (lineNum == LINE_ONE && Convert.ToInt32(content.GetCursorX()) >= DisplayLineOne.Length)
                {
                    cursorStopX = Math.Max(DisplayLineOne.Length - 1, 0);
                }
                else if (lineNum == LINE_TWO && Convert.ToInt32(content.GetCursorX()) >= DisplayLineTwo.Length)
                {
                    cursorStopX = Math.Max(DisplayLineTwo.Length - 1, 0);
                }
                // The offset is column times cell width plus 0.2 per column. Example: width 10 and
                // column 3 give 30 + 0.6 = 30.6.
                TranslationX = cursorStopX * (_CursorWidth) + (cursorStopX * 0.2);
                // The cursor line comes from the packet's Y value, not from its line number.
                _CursorLine = cursorStopY;
                CursorMode = Convert.ToInt32(content.GetCursorMode());
                // Shown last: the page starts the blink on this change and reads the mode then.
                IsCursorVisible = true;
            }
            else
            {
                IsCursorVisible = false;
            }
            // The debug text for line two starts with a newline, so the combined text shows the
            // two lines one above the other.
            DebugData = debugLineOne + debugLineTwo;
        }

        /// <summary>
        /// This raises no notification, so a new width takes effect only with the next display
        /// packet.
        /// </summary>
        public void UpdateBlockCursorWidth(double width)
        {
            _CursorWidth = width;
        }
            public double TranslationX
        {
            get => _TranslationX;
            set
            {
                _TranslationX = value;
                OnPropertyChanged(nameof(TranslationX));
            }
        }
        public int GetCursorLine()
        {
            return _CursorLine;
        }

        public bool IsCursorVisible
        {
            get => _IsCursorVisible;
            set
            {
                _IsCursorVisible = value;
                OnPropertyChanged(nameof(IsCursorVisible));
            }
        }

        /// <summary>
        /// Each button command only passes the press to the parser. The shown text changes only
        /// when the parser delivers new display content.
        /// </summary>
        private void EnterButtonPressed()
        {
            AgRemotePacketParser.Instance.EnterButtonPressed();
        }

        private void EscButtonPressed()
        {
            AgRemotePacketParser.Instance.EscButtonPressed();
        }

        private void LeftButtonPressed()
        {
            AgRemotePacketParser.Instance.LeftButtonPressed();
        }

        private void UpButtonPressed()
        {
            AgRemotePacketParser.Instance.UpButtonPressed();
        }

        private void DownButtonPressed()
        {
            AgRemotePacketParser.Instance.DownButtonPressed();
        }

        private void RightButtonPressed()
        {
            AgRemotePacketParser.Instance.RightButtonPressed();
        }

        public int GetCursorMode()
        {
            return CursorMode;
        }

        public string DisplayLineOne
        {
            get => _DisplayLineOne;
            // Raises the notification on every set, even when the text is unchanged.
            set
            {
                _DisplayLineOne = value;
                OnPropertyChanged(nameof(DisplayLineOne));
            }
        }
        public string DisplayLineTwo
        {
            get => _DisplayLineTwo;
            set
            {
                _DisplayLineTwo = value;
                OnPropertyChanged(nameof(DisplayLineTwo));
            }
        }
        public string DebugData
        {
            get => _DebugData;
            set
            {
                _DebugData = value;
                OnPropertyChanged(nameof(DebugData));
            }
        }
    }
}
