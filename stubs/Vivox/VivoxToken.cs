// Stand-in for Vivox's Unity SDK (VivoxUnity): the access tokens made client-side by GetLoginToken and
// GetConnectToken, and the service's check of them. A token is "payload.signature" (base64), the payload
// naming the action, the account, the channel and the expiry time, signed with the issuer's key. The
// stand-in service does not hold that key, so it checks what the token is for and that it has not expired.
using System;
using System.Security.Cryptography;
using System.Text;

namespace VivoxUnity
{
    internal static class VivoxToken
    {
        public static string Make(string key, string action, string account, string channel, TimeSpan expiration)
        {
            if (key == null) throw new ArgumentNullException("key");
            long expires = DateTimeOffset.UtcNow.Add(expiration).ToUnixTimeSeconds();
            string payload = action + "\n" + account + "\n" + (channel ?? "") + "\n" + expires;
            byte[] signature;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                signature = hmac.ComputeHash(Encoding.UTF8.GetBytes(payload));
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)) + "." + Convert.ToBase64String(signature);
        }

        // Null when the token is good for this action, else the reason it is refused.
        public static string Check(string token, string action, string account, string channel)
        {
            if (string.IsNullOrEmpty(token)) return "no access token";
            string[] parts = token.Split('.');
            string[] fields;
            try
            {
                fields = Encoding.UTF8.GetString(Convert.FromBase64String(parts[0])).Split('\n');
            }
            catch (FormatException)
            {
                return "malformed access token";
            }
            long expires;
            if (parts.Length != 2 || fields.Length != 4 || !long.TryParse(fields[3], out expires))
            {
                return "malformed access token";
            }
            if (fields[0] != action || fields[1] != account || fields[2] != (channel ?? ""))
            {
                return "access token is for another " + (fields[0] != action ? "action" : "account or channel");
            }
            if (expires <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                return "access token expired";
            }
            return null;
        }
    }
}
