/*
 * Registers this device with a remote SOAP service through a small form. Start adds the form
 * fields to the shared GuiManager, then reads the service URL and service name from Main.xml and
 * finds the SoapManager. If any of these is missing, setup stops, stores an error text and raises
 * the message window. Pressing the run button validates the fields; a coroutine then sends the
 * form values and SystemInfo device data and waits for SoapManager's reply. OnGUI draws the modal
 * message window while activateMessage is set, showing setup errors, validation errors or the
 * service outcome until OK is pressed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;

public class Main : MonoBehaviour{

    public GuiManager gui = null;
	public SoapManager soap = null;
    /// <summary>
    /// The fields are kept so EseguiCallback and EseguiRichiesta can read what the user entered
    /// through CurrentValue.
    /// </summary>
    private GuiManager.GuiType Nome;
    private GuiManager.GuiType Cognome;
    private GuiManager.GuiType Email;
    private GuiManager.GuiType Dispositivo;
    private GuiManager.GuiType Esegui;

    private string deviceInfo = string.Empty;

    /// <summary>
    /// Filled from Main.xml attributes in Start and left null if setup stops before them;
    /// EseguiRichiesta reads their Value.
    /// </summary>
    private XAttribute url = null;
    private XAttribute service = null;
    /// <summary>
    /// Fetched once in Start and passed to both ModalWindow and FocusWindow so they address the
    /// same window.
    /// </summary>
    private static int GUIWindowID;
    /// <summary>
    /// Recomputed before each message and overwritten by GUI.ModalWindow every pass, so a dragged
    /// window keeps its position.
    /// </summary>
    private Rect messageRect = new Rect();
    private Vector2 scrollMessage = new Vector2();
    /// <summary>
    /// While true, OnGUI draws the modal message; only the OK button in messageWindow clears it.
    /// </summary>
    private bool activateMessage = false;
    private string msg;
    /// <summary>
    /// Alignment and title of the current message; long service replies switch the anchor to
    /// UpperLeft.
    /// </summary>
    private TextAnchor msgAnchor = TextAnchor.MiddleCenter;
    private string msgTitle = "Attenzione!";
    private Texture2D text = null;

    private Texture2D logoJalverel = null;

    // Use this for initialization
    void Start ()
    {
        // Centers a 300 by 200 window: on an 800 by 600 screen it starts at x 250, y 200.
        messageRect = new Rect(Screen.width/2 - 150, Screen.height/2 - 100, 300, 200);

        GameObject go = GameObject.Find("GuiManager");
        // Each failed lookup in Start sets msg and activateMessage and returns, so the line that
        // sets gui.enabled to true at the end is never reached.
        if (go == null)
        {
            msg = "Could not find GuiManager";
            activateMessage = true;
            return;
        }
        gui = go.GetComponent<GuiManager>();
        gui.windowMargin.top = 60;
        GUIWindowID = GuiManager.GetWindowID();

        Nome = new GuiManager.GuiType(GuiManager.guiType.Text, string.Empty, "Nome");
        gui.guiList.Add(Nome);

        Cognome = new GuiManager.GuiType(GuiManager.guiType.Text, string.Empty, "Cognome");
        gui.guiList.Add(Cognome);

        Email = new GuiManager.GuiType(GuiManager.guiType.Text, string.Empty, "Email");
        gui.guiList.Add(Email);

        // The second argument matches the first list entry; this combo's CurrentValue is sent as
        // the Dispositivo parameter.
        Dispositivo = new GuiManager.GuiType(GuiManager.guiType.Combo, "PDiagnoseAnalyser", "Scegli il Dispositivo");
        List<string> items = new List<string>();
        items.Add("PDiagnoseAnalyser");
        items.Add("NeuroRiab");
        items.Add("PD-MotionMonitor");
        items.Add("Finger Tapping Analyzer");
        items.Add("Movement Time Analyzer");
        items.Add("PD-ADLMonitor");
        items.Add("Daily Living Related");
		items.Add("FOGReducer");
        Dispositivo.GuiComboList(items);
        gui.guiList.Add(Dispositivo);

        Esegui = new GuiManager.GuiType(GuiManager.guiType.Button, "Esegui", string.Empty);
        // The button only triggers validation; no network call happens until every check passes.
        Esegui.Callback = EseguiCallback;
        gui.guiList.Add(Esegui);

        // Lists the same SystemInfo values that EseguiRichiesta sends, so the user sees what will
        // be registered.
        deviceInfo = "Premendo il pulsante 'Esegui' verrà registrato il seguente device:" +
            "\n\tID = " + SystemInfo.deviceUniqueIdentifier +
            "\n\tModel = " + SystemInfo.deviceModel +
            "\n\tName = " + SystemInfo.deviceName +
            "\n\tType = " + SystemInfo.deviceType +
            "\n\tOperatingSystem = " + SystemInfo.operatingSystem +
            "\n\tGraphicsName = " + SystemInfo.graphicsDeviceName +
            "\n\tName = " + SystemInfo.graphicsDeviceVersion;

        // The 160 passed last is the label height, tall enough for the eight-line
        // device summary.
        gui.guiList.Add(new GuiManager.GuiType(GuiManager.guiType.Label,
                                                deviceInfo,
                                                deviceInfo,
                                                160));

        GuiManager.GuiType esci = new GuiManager.GuiType(GuiManager.guiType.Button, "Esci dalla registrazione", string.Empty);
        esci.Width = 0.3f;
        esci.Callback = EsciCallback;
        gui.guiList.Add(esci);

        // Resources.Load returns null when the texture is absent, and drawLogo then draws nothing.
        logoJalverel = Resources.Load("Textures/JalverelLogo", typeof(Texture2D)) as Texture2D;

        text = new Texture2D(1, 1);
        text.SetPixel(0, 0, new Color(0.7f, 0, 0, 0.5f));
        text.Apply();

        go = GameObject.Find("XmlManager");

        if (go == null)
        {
            msg = "Could not find XmlManager";
            activateMessage = true;
            return;
        }

        XmlManager xmlManager = go.GetComponent<XmlManager>();

        // Each missing level (file, element, url attribute, service attribute) stops setup with
        // its own message.
        XElement xmlFile = xmlManager.LoadXML("Main.xml", true);
        if (xmlFile == null)
        {
            msg = "Could not find Main.xml";
            activateMessage = true;
            return;
        }

        XElement jalverelSoap = xmlManager.getElementFromRoot(xmlFile, "JalverelSoap");
        if (jalverelSoap == null)
        {
            msg = "JalverelSoap == null";
            activateMessage = true;
            return;
        }
                    
        url = jalverelSoap.Attribute("url");
        if (url == null)
        {
            msg = "JalverelSoap.url == null";
            activateMessage = true;
            return;
        }

        service = jalverelSoap.Attribute("service");
        if (service == null)
        {
            msg = "JalverelSoap.registerService == null";
            activateMessage = true;
            return;
        }

        go = GameObject.Find("SoapManager");
        if (go == null)
        {
            msg = "Could not find SoapManager";
            activateMessage = true;
            return;
        }

        soap = go.GetComponent<SoapManager>();

        gui.enabled = true;
    }

    /// <summary>
    /// Each later check overwrites msg, so only the last failing check is shown; an empty Email
    /// also fails EmailTest, so the invalid-address text is the one reported.
    /// </summary>
    public void EseguiCallback()
    {
        msg = string.Empty;
        if (Nome.CurrentValue.Length == 0)
            msg = "Inserire il Nome";
        if (Cognome.CurrentValue.Length == 0)
            msg = "Inserire il Cognome";
        if (Email.CurrentValue.Length == 0)
            msg = "Inserire l'Email";
        if (Email.CurrentValue.Length == 0)
            msg = "Inserire l'Email";
        if(!EmailTest(Email.CurrentValue))
            msg = "Inserire un indirizzo Email valido";
        
        if( msg.Length > 0)
        {
            // Geometry, anchor and title are reset because a previous long service reply may have
            // widened the window and set UpperLeft.
            messageRect = new Rect(Screen.width / 2 - 150, Screen.height / 2 - 100, 300, 200);
            msgAnchor = TextAnchor.MiddleCenter;
            msgTitle = "Attenzione!";
            activateMessage = true;
            return;
        }

        // Runs as a coroutine because the SOAP exchange spans many frames.
        StartCoroutine(EseguiRichiesta());
    }

    /// <summary>
    /// ReturnMessage is "OK" only when the reply's resultCode equals the expected "1000"; anything
    /// else is shown as the error text SoapManager produced.
    /// </summary>
    IEnumerator  EseguiRichiesta()
    {
        SoapRequest richiesta = new SoapRequest(url.Value, service.Value);
        richiesta.expectedReturnValue = "1000";
        richiesta.parameters.Add(new SoapParameter("Nome", Nome.CurrentValue));
        richiesta.parameters.Add(new SoapParameter("Cognome", Cognome.CurrentValue));
        richiesta.parameters.Add(new SoapParameter("Email", Email.CurrentValue));
        richiesta.parameters.Add(new SoapParameter("Dispositivo", Dispositivo.CurrentValue));

        //Device info
        richiesta.parameters.Add(new SoapParameter("Identifier", SystemInfo.deviceUniqueIdentifier));
        richiesta.parameters.Add(new SoapParameter("deviceModel", SystemInfo.deviceModel));
        richiesta.parameters.Add(new SoapParameter("deviceName", SystemInfo.deviceName));
        richiesta.parameters.Add(new SoapParameter("deviceType", SystemInfo.deviceType.ToString()));
        richiesta.parameters.Add(new SoapParameter("operatingSystem", SystemInfo.operatingSystem));
        richiesta.parameters.Add(new SoapParameter("graphicsName", SystemInfo.graphicsDeviceName));
        richiesta.parameters.Add(new SoapParameter("graphicsVersion", SystemInfo.graphicsDeviceVersion));

        // Waiting on the nested coroutine means ReturnMessage is read only after the request
        // completed, failed or timed out.
        yield return StartCoroutine(soap.ExecSoapRequest(richiesta));

        if (soap.ReturnMessage == "OK")
        {
            msgTitle = "Esito Operazione:";
            msg = "Registrazione avvenuto con successo!";
        }
        else
        {
            msgTitle = "Attenzione!";
            msg = soap.ReturnMessage;
        }

        // SoapManager passes through a reply beginning with "<br />" as error text, so those tags
        // are removed before display.
        msg = msg.Replace("<br />", string.Empty);

        msgAnchor = TextAnchor.MiddleCenter;
        int width = 300;
        // Messages over 64 characters get a window 90% of the screen wide with left-aligned text:
        // on a 1000-pixel screen the width becomes 900 and x becomes 500 - 450 = 50.
        if (msg.Length > 64)
        {
            width = (int)(Screen.width * 0.9f);
            msgAnchor = TextAnchor.UpperLeft;
        }
        messageRect = new Rect(Screen.width / 2 - width/2, Screen.height / 2 - 100, width, 200);
        activateMessage = true;
    }

    public void EsciCallback()
    {
        Application.Quit();
    }

    bool EmailTest(string email)
    {
        string strRegex = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|"
                  + @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)"
                  + @"@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";
            
        Regex re = new Regex(strRegex, RegexOptions.IgnoreCase);
        return re.IsMatch(email);
    }
	
	// Update is called once per frame
	void Update ()
    {

	}

    /// <summary>
    /// OnGUI can run several times per frame; the title label is drawn on every pass, the modal
    /// message only while activateMessage is set.
    /// </summary>
    void OnGUI()
    {
        GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
        labelStyle.fontSize = gui.maxLabelFont;
        labelStyle.normal.textColor = Color.white;
        labelStyle.alignment = TextAnchor.MiddleCenter;

        GUILayout.Label("ElvivoDB: registrazione device per esecuzione esercizi.", labelStyle, GUILayout.Width(Screen.width));
        
        if (activateMessage)
        {
            GUIStyle windowStyle = new GUIStyle(GUI.skin.window);
            windowStyle.fontSize = gui.maxLabelFont;
            windowStyle.normal.textColor = Color.white;

            // FocusWindow keeps the modal message in front of the form drawn by GuiManager.
            messageRect = GUI.ModalWindow(GUIWindowID, messageRect, messageWindow, msgTitle, windowStyle);
            GUI.FocusWindow(GUIWindowID);
        }

        drawLogo();
    }

    /// <summary>
    /// The scroll view keeps long replies reachable inside the fixed 200-pixel height; pressing OK
    /// clears activateMessage, so the window disappears on the next OnGUI pass.
    /// </summary>
    void messageWindow(int id)
    {
        GUILayout.Space(20);
        scrollMessage = GUILayout.BeginScrollView(scrollMessage);
        GUIStyle messageStyle = new GUIStyle(GUI.skin.label);
        messageStyle.fontSize = gui.maxLabelFont - 4;
        messageStyle.normal.textColor = Color.green;
        messageStyle.alignment = msgAnchor;

        GUIStyle btnStyle = new GUIStyle(GUI.skin.button);
        btnStyle.fontSize = gui.maxLabelFont - 4;
        btnStyle.normal.textColor = Color.green;
        btnStyle.padding.top = btnStyle.padding.bottom = 4;
        

        GUILayout.Space(20);
        GUILayout.Label(msg, messageStyle);


        GUILayout.Space(20);
        if (GUILayout.Button("OK", btnStyle))
        {
            activateMessage = false;
        }
        GUILayout.EndScrollView();
        // With no rect argument the whole window is the drag area; it comes after the button so
        // the button gets clicks first.
        GUI.DragWindow();
    }
        
    /// <summary>
    /// Draws the logo at its native pixel size in the bottom-right corner. Alpha is forced to 1 so
    /// a translucent GUI.color doesn't fade it, then the previous color is restored.
    /// </summary>
    public void drawLogo()
    {
        if (logoJalverel == null)
            return;

        float width = logoJalverel.width;
        float height = logoJalverel.height;
        Color oldCol = GUI.color;
        GUI.color = new Color(oldCol.r, oldCol.g, oldCol.b, 1f);

        GUI.DrawTexture(new Rect(Screen.width - width, Screen.height - height, width, height), logoJalverel, ScaleMode.ScaleToFit);
        
        GUI.color = oldCol;
    }
}
