using System.Collections;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the GameObjects that a test made, or example's scene, through the player on input lines.
static class Play
{
    public static string Run(params string[] input)
    {
        StringWriter output = new StringWriter();
        Player.Run(new StringReader(string.Join("\n", input)), output);
        return output.ToString();
    }

    public static string Scene(params string[] input)
    {
        global::Scene.Build();
        return Run(input);
    }

    public static string LastFrame(string output)
    {
        return output.Substring(output.LastIndexOf("frame "));
    }

    // Starts the job as a coroutine once the behaviours made before it have started.
    public static void Job(Func<IEnumerator> job)
    {
        new GameObject("Job").AddComponent<Driver>().job = job;
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    class Driver : MonoBehaviour
    {
        public Func<IEnumerator> job;

        void Start()
        {
            StartCoroutine(job());
        }
    }
}
