/*
 * Extends MAUI's Entry handler with one more mapping. The new mapper is built on the base Entry
 * Mapper, so every Entry property keeps its usual mapping, and changes to ActionLabel are also
 * sent to MapActionLabel.
 */
using Microsoft.Maui.Handlers;
using Shifter.Controls;

namespace ShifterApp.Platforms.Utils
{
    /// <summary>
    /// Entry handler for TBPlusEntry: the keyboard's action key shows the entry's ActionLabel.
    /// </summary>
    public class TBPlusEntryHandler : EntryHandler
    {
        public static IPropertyMapper<TBPlusEntry, TBPlusEntryHandler> TBPlusEntryMapper = new PropertyMapper<TBPlusEntry, TBPlusEntryHandler>(Mapper)
        {
            [nameof(TBPlusEntry.ActionLabel)] = MapActionLabel
        };

        public TBPlusEntryHandler() : base(TBPlusEntryMapper)
        {
        }

        /// <summary>
        /// The platform view is cast to TextView, and the label is set together with the Done
        /// action id, so the key shows the text but still acts as Done.
        /// </summary>
        static void MapActionLabel(TBPlusEntryHandler handler, TBPlusEntry entry)
        {
            ((global::Android.Widget.TextView)handler.PlatformView).SetImeActionLabel(entry.ActionLabel, global::Android.Views.InputMethods.ImeAction.Done);
        }
    }
}
