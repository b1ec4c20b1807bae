/*
 * Tests Invoices and Invoice: adding invoices, JSON round trips through a file and a string,
 * equality with and without the invoice number, and the Latin forms of Cyrillic fields.
 */
using System.Collections.Generic;
using System.IO;
using VfpSharp.Serijalizacija;
using VfpSharp.TaxCore.Fiskalizacija;
using VfpSharp.TaxCore.Miscellaneous;
using Xunit;

namespace VfpSharp.Tests;

public class InvoicesTests
{
    /// <summary>
    /// One invoice with one item, one tax line and one payment, with Cyrillic text so the round
    /// trip checks non-ASCII characters too.
    /// </summary>
    private static Invoices Sample()
    {
        var invoices = new Invoices();
        Invoice invoice = invoices.AddInvoice("AB12-CD34-7");
        invoice.Cashier = "Марко";
        invoice.DateAndTimeOfPos = "2024-03-01T13:45:10";
        invoice.TotalAmount = 241;
        invoice.Items.Add(new Article { GTIN = "860", Name = "Šećer", Quantity = 2, UnitPrice = 120.5, TotalAmount = 241, Labels = new List<string> { "Ђ" } });
        invoice.TaxItems.Add(new TaxItem { Label = "Ђ", CategoryName = "ECAL", CategoryType = 0, Rate = 20, Amount = 40.17 });
        invoice.Payments.Add(new Payment { Amount = 241, PaymentType = PaymentType.NUMBER_1 });
        return invoices;
    }

    [Fact]
    public void AddInvoiceAppendsAndReturnsIt()
    {
        var invoices = new Invoices();
        invoices.AddInvoice("1");
        Invoice second = invoices.AddInvoice("2");
        Assert.Same(second, invoices[1]);
        Assert.Equal("2", second.InvoiceNumber);
        Assert.Empty(second.Items);
    }

    [Fact]
    public void FileRoundTripKeepsItemsTaxItemsAndPayments()
    {
        string file = Path.GetTempFileName();
        Invoices invoices = Sample();
        string json = invoices.SerializeToFile(file);
        Assert.Equal(json, File.ReadAllText(file));
        Assert.Equal(json, invoices.Serialize());

        // Reading with null as the provider and with an explicit InvoicesJsonSerializerProvider
        // must give the same invoice.
        Invoice back = Assert.Single(Invoices.DeserializeFromFile(file, null));
        Invoice fromText = Assert.Single(Invoices.Deserialize(json, new InvoicesJsonSerializerProvider<Invoices>()));
        File.Delete(file);
        foreach (Invoice invoice in new[] { back, fromText })
        {
            Assert.Equal("Марко", invoice.Cashier);
            // The deserialized items are new objects, so this comparison rests on Article
            // equality.
            Assert.Equal(invoices[0].Items, invoice.Items);
            Assert.Equal("Ђ", Assert.Single(invoice.Items).Labels[0]);
            TaxItem tax = Assert.Single(invoice.TaxItems);
            Assert.Equal(("Ђ", "ECAL", 20.0, 40.17), (tax.Label, tax.CategoryName, tax.Rate, tax.Amount));
            Payment payment = Assert.Single(invoice.Payments);
            Assert.Equal((241.0, PaymentType.NUMBER_1), (payment.Amount, payment.PaymentType));
        }
    }

    [Fact]
    public void EqualityByNumberAndWithoutIt()
    {
        Invoice a = Sample()[0];
        Invoice b = Sample()[0];
        b.InvoiceNumber = "other";
        // Equality goes by InvoiceNumber alone, so an invoice with the same number and nothing
        // else equals a full one. EqualsNoId compares the other fields instead.
        Assert.NotEqual(a, b);
        Assert.True(a.EqualsNoId(b));
        b.TotalAmount = 1;
        Assert.False(a.EqualsNoId(b));
        Assert.Equal(a, new Invoice { InvoiceNumber = "AB12-CD34-7" });
        // With Cashier null, EqualsNoId is false even for the same object.
        a.Cashier = b.Cashier = null;
        Assert.False(a.EqualsNoId(a));
    }

    [Fact]
    public void LatinFormsOfCyrillicFields()
    {
        var invoice = new Invoice { InvoiceCounter = "12/34ПП", TransactionType = "Продаја", InvoiceType = "Промет" };
        Assert.Equal(("12/34PP", "Prodaja", "Promet"), (invoice.InvoiceCounterLat, invoice.TransactionTypeLat, invoice.InvoiceTypeLat));
        invoice.InvoiceType = "Љубав Њива Џеп ђак ШЋ";
        Assert.Equal("Ljubav Njiva Džep đak ŠĆ", invoice.InvoiceTypeLat);
        invoice.InvoiceType = null;
        // A null field gives a null Latin form, not an empty string.
        Assert.Null(invoice.InvoiceTypeLat);
    }
}
