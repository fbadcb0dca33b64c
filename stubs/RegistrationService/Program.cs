// Starts the registration service stand-in at the url given, or else at the one in Main.xml.
using System.Xml.Linq;

string url = args.Length > 0 ? args[0]
    : XElement.Load(Path.Combine(AppContext.BaseDirectory, "Main.xml")).DescendantsAndSelf("JalverelSoap").First().Attribute("url").Value;
using RegistrationService service = new RegistrationService(url, Console.Out);
Console.WriteLine("In ascolto su " + url);
Thread.Sleep(Timeout.Infinite);
