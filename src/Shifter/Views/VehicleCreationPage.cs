/*
 * Partial page class that holds the unit symbols for meters and degrees and an enum naming the
 * vehicle creation steps.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using Shifter.Models;
using Shifter.ViewModels;
using System.Numerics;

namespace Shifter.Views
{
    public partial class VehicleCreationPage : TBBasePage
    {
        /// <summary>
        /// Vehicle type selection delegate
        /// </summary>
        /// <param name="isSelected">Whether the vehicle type selected</param>
        private delegate void SelectVehicleDelegate(bool isSelected);

        /// <summary>
        /// Unit symbols for meters and degrees, shared as static fields.
        /// </summary>
        public static string METER = "m";
        public static string DEGREE = "°";
        /// <summary>
        /// Members get implicit values 0 through 4 in declaration order, from VEHICLE_TYPE to
        /// SUMMARY.
        /// </summary>
        public enum PAGES
        {
            VEHICLE_TYPE,
            GUIDANCE,
            ANTENNA,
            MEASUREMENTS,
            SUMMARY
        }
    }
}
