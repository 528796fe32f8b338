/*
 * Serves files from a stubs/server folder, found by walking up from the test's base directory, and
 * records each requested path and query in Asked. One background thread answers requests one at a
 * time until Dispose closes the listener; the blocked GetContext call then throws, and the catch
 * ends the thread. Asked is appended under a lock on itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>
/// Serves the stand-in server's files (stubs/server) at the tests' ServerUrl, as
/// python3 -m http.server does, keeping the paths asked for.
/// </summary>
sealed class Server : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly List<string> Asked = new List<string>();

    public Server()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs", "server"))) dir = Path.GetDirectoryName(dir);
        dir = Path.Combine(dir, "stubs", "server");
        listener.Prefixes.Add("http://127.0.0.1:18765/");
        listener.Start();
        new Thread(() => {
            try {
                while (true) {
                    HttpListenerContext context = listener.GetContext();
                    lock (Asked) Asked.Add(context.Request.Url.PathAndQuery);
                    string file = Path.Combine(dir, context.Request.Url.AbsolutePath.TrimStart('/'));
                    byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("not found");
                    // A missing file is answered with 404 and the body "not found".
                    context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            } catch (Exception) {
                // The listener was stopped.
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        listener.Close();
    }
}
