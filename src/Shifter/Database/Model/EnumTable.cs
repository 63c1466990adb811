/*
 * Wraps an enum member as an Id, Name and localized Label so that lists can show labels and map a
 * chosen label back to the enum value. The label comes from the ICommonUtil service.
 */
using Shifter.DependencyInterface;
using ShifterApp.Helpers;

namespace Shifter.Database.Model;

public class EnumTable
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? Label { get; set; }
    public object? Type { get; set; }

    public EnumTable(System.Type type, string? name)
    {
        Type = type;
        // The name must be a member name of the given enum type; a null name is parsed as an empty
        // string.
        Id = (int)Enum.Parse(type, name ?? "");
        Name = name;
        ICommonUtil? CommonUtil = ServiceHelper.GetService<ICommonUtil>();
        Label = CommonUtil.GetLabel(type, name);
    }

    public static string[] ConvertString(List<EnumTable> enumTables)
    {
        string[] result = new string[enumTables.Count];
        int i = 0;
        foreach (var item in enumTables)
        {
            result[i++] = item.Label;
        }
        // Sorting means positions no longer follow enumTables; for example, labels Tractor and
        // Combine become [Combine, Tractor], so GetEnum looks values up by label.
        Array.Sort(result);
        return result;
    }

    public static object? GetEnum(List<EnumTable> enumTables, string? name)
    {
        foreach (EnumTable item in enumTables)
        {
            // Matching uses the display Label, not Name; the first match wins, and null is
            // returned when none match.
            if (item.Label.Equals(name))
            {
                return ConvertToEnumClass(item.Type as Type, item.Name);
            }
        }
        return null;
    }


    public static object? ConvertToEnumClass(Type? type, string? value)
    {
        object? target = null;

        try
        {
            // Parse failures are logged and yield null instead of propagating.
            target = Enum.Parse(type, value);
        }
        catch (ArgumentException e)
        {
            var fileLogger = ServiceHelper.GetService<IFileLogger>();
            fileLogger.LogAndFlush(e);
        }

        return target;
    }
}
