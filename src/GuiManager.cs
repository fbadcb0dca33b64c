/*
 * Draws a scrollable, vertical list of rows (labels, text fields, buttons, combo boxes) in an
 * immediate-mode GUI window, and scrolls it with one-finger touch drags that keep gliding and slow
 * down after release. Each row is a GuiType in guiList. OnGUI sizes the window from the screen,
 * then DoWindow walks guiList in order and moves the static rowRect down by each row's height, so
 * every row sits below the one before. GuiType works out its label and widget rectangles from the
 * static rowSize and rowRect, so those are shared by every GuiManager and must be set before any
 * layout call. Fonts are shrunk to fit the row, and label text is wrapped by inserting newlines.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiManager : MonoBehaviour {

	public enum guiType
		{
		Label,
		Text,
		Button,
		Slider,
		Toggle,
		Combo,
		ColorPicker,
		Number,
		Point
		}

	/// <summary>
	/// Called with no arguments by createButton when a row's button is pressed.
	/// </summary>
	public delegate void SendCallback();

	/// <summary>
	/// Holds a ComboBox built from a list of strings. It maps between the selected index and the
	/// selected text, comparing text without regard to case.
	/// </summary>
	public class GuiCombo {

		public ComboBox comboBoxControl;
		private string defaultValue;
		private string currentValue;

		public GuiCombo() {
		}

		/// <summary>
		/// Setting this only selects the matching list entry. The stored default changes only
		/// through Init.
		/// </summary>
		public string DefaultValue{
			get{
				return defaultValue;
			}
			set{
				setVal(value);
			}
			
		}
		public string CurrentValue{
			get{
				return getVal();
			}
			set{
				setVal(value);
			}
		}

		/// <summary>
		/// An empty list returns at once and leaves comboBoxControl null, so getVal, setVal and
		/// createCombo need a non-empty Init first. Example: values {"Red","Green"} with default
		/// "green" gives index 1 and a stored default of "Green", using the list's casing. With no
		/// match, the first entry is used. With duplicate matches, the last one wins.
		/// </summary>
		public void Init(List <string> values, string defaultValue) {
			if (values.Count == 0)  {
				return;
				}

			GUIContent[] comboBoxList = new GUIContent[values.Count];

			this.defaultValue = values[0];

			int index = 0;

			for (int i = 0; i < values.Count; i ++) {
				// Here defaultValue is the parameter, which hides the field.
				if (defaultValue.ToUpper() == values[i].ToUpper()) {
					index = i;
					this.defaultValue = values[i];
				}
				comboBoxList[i] = new GUIContent(values[i]);
			}

			// createCombo calls SetRect with the widget rectangle before each Show, so this
			// rectangle does not stay in use.
			comboBoxControl = new ComboBox(new Rect(0,0,1,1), comboBoxList[index], comboBoxList);
			comboBoxControl.SelectedItemIndex = index;

		}

		private string getVal() {
			// Returns the text of the selected entry, so CurrentValue always reflects the combo's
			// selection rather than a stored string.
			return comboBoxControl.listContent[comboBoxControl.SelectedItemIndex].text;
			}

		/// <summary>
		/// The first entry that matches without regard to case is selected. If nothing matches, the
		/// current selection stays as it is. buttonContent is updated too, so the shown caption
		/// follows the new index.
		/// </summary>
		private void setVal(string s ) {

			for (int i = 0; i < comboBoxControl.listContent.Length; ++i) {
				if (s.ToUpper() == comboBoxControl.listContent[i].text.ToUpper()) {
				comboBoxControl.SelectedItemIndex = i;
				comboBoxControl.buttonContent = comboBoxControl.listContent[i];
				return;
					}
				}
			}
		}
	
        /// <summary>
        /// One row of the list: its kind, label, default and current values, height, width fraction
        /// and button callback.
        /// </summary>
        public class GuiType {

		private guiType type;	
		private string defaultValue;
		private string currentValue;
		private string label = string.Empty;
		private float width;

		public GuiCombo guiCombo = new GuiCombo();
	
		/// <summary>
		/// Gap between the widget's right edge and the right edge of the row.
		/// </summary>
		private float offsetxMax = 20.0f;
		
		/// <summary>
		/// Takes whatever rowSize.y holds when the GuiType is built. The static is zero until a
		/// GuiManager's Start has set it, so rows built earlier get zero height unless one is
		/// passed in.
		/// </summary>
		private float height = rowSize.y;

		private SendCallback callback;

		public GuiType(guiType type, string value) {
			this.type = type;
			this.DefaultValue = value;
			width = GetDefaultWidth ();
		}
		public GuiType(guiType type, string value, string label) {
			this.type = type;
			this.DefaultValue = value;
			this.label = label;
			width = GetDefaultWidth ();
			}
		public GuiType(guiType type, string value, string label, float height) {
			this.type = type;
			this.DefaultValue = value;
			this.label = label;
			this.height = height;
			width = GetDefaultWidth ();
			}
		public guiType Type{
			get{
				return type;
			}
			}
		public string DefaultValue{
			get{
				return defaultValue;
				}
			set{
				// Setting the default also resets the current value to it.
				defaultValue = currentValue = value;
				}
			}
		public string CurrentValue{
			get{
				return currentValue;
				}
			set{
				currentValue = value;
				}
			}
		public string Label{
			get{
				return label;
				}
			set{
				label = value;
				}
			}
		public float Height{
			get{
				return height;
				}
			set{
				height = value;
				}
			}
		public float Width{
			get{
				return width;
				}
			set{
				width = value;
				}
			}
		public SendCallback Callback{
			get{
				return callback;
			}
			set{
				callback = value;
				}
			}
		/// <summary>
		/// Passes the row's default so the combo starts on the matching entry. This must run with a
		/// non-empty list before a Combo row is drawn.
		/// </summary>
		public void GuiComboList(List <string> values) {
			 guiCombo.Init(values, defaultValue);
			}

		public Rect GetLabelRect() {
			// Spans the row from x = 2, at the row's current y, which DoWindow moves down row by
			// row.
			return new Rect(2.0f, rowRect.y, rowRect.xMax, height);
			}

		/// <summary>
		/// Returns a fraction. GetWidgetRect multiplies it by the row width for Text, Button, Combo
		/// and Slider, and by the row height for Toggle, Number and Point. Label and ColorPicker
		/// get 0.
		/// </summary>
		public float GetDefaultWidth() {
			float width = 0.0f;

			switch (this.type) {

			case guiType.Label:
				break;

			case guiType.Text:
				width = 0.45f;
				break;

			case guiType.Button:
				width = 0.18f;
				break;
			
			case guiType.Combo:
				width = 0.45f;
				break;

			case guiType.Toggle:
				width = 0.7f;
				break;

			case guiType.Slider:
				width = 0.25f;
				break;

			case guiType.ColorPicker:
				break;

			case guiType.Number:
				width = 0.6f;
				break;

			case guiType.Point:
				width = 0.6f;
				break;

				}  // end of switch

			return width;
			} // end of getDefaultwidth

		/// <summary>
		/// Puts the widget at the right end of the row, offsetxMax in from the edge, and centres it
		/// vertically. Example: rowSize (400,60) with a Text row gives 180x42, x = 400 - 20 - 180 =
		/// 200, y = rowRect.y + 30 - 21. Label and ColorPicker keep the full row size.
		/// </summary>
		public Rect GetWidgetRect() {
		Vector2 wSize = new Vector2 (rowSize.x, height);
		switch (this.type) {

			case guiType.Label:
				
				break;

			case guiType.Text:
				wSize.x = rowSize.x * width;
				wSize.y = height * 0.7f;
				break;

			case guiType.Button:
				wSize.x = rowSize.x * width;
				wSize.y = height * 0.7f;
				break;
			
			case guiType.Combo:
				wSize.x = rowSize.x * width;
				wSize.y = height * 0.7f;
				break;

			case guiType.Toggle:
				wSize.y = wSize.x = height * width;
				break;

			case guiType.Slider:
				wSize.x = rowSize.x * width;
				wSize.y = height * 0.5f;
				break;

			case guiType.ColorPicker:
				break;
			
			case guiType.Number:
				wSize.y = wSize.x = height * width;
				break;

			case guiType.Point:
				wSize.y = wSize.x = height * width;
				break;
			} // end of switch

			float x = rowRect.xMax - offsetxMax - wSize.x;
			float y = rowRect.y + height/2 - wSize.y / 2;

			return new Rect(x, y, wSize.x, wSize.y);
			}

		/// <summary>
		/// Width left for label text once the widget is taken out, which drawLabel uses as the wrap
		/// limit. Example: a Button with rowSize.x 400 has a widget 72 wide, so 400 - 20 - 72 =
		/// 308.
		/// </summary>
		public float getMaxLabelWidth(){
			Rect wRect = GetWidgetRect();
			float gap = 2; // gap between text and widget
			switch (this.type) {
			
			case guiType.Label:
				return rowSize.x;
			
			case guiType.Text:
				return rowSize.x;

			case guiType.Button:
				return rowSize.x - offsetxMax - wRect.width;
						
			case guiType.Combo:
				return rowSize.x - offsetxMax - wRect.width;
							
			case guiType.Toggle:
				return rowSize.x;
			
			case guiType.Slider:
				return rowSize.x - offsetxMax - wRect.width - wRect.height/2;
							
			case guiType.ColorPicker:
				return rowSize.x;
							
			case guiType.Number:
				return rowSize.x - offsetxMax - (wRect.width + gap) * 2;

			case guiType.Point:
				return rowSize.x - offsetxMax - (wRect.width + gap) * 6 - gap * 16;

				} //end of switch
			return rowSize.x;
			} // end of getMaxLabelWidth
		} // end of class GuiType

	/// <summary>
	/// Drag speed in pixels per second, set when a flick ends. It fades to zero over
	/// inertiaDuration.
	/// </summary>
	private float scrollVelocity;
	private float timeTouchPhaseStarted;
	private float timeTouchPhaseEnded;
	private Vector2 deltaAmount;
	private Vector2 previousPos;
	private Vector2 scrollPosition;
	/// <summary>
	/// Index of the row under a touch that began in the list, or -1 when no row is selected. Any
	/// drag clears it.
	/// </summary>
	private int selected = -1;
	private int numRows;
	private float rowsHeight;
	public RectOffset windowMargin = new RectOffset();
	private Vector2 listMargin;
	/// <summary>
	/// Static, so it is shared by every GuiManager and by GuiType's layout methods. OnGUI resets x
	/// each frame from the list width.
	/// </summary>
	private static Vector2 rowSize;
	private Vector2 minWindowSize;
	private float inertiaDuration = 0.75f;
	private Rect rScrollFrame;
	private Rect windowRect;
	private Vector2 listSize;
	
	private Texture2D texCheckOn;
	private Texture2D texCheckOff;
	
	private Texture2D texThumbActive;
	private Texture2D texThumbNormal;
	
	private Texture2D texLabelNormal;
	private Texture2D texTextFieldNormal;

	public List <GuiType> guiList = new List <GuiType> ();
	
	private float heightOffset = 0.0f ;

	public int maxLabelFont;
	
	// Styles
	private GUIStyle LabelStyle;
	
	private GUIStyle SliderThumbStyle;
    private GUIStyle SliderStyle;

	private GUIStyle TextStyle;
	
	private GUIStyle ToggleStyle;

	private GUIStyle ButtonStyle;

	/// <summary>
	/// Layout cursor for the row being drawn. DoWindow resets y to 0, and each create method moves
	/// it down.
	/// </summary>
	private static Rect rowRect;

	/// <summary>
	/// Counts up once per call, giving each GuiManager its own GUI window id.
	/// </summary>
	private static int m_NextWindowID = 0;
	public static int GetWindowID() {
		return m_NextWindowID++;
		} // end of getwindowid
	private int GUIWindowID;

	public bool enabled = false;

		/// <summary>
		/// Sets the margins and the row height for the platform. Android gets taller rows and a
		/// larger label font. The minimum window height is three rows.
		/// </summary>
		void Start () {
		// Get unique window id

		GUIWindowID = GetWindowID();

				listMargin.x = 4.0f;
				listMargin.y = 4.0f;
				
				windowMargin.top = windowMargin.bottom = 40;
				windowMargin.left = windowMargin.right = 16;
		
				rowSize.x = 100.0f;

		if (Application.platform == RuntimePlatform.Android) {
				rowSize.y = 100.0f;
				maxLabelFont = 28;
		} else {
			Screen.fullScreen = false;
				rowSize.y = 60.0f;
				maxLabelFont = 24;
			}
				minWindowSize.x = 400.0f;
				minWindowSize.y = rowSize.y * 3;

				texLabelNormal  = (Texture2D)Resources.Load("Textures/LabelB1", typeof(Texture2D));
				texTextFieldNormal  = (Texture2D)Resources.Load("Textures/TextFieldNormal", typeof(Texture2D));

				
				
			} // end of start
		
		// Update is called once per frame
		void Update () {

				// Touch scrolling is handled only while exactly one finger is down. Otherwise any
				// leftover glide is played out.
				if (!enabled)
						return;

				if (Input.touchCount == 1) 
				{
					Touch firstTouch = Input.touches[0];
					
					bool touchInsideList = IsTouchInsideList(firstTouch.position);
					
				if (firstTouch.phase == TouchPhase.Began && touchInsideList)
					{ 
					// A new touch inside the list stops any glide and starts a new drag
					// measurement.
					selected = TouchToRowIndex(firstTouch.position);
						
						// Stop any current inertia when touch starts again
						scrollVelocity = 0.0f;
						
						// Reset accumulated values
						deltaAmount = Vector2.zero;
						previousPos = firstTouch.position;
						
						// Save value to determine interactivity
						timeTouchPhaseStarted = Time.time;
						
					} // if (firstTouch.phase == TouchPhase.Began
				else if (firstTouch.phase == TouchPhase.Canceled || !touchInsideList)
					{
					selected = -1;
					} // if (firstTouch.phase == TouchPhase.Canceled || !touchInsideList)
				else if (firstTouch.phase == TouchPhase.Moved && touchInsideList)
					{
						selected = -1;
						// Touch y grows upward on screen. Dragging up therefore raises
						// scrollPosition.y and moves the content with the finger.
						deltaAmount += firstTouch.position - previousPos;	
						scrollPosition.y += (firstTouch.position.y - previousPos.y);
						previousPos = firstTouch.position;	
					}  // if (firstTouch.phase == TouchPhase.Moved && touchInsideList)
					else if (firstTouch.phase == TouchPhase.Ended)
					{
						// A glide starts only if the touch moved (which cleared selected) or ended
						// outside the list, so a plain tap does not scroll. Speed is the total y
						// drag over the whole touch time. Example: 300 px in 0.5 s gives 600 px/s.
						if (selected <= -1 || !touchInsideList)
						{
						// Set time of end phase
						timeTouchPhaseEnded = Time.time;
						// Velocity is measured in pixels per second
						scrollVelocity = deltaAmount.y / (timeTouchPhaseEnded - timeTouchPhaseStarted);
						}
						
					} // if (firstTouch.phase == TouchPhase.Ended
				
				} // if (Input.touchCount == 1)
			else 
			{
				selected = -1;
				if (scrollVelocity != 0.0f)
				{
					// Fraction of inertiaDuration passed since release. Lerp fades the speed from
					// full to zero as t goes from 0 to 1.
					float t = (Time.time - timeTouchPhaseEnded) / inertiaDuration;
					
					// Never scroll beyond top and bottom edges of scrollable content.
					if (scrollPosition.y <= 0 || (scrollPosition.y >= rowsHeight - listSize.y))
						scrollVelocity = 0.0f;
					
					float frameVelocity = Mathf.Lerp(scrollVelocity, 0, t);
					scrollPosition.y += frameVelocity * Time.deltaTime; 
					
					
					if (t >= 1.0f)
						scrollVelocity = 0.0f;
				} 
	
			}

		} // end of update
		
		void OnGUI () {

			if (!enabled)
				return;


			// Must run first, because listSize sets the row width below.
			DoWindowRect ();
			rowsHeight = guiListHeight();
			numRows = guiList.Count;

			// Check whether it is enough to cover all rows
			float rheight = rowsHeight + listMargin.y * 2;
			
			// If every row fits, the window shrinks to the content height and rows use the full
			// list width. Otherwise 16 px are kept for the scroll bar. Example: three 60 px rows
			// plus 8 px of margin is 188, so a 500 px window becomes 188 high.
			if (windowRect.height >= rheight) {
				rowSize.x = listSize.x;
				windowRect.height = rheight;
			} else {
				rowSize.x = listSize.x - 16;		// Allow for scroll bar
			}

			GUI.Window(GUIWindowID, windowRect, DoWindow, "");

			// Window pops to top after every refresh so focus again
			GUI.FocusWindow(GUIWindowID);
		} // end of ongui

		void DoWindowRect () {
			// horizontal is left plus right margin.
			float maxWindowWidth = Screen.width - windowMargin.horizontal;
			// Make sure that there is enough width for the window
			if (maxWindowWidth < minWindowSize.x)
				{ 
				// A screen narrower than the minimum plus margins gets centring margins. Example:
				// width 360 gives (360 - 400)/2 = -20, so 0, and the window is 360 wide. The
				// reduced margins are stored back and stay in use on later frames.
				windowMargin.left = windowMargin.right = (int)(Screen.width - minWindowSize.x)/2;
				// If window too wide abandon margins, just make it fullscreen width
				if (windowMargin.left < 0)
						windowMargin.left = windowMargin.right = 0;
				// Fix it
				maxWindowWidth = Screen.width - windowMargin.horizontal;
				}
			
			float maxWindowHeight = Screen.height - windowMargin.vertical;
			
			// The height never falls below three rows, even when that is taller than the screen.
			if (maxWindowHeight < minWindowSize.y)
				maxWindowHeight = minWindowSize.y;

			windowRect = new Rect(windowMargin.left, windowMargin.top, maxWindowWidth, maxWindowHeight);
				
			listSize = new Vector2(windowRect.width - 2 * listMargin.x, windowRect.height - 2 * listMargin.y);
		} // end of do windowrect

		// Make a window
		void DoWindow(int windowID) {	
			rowRect = new Rect(0.0f, 0.0f, rowSize.x, rowSize.y);	
			
			rScrollFrame = new Rect(listMargin.x, listMargin.y, listSize.x, listSize.y);			

			// heightOffset here still holds the value left by the last createCombo of the previous
			// pass, so an open list's extra height can be scrolled to.
			Rect viewRect = new Rect(0, 0, rowSize.x, rowsHeight + heightOffset);

			scrollPosition = GUI.BeginScrollView(	rScrollFrame, 
			                                     	scrollPosition, 
			                                     	viewRect,
													false,
													false);
			
			// Slider, Toggle, Number, Point and ColorPicker rows draw nothing and only take up
			// their height.
			foreach ( GuiType item in guiList) {
					switch (item.Type) {
					case guiType.Button:
						createButton(item);
						break;

					case guiType.Slider:
					case guiType.Toggle:
					default:
						rowRect.y += item.Height;
						break;
					case guiType.Label:
						createLabel(item);
						break;
					case guiType.Text:
						createTextField(item);
						break;
					case guiType.Combo:
						createCombo(item);
						break;
					}
				}

			GUI.EndScrollView();
 			} // end of DoWindow

		/// <summary>
		/// Adds up every row height. The extra height of an open combo list is not included.
		/// </summary>
		float guiListHeight() {
			float h = 0.0f;
			foreach ( GuiType item in guiList) {
				h += item.Height;
				}
			return h;
			} // end of guilistheight
	
		/// <summary>
		/// Tests the current row against the visible band [scrollPosition.y, scrollPosition.y +
		/// frame height] in content coordinates. Example: with scroll 120 and frame height 300, a
		/// row from 60 to 120 counts as visible, and one starting at 421 does not.
		/// </summary>
		bool rectVisible(){
			if ((rowRect.yMax + heightOffset >= scrollPosition.y) &&
			    (rowRect.yMin <= (scrollPosition.y + rScrollFrame.height))) {
						return true;
				} else {
						return false;
					}
			} //end of rectVisible

		void createLabel(GuiType item){
		
			if (rectVisible()){
				drawLabel(item);
			}
			
			// The row moves down even when hidden, so later rows keep their places.
			rowRect.y += item.Height;
		}

		void drawLabel(GuiType item){
			
			GUIStyle labelStyle = getLabelStyle();
			
			// Fits the font to the row height less 4 px, before wrapping narrows it to the width.
			setFontSize(labelStyle, maxLabelFont, item.Height - 4, item.Label);
		
			string labelText = getWrappedString(item.Label, item.getMaxLabelWidth() , ref labelStyle);
			// Draw label

			GUI.Label(item.GetLabelRect(), labelText, labelStyle );
			} // end of drawLabel

		public GUIStyle getLabelStyle(){
			// Create a GUIStyle that is a copy of the GUI.label style
			GUIStyle labelStyle = new GUIStyle(GUI.skin.label);

			labelStyle.alignment = TextAnchor.MiddleLeft;
			labelStyle.normal.textColor = Color.yellow;
			labelStyle.hover.textColor = Color.yellow;
			labelStyle.active.textColor = Color.yellow;
			
			labelStyle.border.left = labelStyle.border.right = 10000; 
            labelStyle.border.top = 0; 
            labelStyle.border.bottom = 7;
			
			labelStyle.normal.background = texLabelNormal;		

			return labelStyle;
			}

		/// <summary>
		/// Wraps each existing line on its own and joins them again, dropping the last newline.
		/// wrapLabel may lower style.fontSize, and style is passed by ref, so the caller's style
		/// keeps the smaller font for later lines and for drawing. An empty source comes back
		/// empty.
		/// </summary>
		string getWrappedString(string source, float maxWidth, ref GUIStyle style){
			
			string [] stringList  = source.Split('\n');
			source = string.Empty;
			foreach (string str in stringList) {
				source += wrapLabel(str, maxWidth, ref style, false) + '\n';
				}
			return source.Substring(0, source.Length - 1);
			}
		
		/// <summary>
		/// Only the text after the last newline is measured. When it is too wide, the font is first
		/// cut by 3 and the line measured again. If it is still too wide, it breaks at the last
		/// space before the overflow point and recurses, so the next overflow cuts the font again.
		/// The steps alternate: shrink, break, shrink. Once the font drops below 10, the label is
		/// returned as it stands.
		/// </summary>
		string wrapLabel(string label, float maxWidth, ref GUIStyle style, bool fontSizeReduced) {
			string shortLabel = label;
			
            int index=label.LastIndexOf('\n');
            
            if (index >= 0) { // must be a wrapped line if there is a newline (\n)
                shortLabel = label.Substring(index + 1);
            } 
            
			GUIContent content = new GUIContent(shortLabel);

			Vector2 textSize = style.CalcSize(content);
			
            if (textSize.x > maxWidth) { // Do we need to do anything
                // There isn't enough room to display this string on one line
                if (fontSizeReduced) { // Reduced once already
                    // Proper prefixes only. If each one fits, the loop ends and the label is
                    // returned unchanged at the end.
                    for (int i = 1; i < shortLabel.Length; ++i) {
                        // Keep stripping characters until we find a containing sub string
                        // that will fit.
                        content.text = shortLabel.Substring(0, i);
                        if (style.CalcSize(content).x > maxWidth) {
                            // This string is bigger than the control.
                            int lastSpaceIndex = shortLabel.Substring(0, i).LastIndexOf (' ');
                            // With no space to break at, the label is passed back unchanged. The
                            // recursion then only shrinks the font until it drops below 10.
                            if (lastSpaceIndex >= 0) {
                                // We have found a space in the string
                                // The wrap point is the last space
                                string sub = shortLabel.Substring(0, lastSpaceIndex) + '\n' +
                                    shortLabel.Substring(lastSpaceIndex + 1);
                                label = label.Substring(0, index + 1) + sub;
                            }
                            return wrapLabel(label, maxWidth, ref style, false); // Keep chopping
                        }
                    }
                } else { // We can try reducing the font size
                    // Using the original string, not the short one
                    style.fontSize -= 3;
                    if (style.fontSize < 10)
                        return label; // Can't reduce any more - we fail
                    return wrapLabel(label, maxWidth, ref style, true); // Try again with the
                    // reduced font
                }
            }
            return label; // Fine for the control as is
        } // End of wrapLabel


		/// <summary>
		/// Steps down one point at a time from maxFontSize until the text height fits maxHeight,
		/// stopping at 1. Width is not checked.
		/// </summary>
		void setFontSize(GUIStyle style, int maxFontSize, float maxHeight, string content){
					
			GUIContent textContent = new GUIContent(content);
			// Shrink the font until the text fits the height
			style.fontSize = maxFontSize;
			while ((style.fontSize > 1) && (style.CalcSize(textContent).y > maxHeight))
					style.fontSize -= 1;
			}

		public GUIStyle getTextStyle(Color textColor){
			// Create a GUIStyle that is a copy of the textField style

			GUIStyle textStyle = new GUIStyle(GUI.skin.textField);
			
			textStyle.alignment = TextAnchor.MiddleLeft;
			textStyle.normal.textColor = textColor;
			textStyle.hover.textColor = textColor;
			textStyle.active.textColor = textColor;
			textStyle.focused.textColor = textColor;
			
			textStyle.wordWrap = false;
				
			textStyle.normal.background = texTextFieldNormal;
		
			return textStyle;
			} // end of getTextStyle

		public GUIStyle getTextStyle(){
			return getTextStyle(Color.green);
			} // end of getTextStyle

		void createTextField(GuiType item){

			if (rectVisible()){
				drawLabel(item);
				
				Rect wRect = item.GetWidgetRect();
				
				GUIStyle myTextStyle = getTextStyle();
				setFontSize(myTextStyle, 24, wRect.height, item.CurrentValue);
				// TextField returns the edited text, which is written back to the row each frame.
				item.CurrentValue = GUI.TextField(wRect, item.CurrentValue, myTextStyle); 
				}
			rowRect.y += item.Height;
			} // end of create textfield

		GUIStyle getComboStyle(){
				GUIStyle myComboStyle = new GUIStyle(GUI.skin.button);
			
				myComboStyle.alignment = TextAnchor.MiddleLeft;
				myComboStyle.normal.textColor = Color.white;
				myComboStyle.hover.textColor = Color.green;
				myComboStyle.active.textColor = Color.green;
				myComboStyle.onNormal.textColor = Color.green;

				return myComboStyle;
			} // end of get combo style

		void createCombo(GuiType item){

			// A single field for all rows. Each combo resets it and sets it to the list height
			// when open, and the last combo processed decides the value used by rectVisible and
			// DoWindow.
			heightOffset = 0.0f;

	        if (item.guiCombo.comboBoxControl.isClicked())
				{
				heightOffset = item.guiCombo.comboBoxControl.getListHeight();
				}

			if (rectVisible()){
				drawLabel(item);

				Rect wRect = item.GetWidgetRect();

				GUIStyle myComboStyle = getComboStyle();
				
				setFontSize(myComboStyle, 24, wRect.height, item.CurrentValue);

				// The wrapped text is thrown away. The call is made only because it lowers
				// myComboStyle's font until every entry fits the widget width.
				foreach (GUIContent g in item.guiCombo.comboBoxControl.listContent) {
						getWrappedString(g.text, wRect.width , ref myComboStyle);
						}

				item.guiCombo.comboBoxControl.SetStyle(myComboStyle);
				item.guiCombo.comboBoxControl.SetRect(wRect);				

				item.guiCombo.comboBoxControl.Reset();
				item.guiCombo.comboBoxControl.Show();

				// Copies the combo's selection into the row so CurrentValue shows the chosen text.
				item.CurrentValue = item.guiCombo.CurrentValue;	
				}
			
			// An open list pushes later rows down by its height.
			rowRect.y += item.Height + heightOffset;
			} // end of create combo

		GUIStyle getButtonStyle(){
				GUIStyle myButtonStyle = new GUIStyle(GUI.skin.button);

				myButtonStyle.alignment = TextAnchor.MiddleCenter;
				myButtonStyle.normal.textColor = Color.green;
				myButtonStyle.hover.textColor = Color.white;
				myButtonStyle.active.textColor = Color.white;

				return myButtonStyle;
			} // end of get button style

		void createButton (GuiType item) {

			if (rectVisible()){

				drawLabel(item);

				Rect wRect = item.GetWidgetRect();

				GUIStyle myButtonStyle = getButtonStyle();

				// The first pass fits the height for the raw text. Wrapping may then cut the font
				// and add lines, so the second pass starts from that size and shrinks further
				// until the multi-line text fits the height.
				setFontSize(myButtonStyle, 24, wRect.height, item.CurrentValue);

				string label = getWrappedString(item.CurrentValue, wRect.width - myButtonStyle.margin.left - myButtonStyle.margin.right, ref myButtonStyle);
				setFontSize(myButtonStyle, myButtonStyle.fontSize, wRect.height, label);

				bool pressed = GUI.Button(wRect, label, myButtonStyle);

				// Presses are not sent to the callback on the iPhone player.
				if (pressed && Application.platform != RuntimePlatform.IPhonePlayer)
					item.Callback();
				}
			rowRect.y += item.Height;

			} // end of createButton

		int TouchToRowIndex(Vector2 touchPos)
			{
			// Flips bottom-up touch y to top-down, adds the scroll offset and takes off the
			// margins. Rows are treated as rowSize.y tall. Example: screen height 1000, touch y
			// 800, scroll 100 gives 200 + 100 - 40 - 4 = 256, and 256 / 60 gives row 4.
			float touchTop = Screen.height - touchPos.y;
				
				touchTop += scrollPosition.y;
				
				// Turn into local row coord
				touchTop -= windowMargin.top;
				touchTop -= listMargin.y;
				
				// Return index of row with this topMost touch
				int touchRow = (int)(touchTop / rowSize.y);
				// Capped at numRows, so the value can be one past the last row index.
				touchRow = Mathf.Min(touchRow, numRows);
				
				return touchRow;
			}
		
		bool IsTouchInsideList(Vector2 touchPos)
		{
			// Flips y so the touch can be checked against the list area's rectangle in GUI screen
			// coordinates.
			Vector2 touchV2 = new Vector2(touchPos.x, (Screen.height - touchPos.y));
			Rect rectTouch  = new Rect(listMargin.x + windowRect.x, listMargin.y + windowRect.y, listSize.x, listSize.y);
			
			return rectTouch.Contains(touchV2);
		}



	} // end of class
