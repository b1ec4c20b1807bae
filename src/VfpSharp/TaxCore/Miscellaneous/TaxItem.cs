using System;

namespace VfpSharp.TaxCore.Miscellaneous;

/// <summary>
/// One tax line of an invoice as the fiscal server returns it.
/// </summary>
[Serializable]
public class TaxItem
{
    public string Label { get; set; }
    public string CategoryName { get; set; }
    public int CategoryType { get; set; }
    public double Rate { get; set; }
    public double Amount { get; set; }
}
