/*
 * Describes one landing-page menu entry: its icon, numeric id, title and the Type it targets.
 */
using System;
using Shifter.Util;

namespace Shifter.Models;

public class LandingPageMenuItem
{
    public TabsFontIconSymbols FontIcon { get; set; }
    public int Id { get; set; }
    public string Title { get; set; }
    public Type TargetType { get; set; }
}
