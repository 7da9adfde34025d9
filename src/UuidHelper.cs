/*
 * Turns a random GUID's 16 bytes into a 24-character base64 string.
 */
using System;

public class UuidHelper {
	public static string NewUuid () {
		return Convert.ToBase64String (Guid.NewGuid ().ToByteArray ());
	}
}
