/*
 * Tests InovarLoginManager's argument decoding, token shape check and validation; the last test
 * runs the support server stub on a free loopback port and validates against its printed public
 * key.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using MilaLia.Core.Ext;
using MilaLia.Core.Shared;
using Xunit;

public class InovarLoginManagerTests
{
    [Fact]
    public void GetTokenFromQueryArgsReadsUrlSafeBase64()
    {
        // The argument uses '_' and '-' without padding, so it decodes only after the URL-safe
        // form is converted.
        Assert.Equal("é?é>:k", InovarLoginManager.GetTokenFromQueryArgs(new[] { "w6k_w6k-Oms" }));
    }

    [Fact]
    public void GetTokenFromQueryArgsGivesNullWithoutArgumentOrOnBadBase64()
    {
        Assert.Null(InovarLoginManager.GetTokenFromQueryArgs(null));
        Assert.Null(InovarLoginManager.GetTokenFromQueryArgs(new string[0]));
        // '*' is no base64 character, so decoding fails and null is returned rather than thrown.
        Assert.Null(InovarLoginManager.GetTokenFromQueryArgs(new[] { "a*b" }));
    }

    [Fact]
    public void IsTokenInovarWantsMoreThan32CharactersAndAColon()
    {
        Assert.True(InovarLoginManager.IsTokenInovar(new string('a', 32) + ":"));
        // Thirty-one letters plus the colon make 32 characters, which is not enough; the length
        // must exceed 32.
        Assert.False(InovarLoginManager.IsTokenInovar(new string('a', 31) + ":"));
        Assert.False(InovarLoginManager.IsTokenInovar(new string('a', 40)));
    }

    [Fact]
    public void ValidateRejectsAnEmptyLoginOrOneWithoutAColon()
    {
        Assert.False(InovarLoginManager.Validate("", default(AppItem), null, null).Valid);
        Assert.False(InovarLoginManager.Validate("token", default(AppItem), null, null).Valid);
    }

    [Fact]
    public void ValidateAcceptsOnlyWhatTheSupportServerSignsUnderTheLoginsKey()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        string server = Path.Combine(AppContext.BaseDirectory, "SupportServer.dll");
        using Process process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" {url} known=alice") { RedirectStandardOutput = true });
        try
        {
            // The stub prints its key only after it starts listening, so this read waits until it
            // is ready.
            string key = process.StandardOutput.ReadLine();
            Environment.SetEnvironmentVariable("SUPPORT_URL", url);
            // Before the colon is the token the stub maps to alice; after it is the stub's public
            // key.
            InovarLoginManager.ValidationStatus status = InovarLoginManager.Validate("known:" + key, default(AppItem), null, null);
            Assert.True(status.Valid);
            Assert.Equal("alice", status.UserName);
            Assert.False(InovarLoginManager.Validate("unknown:" + key, default(AppItem), null, null).Valid);
            // A fresh key did not sign the response, so verification fails.
            Assert.False(InovarLoginManager.Validate("known:" + RSA.Create().ToXmlString(false), default(AppItem), null, null).Valid);
        }
        finally
        {
            process.Kill();
        }
    }
}
