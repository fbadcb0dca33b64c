using UnityEngine;
using System;
using System.Xml;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class XmlManager : MonoBehaviour {

	private string resourcePath = string.Empty;
	private List<string> requestedFiles = new List<string>();
	private List<XElement> requestedXElements = new List<XElement>();
	private string errorMessage = string.Empty;
	private static readonly XNamespace xincludeNamespace = "http://www.w3.org/2001/XInclude";
	
	public string ResourcePath { get { return resourcePath; } set { resourcePath = value; } }
	
	private void Start() {
		if (Application.platform == RuntimePlatform.Android) {
			// Android
			resourcePath = "jar:file://" + Application.dataPath + "!/assets/";
		} else {
			// iPhone
			resourcePath = Application.dataPath + "/StreamingAssets/";
		}
	}

	//********************* METODOLOGIA CORRETTA *********************
	//             Funzione asincrona corretta per 
	//               iPhone e Android compatibile
	//			(Caricamento Documento XMl in Locale)
	//      Questo sistema è quello che io consiglio di usare 
	//                  sempre di default
	public IEnumerator RequestXML(string file, Action<XElement> result) {
		// The callback is first called with null, so a caller that stores the result sees null
		// until loading ends. On every failure path it is left at null.
		result(null);
		
		if (file == null) {
			errorMessage = "Non posso caricare un file nullo!";
			yield break;
		}

		if(!file.StartsWith(ResourcePath)) {
			file = ResourcePath + file;
		}
		
		// The cache is a pair of parallel lists: index i in requestedFiles matches index i in
		// requestedXElements. A hit returns the same XElement instance without copying it.
		int index = requestedFiles.IndexOf(file);
		
		// Se questo file è già stata caricato non lo ricarico piú
		if (index >= 0) {
			result(requestedXElements[index]);
			yield break;
		}
		
		XElement rootElement = null;
		
		// A resource path that is already a URL, as the jar: one on Android, takes no file:// prefix.
		string scheme = ResourcePath.Contains("://") ? "" : "file://";
		
		#region Parsing del file xml
		WWW webReq = new WWW(scheme + file);
		yield return webReq;
		try {
			rootElement = XElement.Parse(webReq.text.Trim());
		} catch (XmlException ex) {
			string msg = "RequestXML(" + file + "): ";
			if (ex != null)
				msg += ex.Message;
			errorMessage = msg;
			result(null);
			yield break;
		}
		#endregion
		
		XNamespace ns = rootElement.Name.Namespace;
		
		// Percorso della Cartella che contiene il File xml
		// mi serve per caricare i file inclusi
		string xmlDirectory = System.IO.Path.GetDirectoryName(file);
        xmlDirectory = xmlDirectory.Replace("\\", "//");
		
		// Lista di Elementi XInclude
		// The query is deferred, so each pass finds the includes that the last one merged in.
		IEnumerable<XElement> includeList = 
			from el in rootElement.Descendants()
				where el.Name.Namespace == xincludeNamespace
				select el;
		
		XElement external = null;
		
		// Per ogni include nel file xml
		while (includeList.Count() > 0) {
			
			foreach (XElement include in includeList.ToList()) {
				// Ottenengo il nome del file da includere
				string includeFile = xmlDirectory + "/" + include.Attribute("href").Value;
				
				#region Parsing del file xml incluso
				webReq = new WWW(scheme + includeFile);
				yield return webReq;
				try {
					external = XElement.Parse(webReq.text.Trim());
				} catch (XmlException ex) {
					string msg = "RequestXML(" + includeFile + "): ";
					if (ex != null)
						msg += ex.Message;
					errorMessage = msg;
					result(null);
					yield break;
				}
				#endregion
				
				// Setto il Namespace dell'XML incluso, preservando il LocalName
				foreach (XElement xElement in external.Descendants()) {
					XAttribute xmlns = xElement.Attribute("xmlns");
					
					if (xmlns != null)
						xmlns.SetValue(ns.NamespaceName);
					
					// Every included descendant but an XInclude one is moved into the root's
					// namespace, keeping its local name. Without this, lookups in the merged tree
					// that use the root namespace would miss the included elements.
					if (xElement.Name.Namespace != xincludeNamespace)
						xElement.Name = ns + xElement.Name.LocalName;
				}
				
				// Elemento puntato da xpointer
				XElement pointed = null;
				XAttribute xpointer = include.Attribute("xpointer");
				if (xpointer != null) {
					// The first element, the root included, whose id attribute equals the xpointer
					// value is chosen.
					pointed = external.DescendantsAndSelf().Where(el => 
					    	el.Attribute("id") != null && 
						    	el.Attribute("id").Value == xpointer.Value).FirstOrDefault();
					
					// Se ho trovato l'id nell'XML incluso lo uso per sostituire l'attuale include
					if (pointed != null) {
						// The include element is replaced by the children of the matched element,
						// not by the element itself.
						include.ReplaceWith(pointed.Elements());
					} else {
						string msg = "RequestXML(" + includeFile + "):";
						msg += " non trovo la sezione " + xpointer.Value;
						msg += " nel file " + include.FirstAttribute.Value;
						errorMessage = msg;
						result(null);
						yield break;
					}
				} else {
					// Without an xpointer, the include element is replaced by the children of the
					// included root, so the included root element itself is not copied.
					include.ReplaceWith(external.Elements());					
				}
			}
		}
		
		// Only fully resolved documents are cached. Any error exits before this point, so nothing
		// is stored.
		requestedFiles.Add(file);
		requestedXElements.Add(rootElement);
			
		result(rootElement);
	}
	
	
	private XElement LoadError(string msg) {
		errorMessage = msg;
		return null;
	}
	/// <summary>
	/// This is the synchronous counterpart of RequestXML, with the same include resolution but no
	/// cache. On any error it records the message and returns null.
	/// </summary>
	public XElement LoadXML(string file, bool fromResources) {
		
		if (file == null) {
			return LoadError("Non posso caricare un file nullo!");
		}
		
		XElement rootElement = null;
		
		// Caricamento del file xml
		if (fromResources) {
			
			// A Resources lookup takes a name with no extension. The directory is dropped, then
			// the name is tried at the Resources root and after that under XML/. For example,
			// "data/levels.xml" is tried as "levels" and then as "XML/levels".
			file = System.IO.Path.GetFileNameWithoutExtension(file);
            TextAsset asset = Resources.Load(file, typeof(TextAsset)) as TextAsset;
            if (asset == null) {
                file = "XML/" + file;
            }
			asset = Resources.Load(file, typeof(TextAsset)) as TextAsset;
			
			if (asset == null) {
				return LoadError("Non trovo il file " + file);
            }
			
			try {
                rootElement = XElement.Parse(asset.text.Trim());
			} catch (Exception ex) {
				string msg = "LoadXML(" + file + "): ";
				if (ex != null)
					msg += ex.Message;
				return LoadError(msg);
			}
		} else {
			try {
                rootElement = XElement.Load(file, LoadOptions.SetBaseUri | LoadOptions.SetLineInfo);
			} catch (Exception ex) {
				string msg = "LoadXML(" + file + "): ";
				if (ex != null)
					msg += ex.Message;
				return LoadError(msg);
			}
		}
		
		string xmlDirectory = System.IO.Path.GetDirectoryName(file);
        xmlDirectory = xmlDirectory.Replace("\\", "//");
		
		XNamespace ns = rootElement.Name.Namespace;

		// The query is deferred, so each pass finds the includes that the last one merged in.
		IEnumerable<XElement> includeList = 
			from el in rootElement.Descendants()
				where el.Name.Namespace == xincludeNamespace
				select el;
		
		XElement external = null;
		while (includeList.Count() > 0) {
			foreach (XElement include in includeList.ToList()) {
				// Ottenengo il nome del file da includere
                string includePath;
				if (fromResources) {
					// Include hrefs are resolved the same way, by bare file name, and not relative
					// to the including file.
					includePath = System.IO.Path.GetFileNameWithoutExtension(include.Attribute("href").Value);
	                TextAsset asset = Resources.Load(includePath, typeof(TextAsset)) as TextAsset;
	                if (asset == null) {
	                    includePath = "XML/" + includePath;
	                }
	                asset = Resources.Load(includePath, typeof(TextAsset)) as TextAsset;
	                if (asset == null) {
	                    return LoadError("Non trovo il file " + includePath);
	                }
	                try {
	                    external = XElement.Parse(asset.text.Trim());
	                } catch (Exception ex) {
	                    string msg = "LoadXML(" + includePath + "): ";
	                    if (ex != null)
	                        msg += ex.Message;
	                    return LoadError(msg);
	                }
				
				} else {
					
					includePath = System.IO.Path.Combine(xmlDirectory, include.Attribute("href").Value);
					try {
						external = XElement.Load(includePath, LoadOptions.SetBaseUri | LoadOptions.SetLineInfo);
					} catch (Exception ex) {
						string msg = "LoadXML(" + includePath + "): ";
						if (ex != null)
						msg += ex.Message;
						return LoadError(msg);
					}
				}
				// Setto il Namespace dell'XML incluso, preservando il LocalName
				foreach (XElement xElement in external.Descendants()) {
					XAttribute xmlns = xElement.Attribute("xmlns");
					
					if (xmlns != null)
						xmlns.SetValue(ns.NamespaceName);
					
					if (xElement.Name.Namespace != xincludeNamespace)
						xElement.Name = ns + xElement.Name.LocalName;
				}
				
				// Elemento puntato da xpointer
				XElement pointed = null;
				XAttribute xpointer = include.Attribute("xpointer");

				if (xpointer != null) {
					
					pointed = external.DescendantsAndSelf().Where(el => 
					    	el.Attribute("id") != null && 
						    	el.Attribute("id").Value == xpointer.Value).FirstOrDefault();

					// Se ho trovato l'id nell'XML incluso lo uso per sostituire l'attuale include
					if (pointed != null)
						include.ReplaceWith(pointed.Elements());

					else {
						string msg = "LoadXML(" + includePath + "):";
						msg += " non trovo l'ID " + xpointer.Value;
						msg += " nel file " + include.FirstAttribute.Value;
						
						return LoadError(msg);
					}
				} else
					include.ReplaceWith(external.Elements());					
			}
		}
		return rootElement;
	}
	/// <summary>
	/// Returns the first element in document order, the root included, with a matching local name,
	/// whatever its namespace. Returns null if none matches.
	/// </summary>
	public XElement getElementFromRoot(XElement rootElement, string elementName) {
		return (from el in rootElement.DescendantsAndSelf()
			       where el.Name.LocalName == elementName
			       select el).FirstOrDefault();
	}
	
	public string getFileFromElement(XElement rootElement, string elementName) {
		XElement file = getElementFromRoot(rootElement, elementName);
		if (file != null)
			return file.Value;
		else
			return null;
	}
	public IEnumerator WriteFile(string file, XDocument content) {
		if (content == null)
			yield break;
		// The root is split into lines on CRLF or LF, so both line ending styles give the same
		// line list.
		yield return StartCoroutine(WriteFile(file, content.Root.ToString().Split(new string[]{"\r\n","\n"}, StringSplitOptions.None).ToList()));
	}
	/// <summary>
	/// An empty list writes nothing, not even an empty file.
	/// </summary>
	public IEnumerator WriteFile(string file, List<string> content) {
		if (content.Count == 0)
			yield break;
		// Ho un costo al iPhone per la scrittura dei files, per cui
		// utilizzo il seguente processo di scrittura
		// Scrivo la prima riga con WriteFile.php, poi accumulo almeno 512 caratteri
		// Successivamente aggiorno il file a blocchi di almeno 512 caratteri
		
		string line = string.Empty;
		int buffer = 512;
		int index = 0;
		
		#region 'write' content
		// The first line is sent with mode=write, which starts the file. All later lines are sent
		// with mode=append. Each line is URL-escaped and followed by an escaped CRLF.
		line = WWW.EscapeURL(content[index]) + "%0D%0A";
		string url = Application.dataPath + "/Script/WriteFile.php?file=" + file + "&mode=write&line=" + line;
		WWW writeUrl = new WWW(url);
		yield return writeUrl;	
		#endregion
		#region 'append' content
		url = Application.dataPath + "/Script/WriteFile.php?file=" + file + "&mode=append&line=";
		++index;
		line = string.Empty;
		while (index < content.Count) {
			// Lines are gathered until the escaped text reaches at least 512 characters. For
			// example, escaped lines of 200 characters become 206 with the line break, so a chunk
			// is sent after three lines (618 characters).
			line += WWW.EscapeURL(content[index]) + "%0D%0A";
			// se ho raggiunto i 512 caratteri scrivi prima di continuare
			if (line.Length >= buffer) {
				writeUrl = new WWW(url + line);
				yield return writeUrl;
				line = string.Empty;
			}
			++index;
		}
		// Any remainder below 512 characters is sent in one last request.
		if (line.Length > 0) {
			line = line.Replace("\\\"", "\"");
			writeUrl = new WWW(url + line);
			yield return writeUrl;
		}
		#endregion
	}
	/// <summary>
	/// The last recorded error message is drawn in a 30-pixel strip at the bottom of the screen for
	/// as long as the message is not empty.
	/// </summary>
	private void OnGUI() {
		if (errorMessage.Length > 0) {
			GUIStyle style = new GUIStyle(GUI.skin.label);
			style.fontSize = 18;
			style.normal.textColor = Color.white;
			GUI.Label(new Rect(2, Screen.height - 30, Screen.width, 30), errorMessage, style);
		}
	}
}
