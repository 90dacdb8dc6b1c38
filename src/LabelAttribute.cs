using System;

// A display label on an enum member ([Label("power_coin")] on GoeStageInfoBase's POWER_TYPE): only read as data.
[AttributeUsage(AttributeTargets.Field)]
public class LabelAttribute : Attribute
{
    public readonly string Label;

    public LabelAttribute(string label)
    {
        Label = label;
    }
}
