// Stand-in for the monitoring backend's beacon endpoint: prints each request it gets (method, path,
// x-prisatix header, body) and answers 200 with an empty body. Runs until stopped.
using System.Net;

var listener = new HttpListener();
listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/");
listener.Start();
Console.WriteLine("Listening on " + listener.Prefixes.First());
while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    var tag = request.Headers["x-prisatix"];
    Console.WriteLine(request.HttpMethod + " " + request.Url!.AbsolutePath + (tag == null ? "" : " x-prisatix: " + tag));
    Console.WriteLine(new StreamReader(request.InputStream).ReadToEnd());
    context.Response.Close();
}
