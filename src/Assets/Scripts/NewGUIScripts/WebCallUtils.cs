using System.Security.Cryptography;
using System.Text;

public static class WebCallUtils
{
    /// <summary>
    /// Lower-case hex MD5 of the UTF-8 text, as the webservices expect password hashes
    /// </summary>
    public static string MD5Hash(string input)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder hex = new StringBuilder();
            foreach (byte b in hash)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }
}
