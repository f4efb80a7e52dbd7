/*
 * Starts an agent that posts to the URL from the first argument or a local default. It records a
 * nested action around one tagged HTTP GET, then a user, a business event and an error, and
 * finally flushes the queue and shuts down.
 */
using Prisatix.MAUI;

var url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
var agent = new Agent();
agent.Start(new ConfigurationBuilder(url, "example-app").WithDebugLogging(true).BuildConfiguration());

var order = agent.EnterAction("Load order");
order.ReportValue("items", 3);
var fetch = order.EnterAction("Fetch order");
using (var client = new HttpClient(agent.GetHttpMessageHandler(null, null)))
{
    Console.WriteLine("GET " + url + ": " + (int)(await client.GetAsync(url)).StatusCode);
}
fetch.LeaveAction();
order.LeaveAction();

agent.IdentifyUser("jane");
agent.SendBizEvent("purchase", new() { ["product"] = "book", ["amount"] = 12.5 });
try
{
    throw new InvalidOperationException("Order not found");
}
catch (Exception exception)
{
    agent.ReportError("Load order", exception);
}
agent.FlushEvents();
agent.Shutdown();
