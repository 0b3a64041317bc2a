/*
 * Validates a colon-joined login by posting its first part (the token), with the app id, URL and
 * school name, to a remote validation endpoint. It then checks that the returned base64 signature
 * over that token verifies against the login's second part, used as the public key. Any failure,
 * including an exception, yields an invalid status. A separate check tells whether a token has
 * this shape, and a helper pulls a token from encoded query arguments.
 */
using MilaLia.Core.Auth;
using MilaLia.Core.Shared;
using RestSharp;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Linq;

namespace MilaLia.Core.Ext
{
    public class InovarLoginManager
    {
        public static ValidationStatus Validate(string login, AppItem app, string url, string nomeEscola)
        {
            // A blank login is rejected before any network call is made.
            if (string.IsNullOrWhiteSpace(login))
            {
                return new ValidationStatus() { Valid = false, UserInovar = false };
            }

            try
            {
                // Only the first two colon-separated parts are read; a login with no colon throws
                // on parts[1] and ends as invalid.
                string[] parts = login.Split(':');
                string publicKey = parts[1];
                string token = parts[0];
                Signature obj = new Signature();
                obj.token = token;
                obj.app = (int)app;

                obj.url = url;
                obj.nomeescola = nomeEscola;
                // The base address comes from the SUPPORT_URL environment variable, with a fixed
                // default when it is unset.
                RestClient client = new RestClient(Environment.GetEnvironmentVariable("SUPPORT_URL") ?? "https://support.example/");
                RestRequest request = new RestRequest("api/ValidateCode/", Method.POST);
                request.AddJsonBody(obj);
                IRestResponse response = client.Execute(request);
                SignedInfo si = response.Content.FromJson<SignedInfo>();
                // A missing or malformed signature makes this decode throw, which lands in the
                // catch and returns invalid.
                byte[] signatureFromServer = Convert.FromBase64String(si.signature);
                // The token is encoded as UTF-16 before verification, so it only verifies if the
                // signature was made over those same bytes.
                if (HashAndSign.VerifySignedHash(new System.Text.UnicodeEncoding().GetBytes(token), signatureFromServer, publicKey))
                {
                    return new ValidationStatus() { Valid = true, UserName = si.user, UserInovar = true };
                }

                return new ValidationStatus() { Valid = false, UserName = "", UserInovar = false };
            }
            catch
            {
                return new ValidationStatus() { Valid = false, UserName = "", UserInovar = false };
            }
        }

        public static bool IsTokenInovar(string token)
        {
            // For example, "abc:def" fails on length even though it has a colon; a 40-character
            // string with a colon passes.
            return !string.IsNullOrWhiteSpace(token) && token.Length > 32 && token.Contains(":");
        }

        /// <summary>
        /// UserName is filled from the server reply only when Valid is true.
        /// </summary>
        public class ValidationStatus
        {
            public bool Valid { get; set; }

            public string UserName { get; set; }

            public bool UserInovar { get; set; }
        }

        private class Signature
        {
            public string token { get; set; }

            public int app { get; set; }

            public string url { get; set; }

            public string nomeescola { get; set; }
        }

        private class SignedInfo
        {
            public string signature { get; set; }

            public string user { get; set; }
        }

        public static string GetTokenFromQueryArgs(string[] queryArgs)
        {
            try
            {
                if (queryArgs != null && queryArgs.Any())
                {
                    string arg0String = queryArgs[0];
                    if (!string.IsNullOrWhiteSpace(arg0String))
                    {
                        // Only the first argument is read; it is URL-decoded and then
                        // base64-decoded, and any decode error returns null through the catch.
                        return Helpers.ConvertBase64StringToString(Helpers.UrlDecodeBase64(arg0String));
                    }
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
