/*
 * Holds one process-wide IDatabase. Callers register it through SetInstance, and Instance returns
 * null until they do.
 */
using Microsoft.Maui.Controls;

namespace Shifter.Database
{
    public static class EquipmentDatabase
    {
        private static IDatabase _instance;

        public static IDatabase Instance
        {
            get
            {
                return _instance;
            }
        }

        public static void SetInstance(IDatabase instance)
        {
            _instance = instance;
        }
    }
}
