/*
 * Writes a whole object graph to a file, and reads it back, with BinaryFormatter.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class Serializer
{
    public static T Load<T>(string filename) where T : class
    {
        if (File.Exists(filename)) {
            try {
                using (Stream stream = File.OpenRead(filename)) {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // Returns null when the file is missing, when deserialization throws (the
                    // message is only logged), or when the stored object is not a T.
                    return formatter.Deserialize(stream) as T;
                }
            }
            catch (System.Exception ex) {
                Debug.Log(ex.Message);
            }
        }

        return null;
    }

    public static void Save<T>(string filename, T data) where T : class
    {
        // File.Create replaces any existing file, and I/O or serialization errors are not caught
        // here.
        using (Stream stream = File.Create(filename)) {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, data);
        }
    }
}
