/*
 * Exercises XmlManager's loading, requesting and writing of files, with each test adding a fresh
 * XmlManager GameObject. Loads run inside Play jobs, and requests and writes run as coroutines
 * started on the manager. The loading tests expect the Device entries of included files to be
 * merged into the tree, while a missing include yields null and an on-screen message. The write
 * test serves WriteFile.php from a local php server and compares the written files with the input
 * line by line.
 */
using System.Collections;
using System.Diagnostics;
using System.Xml.Linq;
using UnityEngine;

public class XmlManagerTests
{
    /// <summary>
    /// Device values expected once includes are merged, in document order.
    /// </summary>
    static readonly string[] Merged = { "iPad", "iPhone", "Pixel" };

    [Fact]
    public void LoadXmlMergesIncludesFromResourcesAndFromAPath()
    {
        XmlManager xml = new GameObject("XmlManager").AddComponent<XmlManager>();
        XElement fromResources = null, fromPath = null, fromName = null;
        // Saved so that the finally block can restore it, because the job changes the current
        // directory for the third load.
        string directory = Environment.CurrentDirectory;
        IEnumerator Load()
        {
            fromResources = xml.LoadXML("Devices.xml", true);
            fromPath = xml.LoadXML(Path.Combine(AppContext.BaseDirectory, "Resources/XML/Devices.xml"), false);
            Environment.CurrentDirectory = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            // With false, the bare name is resolved against the current directory, here
            // StreamingAssets.
            fromName = xml.LoadXML("Devices.xml", false);
            yield break;
        }
        Play.Job(Load);
        try
        {
            Play.Run();
        }
        finally
        {
            Environment.CurrentDirectory = directory;
        }
        Assert.Equal(Merged, fromResources.Elements("Device").Select(e => e.Value));
        // An include element whose value is nota still remains in the merged tree.
        Assert.Equal("nota", fromResources.Element("include").Value);
        // All three ways of locating the file must produce the same tree.
        Assert.True(XNode.DeepEquals(fromResources, fromPath));
        Assert.True(XNode.DeepEquals(fromResources, fromName));
        // Gives the value of the Device child, which for this tree is iPad.
        Assert.Equal("iPad", xml.getFileFromElement(fromPath, "Device"));
    }

    [Fact]
    public void AMissingIncludeGivesNullAndItsMessageAtTheBottom()
    {
        XmlManager xml = new GameObject("XmlManager").AddComponent<XmlManager>();
        XElement broken = new XElement("unset");
        IEnumerator Load()
        {
            broken = xml.LoadXML("Broken.xml", true);
            yield break;
        }
        Play.Job(Load);
        // The message for the missing file is drawn as a label at y 738, near the bottom of the
        // screen.
        Assert.Contains("label 2 738 1024 30 Non trovo il file XML/Missing", Play.Run());
        // broken starts out as a non-null placeholder, so this proves that LoadXML itself returned
        // null.
        Assert.Null(broken);
    }

    [Fact]
    public void RequestXmlMergesIncludesAndCachesTheTree()
    {
        XmlManager xml = new GameObject("XmlManager").AddComponent<XmlManager>();
        XElement first = null, second = null, fromUrl = null;
        IEnumerator Request()
        {
            yield return xml.StartCoroutine(xml.RequestXML("Devices.xml", result => first = result));
            // The second request for the same name must return the very same object, so the tree
            // is cached and not rebuilt.
            yield return xml.StartCoroutine(xml.RequestXML("Devices.xml", result => second = result));
            // A resource path that is already a URL, as the jar: one on Android.
            xml.ResourcePath = "file://" + AppContext.BaseDirectory + "StreamingAssets/";
            yield return xml.StartCoroutine(xml.RequestXML("Phones.xml", result => fromUrl = result));
        }
        Play.Job(Request);
        Play.Run();
        Assert.Equal(Merged, first.Elements("Device").Select(e => e.Value));
        Assert.Equal("nota", first.Element("include").Value);
        Assert.Same(first, second);
        Assert.Equal(2, fromUrl.Elements("Group").Count());
    }

    [Fact]
    public void WriteFileWritesEveryLineThroughWriteFilePhp()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "Script"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Script/WriteFile.php"), Path.Combine(folder, "Script/WriteFile.php"));
        int port = Play.FreePort();
        // php -S serves the temporary folder as document root, so WriteFile.php writes its output
        // files into that folder.
        Process php = Process.Start(new ProcessStartInfo("php", "-S 127.0.0.1:" + port + " -t " + folder) { RedirectStandardError = true, RedirectStandardOutput = true });
        try
        {
            // Polls every 100 ms, at most 50 times, until the server answers any request at all.
            for (int tries = 0; !new HttpClient().GetAsync("http://127.0.0.1:" + port + "/Script/").ContinueWith(t => t.IsCompletedSuccessfully).Result && tries < 50; tries++)
                Thread.Sleep(100);
            // The files checked below show that WriteFile reaches the server through DATA_PATH;
            // the variable is cleared in finally so that later tests do not see it.
            Environment.SetEnvironmentVariable("DATA_PATH", "http://127.0.0.1:" + port);
            // Thirty lines containing plus, ampersand and an accented letter check that these
            // characters arrive intact.
            List<string> lines = Enumerable.Range(1, 30).Select(i => "riga " + i + ": a+b & più").ToList();
            XDocument document = new XDocument(new XElement("Devices", new XElement("Device", "iPad"), new XElement("Device", "Pixel")));
            XmlManager xml = new GameObject("XmlManager").AddComponent<XmlManager>();
            IEnumerator Write()
            {
                yield return xml.StartCoroutine(xml.WriteFile("lines.txt", lines));
                yield return xml.StartCoroutine(xml.WriteFile("devices.xml", document));
            }
            Play.Job(Write);
            Play.Run();
            // Every line, including the last, must end in CRLF.
            Assert.Equal(string.Concat(lines.Select(l => l + "\r\n")), File.ReadAllText(Path.Combine(folder, "lines.txt")));
            // An XDocument is written as the text of its root split at newlines, with each line
            // again ended by CRLF, so no XML declaration is added.
            Assert.Equal(string.Concat(document.Root.ToString().Split('\n').Select(l => l + "\r\n")), File.ReadAllText(Path.Combine(folder, "devices.xml")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("DATA_PATH", null);
            php.Kill();
            Directory.Delete(folder, true);
        }
    }
}
