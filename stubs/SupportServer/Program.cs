// Stand-in for the support server's code check, to try and test the library on this machine.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

HttpListener listener = new HttpListener();
listener.Prefixes.Add(args[0]);
listener.Start();
RSA rsa = RSA.Create();
Console.WriteLine(rsa.ToXmlString(false));
var users = args.Skip(1).Select(a => a.Split('=', 2)).ToDictionary(a => a[0], a => a[1]);
while (true)
{
    HttpListenerContext context = listener.GetContext();
    string token = null;
    if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/ValidateCode/")
    {
        using StreamReader reader = new StreamReader(context.Request.InputStream);
        token = JsonDocument.Parse(reader.ReadToEnd()).RootElement.GetProperty("token").GetString();
    }

    if (token != null && users.TryGetValue(token, out string user))
    {
        byte[] signature = rsa.SignData(Encoding.Unicode.GetBytes(token), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        byte[] body = JsonSerializer.SerializeToUtf8Bytes(new { signature = Convert.ToBase64String(signature), user });
        context.Response.OutputStream.Write(body);
    }
    else
    {
        context.Response.StatusCode = 404;
    }

    context.Response.Close();
}
