/*
 * Drives the registration form through scripted clicks and typing, then checks both the frames it
 * draws and what reaches a local registration service. Most form tests build their input from
 * Fill, which clicks into the Nome, Cognome and Email fields in turn and types a value, and then
 * append the Esegui click. The service at the url in Main.xml writes each request it receives to a
 * log, so a test can assert whether anything was sent. Other tests cover the setup failure without
 * XmlManager and how SoapManager turns a reply that is not a success into ReturnMessage.
 */
using System.Net;
using System.Text;
using System.Xml.Linq;
using UnityEngine;

public class RegistrationTests
{
    /// <summary>
    /// Click and type pairs: the clicks at y 94, 154 and 214 land inside the three text fields, so
    /// Skip(2) drops the Nome pair and Take(5) keeps everything but the email text.
    /// </summary>
    static readonly string[] Fill = { "click 600 94", "type Mario", "click 600 154", "type Rossi", "click 600 214", "type mario.rossi@example.com" };
    /// <summary>
    /// Lands inside the Esegui button drawn at 807 313 177 42 while the device list is closed.
    /// </summary>
    const string Esegui = "click 850 334";

    // The registration service stand-in at the url that Main.xml names.
    static RegistrationService Service(TextWriter log)
    {
        XElement main = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources/XML/Main.xml"));
        return new RegistrationService(main.Element("JalverelSoap").Attribute("url").Value, log);
    }

    [Fact]
    public void EseguiRegistersTheDeviceOnceThenShowsTheRefusal()
    {
        StringWriter log = new StringWriter();
        using (Service(log))
        {
            // Opens the device list at y 274 and picks the row drawn at 337, which is NeuroRiab,
            // before Esegui; the logged Dispositivo below depends on that choice.
            string[] input = Fill.Concat(new[] { "click 700 274", "click 700 358", Esegui }).ToArray();
            string done = Play.LastFrame(Play.Scene(input));
            Assert.Contains("window 362 284 300 200 Esito Operazione:\nlabel 368 344 288 25 Registrazione avvenuto con successo!", done);
            Assert.Contains("Nome=Mario, Cognome=Rossi, Email=mario.rossi@example.com, Dispositivo=NeuroRiab, Identifier="
                + SystemInfo.deviceUniqueIdentifier + ", deviceModel=" + SystemInfo.deviceModel, log.ToString());

            // Replaying the same input against the still running service must fail with code 1002,
            // because the first run already registered this device identifier.
            string refused = Play.LastFrame(Play.Scene(input));
            Assert.Matches("window \\d+ \\d+ \\d+ \\d+ Attenzione!\nlabel \\d+ \\d+ \\d+ \\d+ Errore:1002\\\\nIl device \\w+ è già registrato per NeuroRiab", refused);
        }
    }

    [Fact]
    public void EmptyNomeOrBadEmailSendsNothing()
    {
        StringWriter log = new StringWriter();
        using (Service(log))
        {
            // Without the Nome pair the form stops before sending and shows the Inserire il Nome
            // message.
            Assert.Contains("label 368 344 288 25 Inserire il Nome", Play.LastFrame(Play.Scene(Fill.Skip(2).Append(Esegui).ToArray())));

            // The email has no dotted domain after the at sign, so validation fails; the extra
            // click at 500 400 falls inside the message window.
            string badEmail = Play.Scene(Fill.Take(5).Concat(new[] { "type mario.rossi@example", Esegui, "click 500 400" }).ToArray());
            Assert.Contains("label 368 344 288 25 Inserire un indirizzo Email valido", badEmail);
            // The message is searched across all frames, while only the last frame must lack an
            // Attenzione! window.
            Assert.DoesNotContain("Attenzione!", Play.LastFrame(badEmail));
            // An empty log shows that neither refused form reached the service.
            Assert.Empty(log.ToString());
        }
    }

    [Fact]
    public void NoServiceShowsTheTransportError()
    {
        // No service is started here, so the request fails and the transport error text appears in
        // the Attenzione! window.
        Assert.Matches("Attenzione!\nlabel \\d+ \\d+ \\d+ \\d+ Connection refused", Play.LastFrame(Play.Scene(Fill.Append(Esegui).ToArray())));
    }

    [Fact]
    public void MissingXmlManagerShowsItsMessageAndNoForm()
    {
        // The scene is built without an XmlManager object, so Main must report the lookup failure
        // and draw no text fields.
        new GameObject("GuiManager").AddComponent<GuiManager>();
        new GameObject("SoapManager").AddComponent<SoapManager>();
        new GameObject("Main").AddComponent<Main>();
        string frame = Play.LastFrame(Play.Run());
        Assert.Contains("Could not find XmlManager", frame);
        Assert.DoesNotContain("textfield", frame);
    }

    [Theory]
    [InlineData("<br />\n<b>Fatal error</b>: servizio non disponibile", "<br />\n<b>Fatal error</b>: servizio non disponibile")]
    [InlineData("<RegistraDispositivoResponse><resultCode>1001</resultCode></RegistraDispositivoResponse>", "Errore:1001\n")]
    [InlineData("<RegistraDispositivoResponse><esito>1000</esito></RegistraDispositivoResponse>", "Errore:\n")]
    public void AReplyThatIsNoSuccessIsReported(string reply, string message)
    {
        // Each case serves one canned reply on a free local port; the listener answers a single
        // request and then closes the response.
        string url = "http://localhost:" + Play.FreePort() + "/";
        using HttpListener server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        Task.Run(async () =>
        {
            HttpListenerContext context = await server.GetContextAsync();
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(reply));
            context.Response.Close();
        });

        SoapManager soap = new GameObject("SoapManager").AddComponent<SoapManager>();
        SoapRequest request = new SoapRequest(url, "RegistraDispositivo");
        // With 1000 as the success code, the reply that carries 1000 under esito still yields
        // Errore: with an empty code, and a reply that is not XML becomes the message unchanged.
        request.expectedReturnValue = "1000";
        // ReturnMessage is read only after Play.Run has driven the queued request.
        Play.Job(() => soap.ExecSoapRequest(request));
        Play.Run();
        Assert.Equal(message, soap.ReturnMessage);
    }
}
