/*
 * Holds one line of a fiscal invoice, serialized as "Item" in both JSON and XML. Two items are
 * equal when GTIN, name, quantity, unit price and total all match, and the hash code combines
 * those same five values so equal items hash alike; Labels play no part in either.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace VfpSharp.TaxCore.Fiskalizacija;

[Serializable]
[JsonObject( Title = "Item" )]
[XmlType( TypeName = "Item" )]
public class Article : IEquatable<Article>
{
    public string GTIN
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public double Quantity
    {
        get;
        set;
    }

    public List<string> Labels
    {
        get;
        set;
    }

    public double UnitPrice
    {
        get;
        set;
    }

    public double TotalAmount
    {
        get;
        set;
    }

    public override bool Equals( object obj )
    {
        return Equals( obj as Article );
    }

    /// <summary>
    /// Quantities and prices are compared exactly, so 2.0 and 2.0000001 make different items.
    /// </summary>
    public bool Equals( Article other )
    {
        return other != null && GTIN == other.GTIN && Name == other.Name && Quantity == other.Quantity &&
               UnitPrice == other.UnitPrice && TotalAmount == other.TotalAmount;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine( GTIN, Name, Quantity, UnitPrice, TotalAmount );
    }
}
