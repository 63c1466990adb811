/*
 * Holds log text and a layout visibility flag that starts visible.
 */
using System;

namespace Shifter.ViewModels
{
    class UpdateLogsPageViewModel
    {
        public String LogDetails { get; set; }
        public bool LogsLayoutVisibility { get; set; } = true;
    }
}
