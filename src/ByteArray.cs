/*
 * Collects bytes written one at a time into an in-memory stream and returns them as a single
 * array.
 */
using UnityEngine;
using System.IO;

public class ByteArray
{
    private MemoryStream stream;
    private BinaryWriter writer;

    public ByteArray()
    {
        stream = new MemoryStream();
		writer = new BinaryWriter(stream);
    }

    public void writeByte(byte value)
    {
		writer.Write(value);
    }

    public byte[] GetAllBytes()
    {
        byte[] data = new byte[stream.Length];
        // The writer leaves the position at the end, so the read must start from 0; the read
        // itself moves the position back to the end, where later writes append.
        stream.Position = 0;
        stream.Read(data, 0, data.Length);

       	return data;
    }
}
