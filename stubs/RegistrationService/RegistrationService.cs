// Stand-in of the SOAP registration service, which can't be had here. It answers the operation in
// the SOAP Body with <OPERATIONResponse> holding resultCode and resultDescription: 1000 when it
// stores the registration (kept in memory, and printed), another code when a required field is
// empty or that Identifier is already registered for that Dispositivo.
using System.Net;
using System.Text;
using System.Xml.Linq;

public class RegistrationService : IDisposable
{
    static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
    readonly HttpListener listener = new HttpListener();
    readonly HashSet<string> registered = new HashSet<string>();
    readonly TextWriter log;

    public RegistrationService(string url, TextWriter log)
    {
        this.log = log;
        listener.Prefixes.Add(new Uri(url).GetLeftPart(UriPartial.Authority) + "/");
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context = await listener.GetContextAsync();
            XElement operation = XDocument.Load(context.Request.InputStream).Descendants(soap + "Body").Elements().First();
            (string code, string description) = Register(operation);
            XElement reply = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap),
                new XElement(soap + "Body", new XElement(operation.Name.LocalName + "Response",
                    new XElement("resultCode", code), new XElement("resultDescription", description))));
            byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + reply.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    (string, string) Register(XElement operation)
    {
        string Value(string name) => operation.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? string.Empty;
        foreach (string name in new[] { "Nome", "Cognome", "Email", "Dispositivo", "Identifier" })
            if (Value(name).Length == 0)
                return ("1001", "Campo obbligatorio mancante: " + name);
        if (!registered.Add(Value("Identifier") + "\n" + Value("Dispositivo")))
            return ("1002", "Il device " + Value("Identifier") + " è già registrato per " + Value("Dispositivo"));
        log.WriteLine("Registrazione: " + string.Join(", ", operation.Elements().Select(e => e.Name.LocalName + "=" + e.Value)));
        return ("1000", "Registrazione effettuata");
    }

    public void Dispose()
    {
        listener.Close();
    }
}
