/*
 * Name and value string pair implementing ISetting.
 */
namespace RalneNix.Models;

public class Setting : ISetting
{
    public string Name { get; set; } = default!;

    public string Value { get; set; } = default!;
}
