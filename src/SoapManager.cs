/*
 * Sends one SOAP request over Unity's WWW and reduces the reply to a message string.
 * ExecSoapRequest copies a request's URL, service name and parameters into fields, then
 * StartRequest builds the envelope through ToString, posts it and waits in RequestSync for up to
 * ten seconds. The outcome is stored as a SoapService that pairs the call with its parsed result.
 * ExecSoapRequest reads that entry and sets ReturnMessage to error text, an "Errore:" line, or
 * "OK". Service, the parameter queue and the timeout flag are shared fields, so one request must
 * finish before the next starts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

#region Public class
public class SoapParameter
{
    public string name = string.Empty;
    public string value = string.Empty;

    public SoapParameter(string name, string value)
    {
        this.name = name;
        this.value = value;
    }
}

public class SoapRequest
{
    public string url = string.Empty;
    public string service = string.Empty;
    public List<SoapParameter> parameters = new List<SoapParameter>();
    public string expectedReturnValue = string.Empty;

    public SoapRequest(string url, string service)
    {
        this.url = url;
        this.service = service;
    }
}
#endregion Public class

#region Private class
/// <summary>
/// Pairs an outgoing call with its result; the list holding these is cleared at the start of every
/// ExecSoapRequest.
/// </summary>
class SoapService
{
    public SoapCall call;
    public SoapResult result;
}

class SoapCall
{
    public XElement method;
    public string xmlRequest;

    public SoapCall(XElement method, string xmlRequest)
    {
        this.method = method;
        this.xmlRequest = xmlRequest;
    }
}

class SoapResult
{
    /// <summary>
    /// Holds a deferred query that reads the manager's Service field only when enumerated, so
    /// Service must not change before getResultOf runs.
    /// </summary>
    public IEnumerable<XElement> responseElements;
    public string soapError;
    public string xmlResponse;

    /// <summary>
    /// Searches the direct children of every matching response element. The string converts to a
    /// name without namespace, so only unqualified child names match. Returns null when the query
    /// was never set, as after an error.
    /// </summary>
    public XElement getResultOf(string result)
    {
        if (responseElements == null)
            return null;

        foreach (XElement element in responseElements.Elements())
        {
            if (element.Name == result)
                return element;
        }

        return null;
    }
}

#endregion Private class

public class SoapManager : MonoBehaviour
{
    #region Properties

    private string SoapUrl = string.Empty;
    private string Details = string.Empty;
    private string Service = string.Empty;

    private XNamespace soapenv = "http://schemas.xmlsoap.org/soap/envelope/";
    private XDocument request;
    private XElement envelop;
    private XElement body;
    private XElement method;
    /// <summary>
    /// Parameter elements queued by AddParameter; setXml moves them into the method element and
    /// empties the list, so the first build consumes them.
    /// </summary>
    private List<XElement> parameters = new List<XElement>();
    private List<SoapService> soapServices = new List<SoapService>();
    private XElement jalverelSoap = null;
    private string returnMessage = string.Empty;
    /// <summary>
    /// Set by RequestSync and read by StartRequest straight after it, marking a request that did
    /// not finish in time.
    /// </summary>
    private bool requestTimedOut = false;
    #endregion Properties

    #region Getter
    public XElement JalverelSoap
    {
        get { return jalverelSoap; }
        set { jalverelSoap = value; }
    }

    public string ReturnMessage
    {
        get { return returnMessage; }
    }
    #endregion Getter

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Builds a fresh declaration, envelope, body and method element on every call, so earlier
    /// requests leave nothing behind; the method element is named after Service in the envelope
    /// namespace.
    /// </summary>
    private void initDocument()
    {
        request = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
        envelop = new XElement(soapenv + "Envelope");
        envelop.Add(new XAttribute(XNamespace.Xmlns + "soap", soapenv));
        XNamespace xsiNS = "http://www.w3.org/2001/XMLSchema-instance";
        envelop.Add(new XAttribute(XNamespace.Xmlns + "xsi", xsiNS));
        XNamespace xsdNS = "http://www.w3.org/2001/XMLSchema";
        envelop.Add(new XAttribute(XNamespace.Xmlns + "xsd", xsdNS));

        body = new XElement(soapenv + "Body");
        method = new XElement(soapenv + Service);
    }

    private SoapService GetLastSoapService()
    {
        if (soapServices.Count == 0)
            return null;

        return soapServices.Last();
    }

    private void ResetSoapService()
    {
        soapServices.Clear();
    }

    private void AddParameter(string name, string _value)
    {
        XElement param = new XElement(name, _value);
        parameters.Add(param);
    }

	/// <summary>
	/// Nesting order matters: parameters into method, method into body, body into envelope,
	/// envelope into the document.
	/// </summary>
	private void setXml()
    {
        initDocument();
        foreach (XElement par in parameters)
            method.Add(par);
        parameters.Clear();

        body.Add(method);
        envelop.Add(body);
        request.Add(envelop);
	}
	
    private XDocument GetXml()
    {
        setXml();
        return request;
    }

    /// <summary>
    /// Rebuilds through setXml, so calling it consumes the queued parameters; a second call yields
    /// an envelope with an empty method element.
    /// </summary>
    public override string ToString()
    {
        setXml();
        return request.Declaration.ToString() + Environment.NewLine + envelop.ToString();
    }

    IEnumerator StartRequest()
    {
        SoapService soapService = new SoapService();

        string xmlRequest = ToString();

        soapService.call = new SoapCall(method, xmlRequest);

        Hashtable headers = new Hashtable();
        headers["Content-Type"] = "text/xml;";
        
        WWW request = new WWW(SoapUrl, Encoding.UTF8.GetBytes(xmlRequest), headers);

        // Resumes when the download completes or the 10-second limit passes, with requestTimedOut
        // telling which.
        yield return StartCoroutine(RequestSync(request, 10.0f));

        soapService.result = new SoapResult();

        // The checks run in order: timeout, transport error, error-page body. Each one records its
        // text and ends the coroutine before parsing.
        if(request == null || requestTimedOut)
        {
            soapService.result.soapError = "TimeOut";
            soapServices.Add(soapService);
            yield break;
        }

        if (request.error != null)
        {
            soapService.result.soapError = request.error;
            soapServices.Add(soapService);
            yield break;
        }

        // A reply starting with "<br />" is kept as error text without parsing.
        if (request.text.Length > 0 && request.text.StartsWith("<br />") )
        {
            soapService.result.soapError = request.text;
            soapServices.Add(soapService);
            yield break;
        }

        // A readable copy with each tag on its own line; parsing below uses the raw text.
        soapService.result.xmlResponse = request.text.Replace("><", ">\n<");

        string[] stringSeparators = new string[] { "[<!--]" };
        // Splits on the literal string "[<!--]" and parses the first non-empty piece.
        string[] splitted = request.text.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

        XDocument doc;
        try
        {
            doc =  XDocument.Parse(splitted[0]);
        }
        catch (XmlException ex)
        {
            soapService.result.soapError = ex.ToString();
            soapServices.Add(soapService);
            yield break;
        }
        
        // Matches by local name only, so with service "Check" any "CheckResponse" element
        // qualifies, whatever its namespace.
        soapService.result.responseElements =
                                        from e in doc.Descendants()
                                        where e.Name.LocalName == Service + "Response"
                                        select e;

        soapServices.Add(soapService);
    }

    /// <summary>
    /// Polls once per fixed update until the download is done or Time.time passes the deadline; on
    /// expiry it disposes the request and raises the shared flag.
    /// </summary>
    IEnumerator RequestSync(WWW request, float timeout)
    {
        requestTimedOut = false;
        float stop = Time.time + timeout;

        while (!request.isDone && stop > Time.time)
        {
            yield return new WaitForFixedUpdate();
        }

        if(!request.isDone)
        {
            request.Dispose();
            requestTimedOut = true;
        }
    }

    public IEnumerator ExecSoapRequest( SoapRequest r )
    {
        SoapUrl = r.url;
        ResetSoapService();
        Service = r.service;
        foreach( SoapParameter p in r.parameters )
            AddParameter(p.name, p.value);
        
        yield return StartCoroutine(StartRequest());

        SoapService soapService = GetLastSoapService();
                
        if (soapService != null && soapService.result != null)
        {
            if (soapService.result.soapError != null)
            {
                returnMessage = soapService.result.soapError;
                yield break;
            }
            
            XElement resultCode = soapService.result.getResultOf("resultCode");

            // A missing resultCode casts to null and never equals the expected text. With "1000"
            // expected, a code of "1000" gives "OK", while "2001" gives "Errore:2001", a newline
            // and the description.
            if ( (string)resultCode != r.expectedReturnValue)
            {
                XElement resultDescription = soapService.result.getResultOf("resultDescription");
                returnMessage = "Errore:" + (string)resultCode + "\n" + (string)resultDescription;
                yield break;
            }
        }
        returnMessage = "OK";
    }
}
