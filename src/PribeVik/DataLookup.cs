using System.Collections.Generic;

/// <summary>
/// The table of the plug-in's literals, looked up by key
/// </summary>
static class DataLookup
{
    private static readonly Dictionary<int, string> values = new Dictionary<int, string>
    {
        { 38474, "PribeVik.loc" },
        { 38653, "standard" },
        { 46689, "0.00" },
        { 46692, "0.000" },
        { 46704, "0" },
        { 46709, "N" },
        { 46714, "°" },
        { 46717, "0.0" },
        { 46719, "'" },
        { 46848, "PribeVik" },
        { 46865, "Pick the part to unfold" },
        { 46908, "Pick the position of the unfolded part" },
        { 46990, "THICKNESS" },
        { 46999, "The plate profile is not valid" },
        { 47009, "LV" },
        { 47015, "LEVEL" },
        { 47017, "RECTANGLE" },
        { 47031, "PL4*4" },
        { 47035, "NEIGHBOUR" },
        { 47041, "B" },
        { 47045, "SEAM" },
        { 47047, "*" },
        { 47062, "PROFILE_TYPE" },
        { 47077, "1.0" },
        { 47083, "BlOpCl" },
        { 47084, "PL10*10" }
    };

    public static string GetValue(int key)
    {
        return values[key];
    }
}
