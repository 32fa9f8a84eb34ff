/*
 * Converts strings to and from Base64 through ASCII bytes, so characters outside ASCII become '?'
 * and don't round-trip.
 */
using System.Text;

namespace MagicalFinder.Lib;

public class APPassword
{
    public APPassword()
    {
    }

    public string Encode(string str)
        => Convert.ToBase64String(Encoding.ASCII.GetBytes(str));

    public string Decode(string str)
    {
        var bytes = Convert.FromBase64String(str);
        return Encoding.ASCII.GetString(bytes, 0, bytes.Length);
    }
}
