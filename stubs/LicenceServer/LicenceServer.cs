using System;
using System.IO;
using System.Net;
using System.Text;

// Stand-in for the vendor's licence and trial web services (see README): answers their SOAP 1.1
// calls on 127.0.0.1 at the port given on the command line, and always refuses. b1 answers (the
// server is reachable), s2 says no key is valid, t1 and t2 answer with a fault, t3 says the trial
// has expired.
static class LicenceServer
{
    const string Envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{0}</soap:Body></soap:Envelope>";

    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: LicenceServer.exe PORT");
            return 2;
        }
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
        listener.Start();
        Console.WriteLine("licence server stand-in on 127.0.0.1:" + args[0]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try { Answer(context); }
            catch (Exception e) { Console.Error.WriteLine(e.Message); }
        }
    }

    static void Answer(HttpListenerContext context)
    {
        new StreamReader(context.Request.InputStream).ReadToEnd();
        string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
        string method = action.Substring(action.LastIndexOf('/') + 1);
        string body;
        int status = 200;
        switch (method)
        {
            case "b1": body = Result("b1", "true"); break;
            case "s2": body = Result("s2", "false"); break;
            case "t3": body = Result("t3", "t3"); break;
            default:
                status = 500;
                body = "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + (method == "t1" || method == "t2" ? "Refused" : "Unknown method") + "</faultstring></soap:Fault>";
                break;
        }
        Console.WriteLine(method + " -> " + status);
        byte[] bytes = Encoding.UTF8.GetBytes(string.Format(Envelope, body));
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    static string Result(string method, string value)
    {
        return "<" + method + "Response xmlns=\"urn:QuaviNor.Reg\"><" + method + "Result>" + value + "</" + method + "Result></" + method + "Response>";
    }
}
