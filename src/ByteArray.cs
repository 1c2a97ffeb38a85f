/*
 * Collects bytes written one at a time into an in-memory stream and returns them all as one array.
 */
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
        byte[] array = new byte[stream.Length];
        // Rewinds so the read starts at byte zero; the read then leaves Position at the end, so
        // later writes still append.
        stream.Position = 0L;
        stream.Read(array, 0, array.Length);
        return array;
    }
}
