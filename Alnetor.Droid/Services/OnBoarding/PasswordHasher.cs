/*
 * Hashes text for offline login checks, so the same input always gives the same 64-character hex
 * string.
 */
using System.Security.Cryptography;
using System.Text;
using Alnetor.Core.Services.OnBoarding;

namespace Alnetor.Droid.Services.OnBoarding
{
    /// <summary>
    /// Offline hash: SHA-256 of the UTF-8 text, as lowercase hex.
    /// </summary>
    public class PasswordHasher : IPasswordHasher
    {
        public string GetOfflineHash(string stringToHash)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(stringToHash));
                // Sized for two hex digits per byte, so the 32 bytes of a SHA-256 hash give 64
                // characters.
                var result = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    // The x2 format pads each byte to two lowercase digits; for example, 10
                    // becomes 0a.
                    result.Append(b.ToString("x2"));
                }
                return result.ToString();
            }
        }
    }
}
