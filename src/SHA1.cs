/*
 * Turns a string into the lowercase hexadecimal SHA-1 digest of its UTF-8 bytes: 20 bytes become
 * 40 characters. Hash puts a fixed salt string in front of the input, and HashPure hashes the
 * input as it is.
 */
using System.Security.Cryptography;
using System.Text;
using System.Linq;

public class SHA1
{
	private static string sol1 = "SALT_PLACEHOLDER";

	public static string HashPure(string data)
	{
		return Encode(data);
	}

	public static string Hash(string data)
	{
		return Encode(sol1 + data);
	}

	private static string Encode(string unhashed)
	{
		byte[] bytes = new UTF8Encoding().GetBytes(unhashed);
		byte[] hashBytes = new SHA1Managed().ComputeHash(bytes);
		
		var builder = new StringBuilder();
		
		for(int i = 0; i < hashBytes.Length; i++)
			builder.Append(hashBytes[i].ToString("x2"));
		
		return builder.ToString();
	}
}
