using System;
using System.IO;
using VfpSharp.TaxCore.Fiskalizacija;
using VfpSharp.VfpData;

// Does what a Visual FoxPro program would: JSON to a DBF and back, a tab-delimited file, and an
// invoice list serialized to JSON. The files go to the folder given, or to the current one.
string folder = args.Length > 0 ? args[0] : ".";
Directory.CreateDirectory(folder);
string dbf = Path.Combine(folder, "artikli.dbf");

VfpDataHelper.JsonToDbf("[{\"sifra\":\"A1\",\"naziv\":\"Šećer\",\"cena\":120.50,\"aktivan\":true}," +
                        "{\"sifra\":\"B2\",\"naziv\":\"Čaj\",\"cena\":89.99,\"aktivan\":false}]", dbf);
string json = VfpDataHelper.DbfToJson(dbf, null, true);
Console.WriteLine($"{dbf}:\n{json}");

string tab = Path.Combine(folder, "artikli.txt");
VfpDataHelper.JsonToTabDelimitedFile(json, tab);
Console.WriteLine($"{tab}:\n{File.ReadAllText(tab)}");

var invoices = new Invoices();
Invoice invoice = invoices.AddInvoice("AB12CD34-AB12CD34-1");
invoice.Items.Add(new Article { Name = "Šećer", Quantity = 2, UnitPrice = 120.50, TotalAmount = 241 });
invoice.TotalAmount = 241;
string invoicesFile = Path.Combine(folder, "racuni.json");
invoices.SerializeToFile(invoicesFile);
Console.WriteLine($"{invoicesFile}:\n{File.ReadAllText(invoicesFile)}");
